using System;
using UnityEngine;

/// <summary>
/// A bird that rests at its curve's start, flies the curve on Takeoff and lands at its end.
/// </summary>
public class Bird : MonoBehaviour {
  public CurveMovementStrategy movement;
  public float birdJoinSqrDistance = 100f;
  /// <summary>
  /// This bird's index among its flock, handed to OnGazeCompleted.
  /// </summary>
  [SerializeField]
  int index;
  [SerializeField]
  GazeTarget target;
  [SerializeField]
  AudioSource squawk;

  public event Action<int> OnGazeCompleted;

  void Awake() {
    target.OnGazeCompleted += TargetGazeCompleted;
  }

  public bool InFlight {
    get {
      return movement.active;
    }
  }

  public void Takeoff() {
    movement.progress = 0f;
    movement.active = true;
  }

  /// <summary>
  /// Lands it at its curve's start.
  /// </summary>
  public void Reset() {
    movement.active = false;
    movement.progress = 0f;
    transform.position = movement.curve.Interpolate(0f);
  }

  public void Enable() {
    target.EnableTarget();
  }

  public void Disable() {
    target.DisableTarget();
  }

  public void Squawk() {
    squawk.Play();
  }

  void TargetGazeCompleted() {
    if (OnGazeCompleted != null) {
      OnGazeCompleted(index);
    }
  }
}
