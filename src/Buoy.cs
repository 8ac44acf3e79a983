using UnityEngine;

public class Buoy : MonoBehaviour {
  public void Activate() {
    gameObject.SetActive(true);
  }

  public void Deactivate() {
    gameObject.SetActive(false);
  }
}
