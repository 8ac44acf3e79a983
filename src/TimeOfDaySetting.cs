/*
 * Holds one sky colour that TimeOfDay blends with its neighbouring entries.
 */
using UnityEngine;

[System.Serializable]
public class TimeOfDaySetting {
  public Color skyColor;
}
