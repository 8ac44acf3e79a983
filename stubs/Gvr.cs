// Stand-in for the headset SDK: the viewer's buttons, which the host sets for one frame, and the
// request to leave, which it prints.
using System;

public class GvrViewer {
  static GvrViewer instance;

  public static GvrViewer Instance {
    get {
      return instance ?? (instance = new GvrViewer());
    }
  }

  public bool BackButtonPressed { get; set; }
  public bool Tilted { get; set; }
  public bool Triggered { get; set; }

  public void FinishActivityAndReturn(bool exitVR) {
    Console.WriteLine(exitVR ? "the app asked to leave VR" : "the app asked to return");
  }
}

namespace Gvr.Internal {
  public class ControllerState {
  }
}
