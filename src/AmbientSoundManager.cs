using UnityEngine;

/// <summary>
/// The ambient loops, each named by its object ("water", "wind"), the main music and the UI sounds.
/// </summary>
public class AmbientSoundManager : MonoBehaviour {
  public static AmbientSoundManager Instance;

  [SerializeField]
  AudioSource[] ambientLoops;
  [SerializeField]
  AudioSource mainMusic;
  [SerializeField]
  AudioSource uiFlower;

  void Awake() {
    Instance = this;
  }

  void Start() {
    for (int i = 0; i < ambientLoops.Length; ++i) {
      ambientLoops[i].Play();
    }
  }

  public void SetAmbientLevel(string loopName, float level) {
    for (int i = 0; i < ambientLoops.Length; ++i) {
      if (ambientLoops[i].name == loopName) {
        ambientLoops[i].volume = level;
      }
    }
  }

  public void PlayMainMusic() {
    mainMusic.Play();
  }

  public void PlayUIFlower() {
    uiFlower.Play();
  }
}
