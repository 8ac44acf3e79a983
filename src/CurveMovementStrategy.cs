using UnityEngine;
using Curvaceous;

/// <summary>
/// Moves its object along curve while active, taking duration seconds from progress 0 to 1, and
/// stops at the end.
/// </summary>
public class CurveMovementStrategy : MonoBehaviour {
  public AbstractCurve curve;
  public bool active;
  public float progress;
  [SerializeField]
  float duration = 10f;

  Vector3 offset;

  /// <summary>
  /// Keeps the object where it is: the curve is followed from here on, shifted by the difference.
  /// </summary>
  public void SetOffset() {
    offset = transform.position - curve.Interpolate(progress);
  }

  void Update() {
    if (!active) {
      return;
    }
    progress = Mathf.Min(1f, progress + Time.deltaTime / duration);
    transform.position = curve.Interpolate(progress) + offset;
    transform.rotation = Quaternion.LookRotation(curve.Differentiate(progress));
    if (progress >= 1f) {
      active = false;
    }
  }
}
