/// Connection state of the controller.
public enum GvrConnectionState {
  /// <summary>
  /// Disconnected is zero, so an unset state reads as disconnected.
  /// </summary>
  Disconnected,
  Scanning,
  Connecting,
  Connected,
  Error,
}
