using UnityEngine;

public static class Ground {
  /// <summary>
  /// Casts straight down onto the Ground layer at (x, z); false where there is no ground.
  /// </summary>
  public static bool GetHeightAtPoint(float x, float z, out RaycastHit hit) {
    return Physics.Raycast(new Vector3(x, 1000f, z), Vector3.down, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Ground"));
  }
}
