// Stand-in for the game engine (Unity): the frame loop that the engine runs and the host starts.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
  public static class Time {
    public static float deltaTime { get; internal set; }
    public static float time { get; internal set; }
  }

  public static class EngineLoop {
    internal static readonly List<GameObject> objects = new List<GameObject>();
    static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();
    static readonly string[] messageNames = { "Awake", "Start", "Update", "LateUpdate" };

    /// <summary>
    /// Forgets every object and restarts the clock, as a fresh run of the app; PlayerPrefs are read
    /// again from their file.
    /// </summary>
    public static void Clear() {
      objects.Clear();
      Time.time = 0f;
      Time.deltaTime = 0f;
      PlayerPrefs.Forget();
    }

    /// <summary>
    /// Awake and then Start run once before a behaviour's first Update; Start, Update and
    /// LateUpdate only for enabled behaviours on objects active in the hierarchy.
    /// </summary>
    public static void Frame(float deltaTime) {
      Time.deltaTime = deltaTime;
      Time.time += deltaTime;
      List<Behaviour> behaviours = new List<Behaviour>();
      foreach (GameObject go in objects.ToArray()) {
        foreach (Component component in go.Components) {
          Behaviour behaviour = component as Behaviour;
          if (behaviour != null) {
            behaviours.Add(behaviour);
          }
        }
      }
      foreach (Behaviour b in behaviours) {
        if (!b.awoken && b.gameObject.activeInHierarchy) {
          b.awoken = true;
          Send(b, 0);
        }
      }
      foreach (Behaviour b in behaviours) {
        if (b.awoken && !b.started && Runs(b)) {
          b.started = true;
          Send(b, 1);
        }
      }
      for (int message = 2; message < 4; ++message) {
        foreach (Behaviour b in behaviours) {
          if (b.started && Runs(b)) {
            Send(b, message);
          }
        }
      }
    }

    static bool Runs(Behaviour b) {
      return b.enabled && b.gameObject.activeInHierarchy;
    }

    static void Send(Behaviour b, int message) {
      MethodInfo[] methods;
      Type type = b.GetType();
      if (!messages.TryGetValue(type, out methods)) {
        methods = new MethodInfo[messageNames.Length];
        for (int i = 0; i < methods.Length; ++i) {
          methods[i] = type.GetMethod(messageNames[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        }
        messages[type] = methods;
      }
      if (methods[message] != null) {
        methods[message].Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
      }
    }
  }
}
