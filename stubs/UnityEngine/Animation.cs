// Stand-in for the game engine (Unity): named animation states whose time runs while they play, and
// audio sources that play a clip for its length; no pose or sound is produced.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
  public class AnimationClip : Object {
    public float length = 1f;
  }

  public class AnimationState {
    public string name;
    public float length;
    public float normalizedTime;
    public float speed = 1f;
    public bool enabled;
  }

  public class Animation : Behaviour, IEnumerable {
    readonly List<AnimationState> states = new List<AnimationState>();

    public AnimationState this[string name] {
      get {
        return states.Find(s => s.name == name);
      }
    }

    public void AddClip(AnimationClip clip, string newName) {
      states.Add(new AnimationState { name = newName, length = clip.length });
    }

    /// <summary>
    /// Plays the first clip added.
    /// </summary>
    public bool Play() {
      return Play(states[0].name);
    }

    /// <summary>
    /// Stops the other states without rewinding them; the named one goes on from its own time.
    /// </summary>
    public bool Play(string animation) {
      foreach (AnimationState state in states) {
        state.enabled = state.name == animation;
      }
      return this[animation] != null;
    }

    public void Stop() {
      foreach (AnimationState state in states) {
        state.enabled = false;
        state.normalizedTime = 0f;
      }
    }

    public IEnumerator GetEnumerator() {
      return states.GetEnumerator();
    }

    void Update() {
      foreach (AnimationState state in states) {
        if (state.enabled) {
          state.normalizedTime += state.speed * Time.deltaTime / state.length;
        }
      }
    }
  }

  public class AudioClip : Object {
    public float length;

    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
      return new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }
  }

  public class AudioSource : Behaviour {
    float playedTime;
    public AudioClip clip;
    public float volume = 1f;
    public float pitch = 1f;
    public bool loop;

    public bool isPlaying { get; private set; }

    public void Play() {
      playedTime = 0f;
      isPlaying = true;
    }

    public void Stop() {
      isPlaying = false;
    }

    void Update() {
      playedTime += Time.deltaTime * pitch;
      if (isPlaying && !loop && playedTime >= clip.length) {
        isPlaying = false;
      }
    }
  }
}
