using UnityEngine;

/// <summary>
/// Walks its object to TargetPosition, speeding up to maxSpeed, and stops there. It moves only
/// while it has a target to reach, so it leaves other movement of the same object alone.
/// </summary>
public class GroundMovementStrategy : MonoBehaviour {
  [SerializeField]
  float maxSpeed = 1.5f;
  [SerializeField]
  float acceleration = 1f;

  Vector3 targetPosition;
  bool hasTarget;
  float speed;

  public float MaxSpeed {
    get {
      return maxSpeed;
    }
  }

  public float Speed {
    get {
      return speed;
    }
  }

  public float Distance {
    get {
      return Vector3.Distance(transform.position, targetPosition);
    }
  }

  public Vector3 TargetPosition {
    get {
      return targetPosition;
    }
    set {
      targetPosition = value;
      hasTarget = true;
    }
  }

  /// <summary>
  /// Teleports there and stops.
  /// </summary>
  public void SetPosition(Vector3 pos) {
    transform.position = pos;
    targetPosition = pos;
    hasTarget = false;
    speed = 0f;
  }

  void Update() {
    if (!hasTarget) {
      return;
    }
    speed = Mathf.Min(maxSpeed, speed + acceleration * Time.deltaTime);
    transform.position = Vector3.MoveTowards(transform.position, targetPosition, speed * Time.deltaTime);
    if (transform.position == targetPosition) {
      hasTarget = false;
      speed = 0f;
    }
  }
}
