using UnityEngine;

/// <summary>
/// Interface for function graphs
/// </summary>
public interface ICurve {
  /// <summary>
  /// Interpolate and Differentiate evaluate the curve defined by these points.
  /// </summary>
  void setPoints(Vector3[] points);

  Vector3 Interpolate(float t);

  Vector3 Differentiate(float t);
}

public enum CurveAxes {
  XYZ,
  XY,
  XZ,
  YZ,
}
