using UnityEngine;

namespace Curvaceous {
  /// <summary>
  /// A curve that the scene places as a component, so fields can name it.
  /// </summary>
  public abstract class AbstractCurve : MonoBehaviour, ICurve {
    public abstract void setPoints(Vector3[] points);

    public abstract Vector3 Interpolate(float t);

    public abstract Vector3 Differentiate(float t);
  }
}
