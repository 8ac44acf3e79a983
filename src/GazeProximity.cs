/*
 * Gaze proximity as bit flags, so Alert, Exit and Enter can combine.
 */
using System;

[Flags]
public enum GazeProximity : byte {
  None = 0,
  Alert = 1,
  Exit = 2,
  Enter = 4,
}
