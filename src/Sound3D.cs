using UnityEngine;

/// <summary>
/// A sound placed in the scene. Play leaves a sound that is already playing alone and never
/// changes Volume, so it may be called every frame.
/// </summary>
public class Sound3D : MonoBehaviour {
  [SerializeField]
  AudioSource source;

  public float Volume {
    get {
      return source.volume;
    }
    set {
      source.volume = value;
    }
  }

  public void Play(float pitch, bool loop) {
    if (!source.isPlaying) {
      source.pitch = pitch;
      source.loop = loop;
      source.Play();
    }
  }

  public void Stop() {
    source.Stop();
  }
}
