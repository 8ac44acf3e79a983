using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in's objects and clock are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A viewer of the tour as the start runs it: a fresh install's PlayerPrefs, the scene the start
/// builds, its session commands, and what it prints.
/// </summary>
public sealed class Viewer : IDisposable {
  static readonly string prefsFile = Path.Combine(Path.GetTempPath(), "tour-tests-" + Environment.ProcessId + ".txt");
  readonly StringWriter output = new StringWriter();
  readonly TextWriter console = Console.Out;

  public TourScene Scene { get; private set; }
  public Session Session { get; private set; }

  /// <summary>
  /// A returning viewer has started the app once before.
  /// </summary>
  public Viewer(bool returning = false) {
    Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
    File.Delete(prefsFile);
    Console.SetOut(output);
    Restart();
    if (returning) {
      Run("wait 0.1");
      Restart();
    }
  }

  public void Restart() {
    output.GetStringBuilder().Clear();
    Scene = TourScene.Build();
    Session = new Session(Scene);
  }

  public string Output {
    get {
      return output.ToString();
    }
  }

  public string[] States {
    get {
      return Output.Split('\n').Where(l => l.Contains("state: ")).Select(l => l.Substring(l.IndexOf("state: ") + 7).Trim()).ToArray();
    }
  }

  public T Get<T>(string name) where T : class {
    return Scene[name].GetComponent<T>();
  }

  public bool Active(string name) {
    return Scene[name].activeInHierarchy;
  }

  public Vector3 Position(string name) {
    return Scene[name].transform.position;
  }

  public static void Near(Vector3 expected, Vector3 actual) {
    Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", not " + actual);
  }

  public void Run(params string[] lines) {
    foreach (string line in lines) {
      Session.Run(line);
    }
  }

  /// <summary>
  /// Runs until the machine is in the named state, for a minute and a half at most.
  /// </summary>
  public void WaitFor(string state) {
    for (int i = 0; Session.State != state; ++i) {
      Assert.True(i < 900, "still in " + Session.State + ", not " + state);
      Run("wait 0.1");
    }
  }

  /// <summary>
  /// From the menu, plays the scene whose choice is named, up to the scene itself.
  /// </summary>
  public void Choose(string scene) {
    WaitFor("menuState");
    Run("lookat " + scene + "Choice");
    WaitFor(scene + "State");
  }

  public void Dispose() {
    Console.SetOut(console);
    File.Delete(prefsFile);
  }
}
