using UnityEngine;

/// <summary>
/// The light of the current scene: SetTime(t) blends the settings in times, spread evenly over t
/// from 0 to 1, and shows the result on the sky.
/// </summary>
public class TimeOfDay : MonoBehaviour {
  public TimeOfDaySetting[] times;
  [SerializeField]
  MeshRenderer sky;

  public void SetTime(float t) {
    float position = Mathf.Clamp01(t) * (times.Length - 1);
    int from = Mathf.Min((int)position, times.Length - 1);
    int to = Mathf.Min(from + 1, times.Length - 1);
    sky.material.color = Color.Lerp(times[from].skyColor, times[to].skyColor, position - from);
  }
}
