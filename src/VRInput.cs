using UnityEngine;

/// <summary>
/// The viewer's head and trigger. Angles are in degrees: Pitch is positive looking down, WorldYaw
/// runs -180..180 with 0 along world forward, and DeltaYaw is the yaw turned this frame.
/// </summary>
public class VRInput : MonoBehaviour {
  public static VRInput Instance;

  [SerializeField]
  Transform head;

  float lastYaw;
  float deltaYaw;

  void Awake() {
    Instance = this;
  }

  void Update() {
    float yaw = WorldYaw;
    deltaYaw = Mathf.DeltaAngle(lastYaw, yaw);
    lastYaw = yaw;
  }

  public Vector3 Position {
    get {
      return head.position;
    }
  }

  public Vector3 Direction {
    get {
      return head.forward;
    }
  }

  public float Pitch {
    get {
      return -Mathf.Asin(Mathf.Clamp(Direction.y, -1f, 1f)) * Mathf.Rad2Deg;
    }
  }

  public float WorldYaw {
    get {
      return Mathf.Atan2(Direction.x, Direction.z) * Mathf.Rad2Deg;
    }
  }

  public float DeltaYaw {
    get {
      return deltaYaw;
    }
  }

  public bool Triggered {
    get {
      return GvrViewer.Instance.Triggered;
    }
  }
}
