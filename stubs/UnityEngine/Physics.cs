// Stand-in for the game engine (Unity): rays against axis-aligned box colliders, and layer names.
using System.Collections.Generic;

namespace UnityEngine {
  /// <summary>
  /// A box of size one scaled by its transform, centred on its position; rotation is ignored.
  /// </summary>
  public class BoxCollider : Component {
  }

  public struct RaycastHit {
    public Vector3 point;
  }

  public static class Physics {
    /// <summary>
    /// The nearest box on an active object in layerMask that the ray enters within maxDistance;
    /// boxes that hold the origin are not hit.
    /// </summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
      hitInfo = new RaycastHit();
      Vector3 dir = direction.normalized;
      float nearest = maxDistance;
      bool hit = false;
      foreach (GameObject go in EngineLoop.objects) {
        if (((1 << go.layer) & layerMask) == 0 || !go.activeInHierarchy || go.GetComponent<BoxCollider>() == null) {
          continue;
        }
        Vector3 centre = go.transform.position;
        Vector3 half = go.transform.lossyScale * 0.5f;
        float enter = float.NegativeInfinity;
        float exit = float.PositiveInfinity;
        float[] o = { origin.x - centre.x, origin.y - centre.y, origin.z - centre.z };
        float[] d = { dir.x, dir.y, dir.z };
        float[] h = { half.x, half.y, half.z };
        for (int i = 0; i < 3; ++i) {
          if (d[i] == 0f) {
            if (o[i] < -h[i] || o[i] > h[i]) {
              exit = float.NegativeInfinity;
            }
            continue;
          }
          float t1 = (-h[i] - o[i]) / d[i];
          float t2 = (h[i] - o[i]) / d[i];
          enter = Mathf.Max(enter, Mathf.Min(t1, t2));
          exit = Mathf.Min(exit, Mathf.Max(t1, t2));
        }
        if (enter >= 0f && enter <= exit && enter <= nearest) {
          nearest = enter;
          hitInfo.point = origin + dir * enter;
          hit = true;
        }
      }
      return hit;
    }
  }

  public static class LayerMask {
    static readonly Dictionary<string, int> layers = new Dictionary<string, int> {
      { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
    };

    /// <summary>
    /// A name the engine does not build in gets the next free user layer, from 8, and keeps it.
    /// </summary>
    public static int NameToLayer(string layerName) {
      int layer;
      if (!layers.TryGetValue(layerName, out layer)) {
        layer = 8 + layers.Count - 5;
        layers[layerName] = layer;
      }
      return layer;
    }
  }
}
