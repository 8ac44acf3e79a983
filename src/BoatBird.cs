using UnityEngine;

public class BoatBird : MonoBehaviour {
  public void Activate() {
    gameObject.SetActive(true);
  }

  public void Deactivate() {
    gameObject.SetActive(false);
  }
}
