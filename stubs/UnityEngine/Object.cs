// Stand-in for the game engine (Unity): objects, components and the transform hierarchy.
using System.Collections.Generic;

namespace UnityEngine {
  /// <summary>
  /// Unlike Unity's Object, this class has no overloaded == and no implicit bool conversion, so
  /// comparisons go by reference and `if (obj)` does not compile.
  /// </summary>
  public class Object {
    string objectName;

    public virtual string name {
      get {
        return objectName;
      }
      set {
        objectName = value;
      }
    }
  }

  public sealed class GameObject : Object {
    readonly List<Component> components = new List<Component>();
    bool isActive = true;
    /// <summary>
    /// A plain field with no range check; Unity's layer setter rejects values outside 0 to 31.
    /// </summary>
    public int layer;

    public GameObject(string name) {
      this.name = name;
      transform = AddComponent<Transform>();
      EngineLoop.objects.Add(this);
    }

    public Transform transform { get; private set; }

    internal List<Component> Components {
      get {
        return components;
      }
    }

    public bool active {
      get {
        return isActive;
      }
      set {
        isActive = value;
      }
    }

    public bool activeInHierarchy {
      get {
        return isActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
      }
    }

    /// <summary>
    /// Only sets the flag; Unity's SetActive also runs OnEnable or OnDisable on the object's
    /// behaviours.
    /// </summary>
    public void SetActive(bool value) {
      isActive = value;
    }

    public T AddComponent<T>() where T : Component, new() {
      T component = new T();
      component.gameObject = this;
      components.Add(component);
      return component;
    }

    public T GetComponent<T>() where T : class {
      foreach (Component component in components) {
        T found = component as T;
        if (found != null) {
          return found;
        }
      }
      return null;
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }

    public Transform transform {
      get {
        return gameObject.transform;
      }
    }

    public override string name {
      get {
        return gameObject.name;
      }
      set {
        gameObject.name = value;
      }
    }

    public T GetComponent<T>() where T : class {
      return gameObject.GetComponent<T>();
    }
  }

  public class Behaviour : Component {
    internal bool awoken;
    internal bool started;

    public bool enabled { get; set; } = true;
  }

  public class MonoBehaviour : Behaviour {
  }

  public class ScriptableObject : Object {
  }

  /// <summary>
  /// Local position, rotation and scale relative to the parent; setting parent keeps the local
  /// values.
  /// </summary>
  public class Transform : Component {
    public Transform parent;
    public Vector3 localPosition = Vector3.zero;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    public Vector3 lossyScale {
      get {
        return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
      }
    }

    public Quaternion rotation {
      get {
        return parent == null ? localRotation : parent.rotation * localRotation;
      }
      set {
        localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
      }
    }

    public Vector3 position {
      get {
        return parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
      }
      set {
        if (parent == null) {
          localPosition = value;
        } else {
          Vector3 scale = parent.lossyScale;
          Vector3 local = Quaternion.Inverse(parent.rotation) * (value - parent.position);
          localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }
      }
    }

    public Vector3 forward {
      get {
        return rotation * Vector3.forward;
      }
    }

    public void LookAt(Vector3 worldPosition) {
      rotation = Quaternion.LookRotation(worldPosition - position);
    }
  }
}
