// Stand-in for the game engine (Unity): meshes, materials and textures, kept as data; nothing is
// drawn.
using System.Collections.Generic;

namespace UnityEngine {
  public class Texture : Object {
  }

  public class Texture2D : Texture {
    /// <summary>
    /// The width and height are dropped in this stub; Unity's Texture2D keeps them as its size.
    /// </summary>
    public Texture2D(int width, int height) {
    }
  }

  public class Material : Object {
    readonly Dictionary<string, float> floats = new Dictionary<string, float>();
    readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
    public Color color = Color.white;
    public Texture mainTexture;

    public void SetFloat(string name, float value) {
      floats[name] = value;
    }

    public void SetVector(string name, Vector4 value) {
      vectors[name] = value;
    }
  }

  public class MeshRenderer : Component {
    Material instance;

    public Material material {
      get {
        // On first get this makes a blank Material, whereas Unity copies the renderer's shared
        // material.
        return instance ?? (instance = new Material());
      }
    }
  }

  public class Mesh : Object {
    public Vector3[] vertices = new Vector3[0];
    public Vector3[] normals = new Vector3[0];
    public Vector2[] uv = new Vector2[0];
    public int[] triangles = new int[0];

    public void Clear() {
      vertices = new Vector3[0];
      normals = new Vector3[0];
      uv = new Vector2[0];
      triangles = new int[0];
    }

    // Bounds and vertex order only matter to a renderer.
    public void RecalculateBounds() {
    }

    public void Optimize() {
    }
  }

  public class MeshFilter : Component {
    Mesh instance;

    public Mesh mesh {
      get {
        return instance ?? (instance = new Mesh());
      }
    }
  }

  public class Font : Object {
  }

  public class TextAsset : Object {
  }

  public class AnimationCurve {
  }

  public enum SystemLanguage {
  }
}
