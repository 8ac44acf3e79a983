using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Plays the host's part: runs the scene's frames of 1/60 s and the viewer's commands, one a line:
/// wait SECONDS, look YAW PITCH, lookat NAME, trigger, back, tilt, dump. Prints each change of the
/// machine's state; the headset stand-in prints each request to leave.
/// </summary>
public class Session {
  const float FrameTime = 1f / 60f;
  static readonly FieldInfo currentState = typeof(SceneStateMachine).GetField("currentState", BindingFlags.Instance | BindingFlags.NonPublic);

  readonly TourScene scene;
  string lastState;

  public Session(TourScene scene) {
    this.scene = scene;
  }

  /// <summary>
  /// The name of the machine's current state, read as an inspector would.
  /// </summary>
  public string State {
    get {
      SceneState state = (SceneState)currentState.GetValue(scene.Machine);
      return state == null ? null : state.name;
    }
  }

  public void Run(string line) {
    string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0 || words[0].StartsWith("#")) {
      return;
    }
    switch (words[0]) {
      case "wait":
        for (int frames = (int)Math.Round(Number(words[1]) / FrameTime); frames > 0; --frames) {
          Frame();
        }
        break;
      case "look":
        scene.Head.rotation = Quaternion.Euler(Number(words[2]), Number(words[1]), 0f);
        break;
      case "lookat":
        scene.Head.LookAt(scene[words[1]].transform.position);
        break;
      case "trigger":
        Press(pressed => GvrViewer.Instance.Triggered = pressed);
        break;
      case "back":
        Press(pressed => GvrViewer.Instance.BackButtonPressed = pressed);
        break;
      case "tilt":
        Press(pressed => GvrViewer.Instance.Tilted = pressed);
        break;
      case "dump":
        Dump();
        break;
      default:
        throw new ArgumentException("unknown command: " + line);
    }
  }

  static float Number(string word) {
    return float.Parse(word, CultureInfo.InvariantCulture);
  }

  /// <summary>
  /// Holds a headset button for one frame.
  /// </summary>
  void Press(Action<bool> button) {
    button(true);
    Frame();
    button(false);
  }

  void Frame() {
    EngineLoop.Frame(FrameTime);
    string state = State;
    if (state != lastState) {
      lastState = state;
      Console.WriteLine("[{0:F2}s] state: {1}", Time.time, state);
    }
  }

  /// <summary>
  /// Each active object: its position, its material's colour and texture, and what it plays.
  /// </summary>
  void Dump() {
    Console.WriteLine("[{0:F2}s] active objects:", Time.time);
    foreach (GameObject go in scene.Objects) {
      if (!go.activeInHierarchy) {
        continue;
      }
      string line = "  " + go.name + " " + go.transform.position;
      MeshRenderer renderer = go.GetComponent<MeshRenderer>();
      if (renderer != null) {
        line += " colour " + renderer.material.color;
        if (renderer.material.mainTexture != null) {
          line += " texture " + renderer.material.mainTexture.name;
        }
      }
      AudioSource source = go.GetComponent<AudioSource>();
      if (source != null && source.isPlaying) {
        line += string.Format(" playing {0} at volume {1:F2}", source.clip.name, source.volume);
      }
      Animation clips = go.GetComponent<Animation>();
      if (clips != null) {
        foreach (AnimationState clip in (IEnumerable)clips) {
          if (clip.enabled) {
            line += string.Format(" clip {0} at {1:F2}", clip.name, clip.normalizedTime);
          }
        }
      }
      Console.WriteLine(line);
    }
  }
}
