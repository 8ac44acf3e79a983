namespace Gvr.Internal {
  /// Internal interface that abstracts an implementation of a controller.
  interface IControllerProvider {
    /// <summary>
    /// With no access modifier this interface is internal to its assembly.
    /// </summary>
    void OnPause();

    void OnResume();

    /// Reads the controller's current state into the given object.
    void ReadState(ControllerState outState);
  }
}
