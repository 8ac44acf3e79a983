/// Implement this interface to receive gaze events.
public interface IGvrGazeResponder {
  void OnGazeEnter();

  void OnGazeExit();

  /// <summary>
  /// Implementers must define all three methods, even ones that do nothing.
  /// </summary>
  void OnGazeTrigger();
}
