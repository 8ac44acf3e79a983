using UnityEngine;

public static class Smoothing {
  /// <summary>
  /// One step of a critically damped spring from current toward target, settling in about
  /// smoothTime; velocity carries over between steps.
  /// </summary>
  public static float SpringSmooth(float current, float target, ref float velocity, float smoothTime, float deltaTime) {
    float omega = 2f / smoothTime;
    float offset = current - target;
    float impulse = (velocity + omega * offset) * deltaTime;
    float decay = Mathf.Exp(-omega * deltaTime);
    velocity = (velocity - omega * impulse) * decay;
    return target + (offset + impulse) * decay;
  }
}
