// Stand-in for the game engine (Unity): PlayerPrefs in a file, the screen, and the inspector's
// attributes, which are empty.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
  /// <summary>
  /// Kept in the file that PLAYERPREFS_FILE names, else in the user's local data folder under
  /// tour/PlayerPrefs.txt, one "key=value" a line.
  /// </summary>
  public static class PlayerPrefs {
    static Dictionary<string, int> ints;

    static string FilePath {
      get {
        return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "tour", "PlayerPrefs.txt");
      }
    }

    static Dictionary<string, int> Ints {
      get {
        if (ints == null) {
          ints = new Dictionary<string, int>();
          if (File.Exists(FilePath)) {
            foreach (string line in File.ReadAllLines(FilePath)) {
              string[] pair = line.Split('=');
              ints[pair[0]] = int.Parse(pair[1]);
            }
          }
        }
        return ints;
      }
    }

    internal static void Forget() {
      ints = null;
    }

    public static int GetInt(string key) {
      int value;
      Ints.TryGetValue(key, out value);
      return value;
    }

    public static void SetInt(string key, int value) {
      Ints[key] = value;
    }

    public static void Save() {
      Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
      List<string> lines = new List<string>();
      foreach (KeyValuePair<string, int> pair in Ints) {
        lines.Add(pair.Key + "=" + pair.Value);
      }
      File.WriteAllLines(FilePath, lines);
    }
  }

  public static class SleepTimeout {
    public const int NeverSleep = -1;
  }

  public static class Screen {
    public static int sleepTimeout { get; set; }
  }

  public class SerializeField : Attribute {
  }

  public class HideInInspector : Attribute {
  }

  public class CreateAssetMenu : Attribute {
  }

  public class TooltipAttribute : Attribute {
    public TooltipAttribute(string tooltip) {
    }
  }

  public class RangeAttribute : Attribute {
    public RangeAttribute(float min, float max) {
    }
  }
}
