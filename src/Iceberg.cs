using UnityEngine;

/// <summary>
/// Something floating: offset shifts it up or down from where it rests.
/// </summary>
public class Iceberg : MonoBehaviour {
  public float offset;

  Vector3 restPosition;

  void Awake() {
    restPosition = transform.localPosition;
  }

  void LateUpdate() {
    transform.localPosition = restPosition + Vector3.up * offset;
  }
}
