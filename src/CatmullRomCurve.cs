using UnityEngine;

namespace Curvaceous {
  /// <summary>
  /// A smooth curve through every point, in order: t = 0 is the first point and t = 1 the last,
  /// each span between two points taking an equal share of t.
  /// </summary>
  public class CatmullRomCurve : AbstractCurve {
    Vector3[] points;

    public override void setPoints(Vector3[] points) {
      this.points = points;
    }

    public override Vector3 Interpolate(float t) {
      Vector3 p0, p1, p2, p3;
      float u = Span(t, out p0, out p1, out p2, out p3);
      return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u * u + (3f * p1 - p0 - 3f * p2 + p3) * u * u * u);
    }

    /// <summary>
    /// The rate of change of Interpolate with t.
    /// </summary>
    public override Vector3 Differentiate(float t) {
      Vector3 p0, p1, p2, p3;
      float u = Span(t, out p0, out p1, out p2, out p3);
      Vector3 du = 0.5f * ((p2 - p0) + 2f * (2f * p0 - 5f * p1 + 4f * p2 - p3) * u + 3f * (3f * p1 - p0 - 3f * p2 + p3) * u * u);
      return du * (points.Length - 1);
    }

    /// <summary>
    /// The four points around t's span, the ends repeated, and t's place within the span.
    /// </summary>
    float Span(float t, out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3) {
      int last = points.Length - 1;
      float s = Mathf.Clamp01(t) * last;
      int i = Mathf.Min((int)s, last - 1);
      p0 = points[Mathf.Max(i - 1, 0)];
      p1 = points[i];
      p2 = points[i + 1];
      p3 = points[Mathf.Min(i + 2, last)];
      return s - i;
    }
  }
}
