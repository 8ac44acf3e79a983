using System;
using UnityEngine;

/// <summary>
/// Something the viewer selects by looking at it. While enabled and within gazeAngle of the
/// viewer's gaze it is Entered; held for gazeTime it is Completed and raises OnGazeCompleted once;
/// looking away makes it None.
/// </summary>
public class GazeTarget : MonoBehaviour {
  [SerializeField]
  float gazeTime = 1f;
  [SerializeField]
  float gazeAngle = 8f;
  /// <summary>
  /// Set in the scene for targets that are gazeable from the start.
  /// </summary>
  [SerializeField]
  bool targetEnabled;

  GazeState gazeState;
  float gazeTimer;

  public event Action OnGazeCompleted;

  public GazeState GazeState {
    get {
      return gazeState;
    }
  }

  public void EnableTarget() {
    targetEnabled = true;
    gazeState = GazeState.None;
  }

  public void DisableTarget() {
    targetEnabled = false;
    gazeState = GazeState.None;
  }

  void Update() {
    if (!targetEnabled) {
      return;
    }
    Vector3 toTarget = transform.position - VRInput.Instance.Position;
    if (Vector3.Angle(VRInput.Instance.Direction, toTarget) > gazeAngle) {
      gazeState = GazeState.None;
    } else if (gazeState == GazeState.None) {
      gazeState = GazeState.Entered;
      gazeTimer = 0f;
    } else if (gazeState == GazeState.Entered) {
      gazeTimer += Time.deltaTime;
      if (gazeTimer >= gazeTime) {
        gazeState = GazeState.Completed;
        if (OnGazeCompleted != null) {
          OnGazeCompleted();
        }
      }
    }
  }
}
