using UnityEngine;

/// <summary>
/// The sphere round the viewer that shows a text card's photo.
/// </summary>
public class PhotoSphereController : MonoBehaviour {
  public void AssignTexture(Texture2D photo) {
    GetComponent<MeshRenderer>().material.mainTexture = photo;
  }
}
