using UnityEngine;

/// <summary>
/// Shows a short message, such as the end of a scene played from the menu, for toastDuration
/// seconds.
/// </summary>
public class Toaster : MonoBehaviour {
  public static Toaster Instance;

  [SerializeField]
  GameObject toast;
  [SerializeField]
  float toastDuration = 4f;

  float toastTimer;

  void Awake() {
    Instance = this;
  }

  public void Toast() {
    toast.SetActive(true);
    toastTimer = toastDuration;
  }

  public void ClearToast() {
    toast.SetActive(false);
    toastTimer = 0f;
  }

  void Update() {
    if (toastTimer > 0f) {
      toastTimer -= Time.deltaTime;
      if (toastTimer <= 0f) {
        toast.SetActive(false);
      }
    }
  }
}
