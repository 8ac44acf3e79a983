using UnityEngine;

/// <summary>
/// Hands the rod's bend and blend to its material's shader each frame.
/// </summary>
public class FishingRod : MonoBehaviour {
  public float rodBend;
  public float blendFactor;

  void LateUpdate() {
    Material material = GetComponent<MeshRenderer>().material;
    material.SetFloat("_RodBend", rodBend);
    material.SetFloat("_BlendFactor", blendFactor);
  }
}
