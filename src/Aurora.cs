using UnityEngine;

/// <summary>
/// One plane of the aurora; Alpha is its material colour's alpha.
/// </summary>
public class Aurora : MonoBehaviour {
  public float Alpha {
    get {
      return GetComponent<MeshRenderer>().material.color.a;
    }
    set {
      Material material = GetComponent<MeshRenderer>().material;
      Color color = material.color;
      color.a = value;
      material.color = color;
    }
  }
}
