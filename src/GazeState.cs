/// <summary>
/// Gaze progress states; None is zero and thus the default value.
/// </summary>
public enum GazeState {
  None,
  Entered,
  Completed,
}
