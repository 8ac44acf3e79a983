// Stand-in for the game engine (Unity): vectors, rotations, colours, Mathf and Random.
using System;

namespace UnityEngine {
  public static class Mathf {
    public const float PI = MathF.PI;
    public const float Rad2Deg = 180f / MathF.PI;
    public const float Infinity = float.PositiveInfinity;

    public static float Sin(float f) { return MathF.Sin(f); }
    public static float Cos(float f) { return MathF.Cos(f); }
    public static float Asin(float f) { return MathF.Asin(f); }
    public static float Atan2(float y, float x) { return MathF.Atan2(y, x); }
    public static float Exp(float f) { return MathF.Exp(f); }
    public static float Abs(float f) { return MathF.Abs(f); }
    public static float Min(float a, float b) { return MathF.Min(a, b); }
    public static int Min(int a, int b) { return Math.Min(a, b); }
    public static float Max(float a, float b) { return MathF.Max(a, b); }
    public static int Max(int a, int b) { return Math.Max(a, b); }

    public static float Clamp(float value, float min, float max) {
      return value < min ? min : value > max ? max : value;
    }

    public static float Clamp01(float value) {
      return Clamp(value, 0f, 1f);
    }

    public static float MoveTowards(float current, float target, float maxDelta) {
      if (Abs(target - current) <= maxDelta) {
        return target;
      }
      return current + MathF.Sign(target - current) * maxDelta;
    }

    /// <summary>
    /// The shortest signed difference between two angles in degrees, in -180..180.
    /// </summary>
    public static float DeltaAngle(float current, float target) {
      // A difference of exactly -180 stays -180 in this stub; for example, current 180 and target
      // 0 give -180. Unity returns 180 for it.
      float delta = (target - current) % 360f;
      if (delta > 180f) {
        delta -= 360f;
      } else if (delta < -180f) {
        delta += 360f;
      }
      return delta;
    }
  }

  public static class Random {
    static readonly System.Random random = new System.Random();

    /// <summary>
    /// The value comes from NextDouble, so in this stub it can be 0 but never 1, unlike Unity,
    /// whose Random.value includes 1.
    /// </summary>
    public static float value {
      get {
        return (float)random.NextDouble();
      }
    }

    /// <summary>
    /// System.Random.Next throws ArgumentOutOfRangeException when min exceeds max, so this stub
    /// throws where Unity's Random.Range returns a value.
    /// </summary>
    public static int Range(int min, int max) {
      return random.Next(min, max);
    }
  }

  public struct Vector2 {
    public float x;
    public float y;

    public Vector2(float x, float y) {
      this.x = x;
      this.y = y;
    }

    public static Vector2 zero { get { return new Vector2(0f, 0f); } }
    public static Vector2 up { get { return new Vector2(0f, 1f); } }
  }

  public struct Vector3 {
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z) {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
    public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
    public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
    public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
    public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
    public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

    public float sqrMagnitude { get { return Dot(this, this); } }
    public float magnitude { get { return MathF.Sqrt(sqrMagnitude); } }

    public Vector3 normalized {
      get {
        float m = magnitude;
        return m > 1e-5f ? this / m : zero;
      }
    }

    public static float Dot(Vector3 a, Vector3 b) {
      return a.x * b.x + a.y * b.y + a.z * b.z;
    }

    public static Vector3 Cross(Vector3 a, Vector3 b) {
      return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    public static Vector3 Scale(Vector3 a, Vector3 b) {
      return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    public static float Distance(Vector3 a, Vector3 b) {
      return (a - b).magnitude;
    }

    /// <summary>
    /// The unsigned angle in degrees between two directions.
    /// </summary>
    public static float Angle(Vector3 from, Vector3 to) {
      float d = from.magnitude * to.magnitude;
      if (d < 1e-15f) {
        return 0f;
      }
      return MathF.Acos(Mathf.Clamp(Dot(from, to) / d, -1f, 1f)) * Mathf.Rad2Deg;
    }

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
      Vector3 delta = target - current;
      float distance = delta.magnitude;
      if (distance <= maxDistanceDelta || distance == 0f) {
        return target;
      }
      return current + delta / distance * maxDistanceDelta;
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator *(float d, Vector3 a) { return a * d; }
    public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

    /// <summary>
    /// Equal when closer than 1e-5, as the engine compares positions.
    /// </summary>
    public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
    public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

    public override bool Equals(object other) {
      return other is Vector3 && this == (Vector3)other;
    }

    public override int GetHashCode() {
      return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2;
    }

    public override string ToString() {
      return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }
  }

  public struct Vector4 {
    public float x;
    public float y;
    public float z;
    public float w;

    public Vector4(float x, float y, float z, float w) {
      this.x = x;
      this.y = y;
      this.z = z;
      this.w = w;
    }
  }

  public struct Quaternion {
    public float x;
    public float y;
    public float z;
    public float w;

    public Quaternion(float x, float y, float z, float w) {
      this.x = x;
      this.y = y;
      this.z = z;
      this.w = w;
    }

    public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

    public static Quaternion AngleAxis(float angle, Vector3 axis) {
      Vector3 n = axis.normalized;
      float half = angle * 0.5f / Mathf.Rad2Deg;
      float s = MathF.Sin(half);
      return new Quaternion(n.x * s, n.y * s, n.z * s, MathF.Cos(half));
    }

    /// <summary>
    /// Rotates z degrees about forward, then x about right, then y about up: positive x looks down.
    /// </summary>
    public static Quaternion Euler(float x, float y, float z) {
      return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    }

    public static Quaternion Inverse(Quaternion q) {
      return new Quaternion(-q.x, -q.y, -q.z, q.w);
    }

    /// <summary>
    /// The rotation whose forward is the given direction and whose up leans toward world up.
    /// </summary>
    public static Quaternion LookRotation(Vector3 forward) {
      Vector3 f = forward.normalized;
      // A zero forward gives identity here with no message, unlike Unity, which also logs that the
      // look rotation viewing vector is zero.
      if (f == Vector3.zero) {
        return identity;
      }
      Vector3 r = Vector3.Cross(Vector3.up, f).normalized;
      if (r == Vector3.zero) {
        r = Vector3.right;
      }
      Vector3 u = Vector3.Cross(f, r);
      float trace = r.x + u.y + f.z;
      if (trace > 0f) {
        float s = MathF.Sqrt(trace + 1f) * 2f;
        return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
      } else if (r.x > u.y && r.x > f.z) {
        float s = MathF.Sqrt(1f + r.x - u.y - f.z) * 2f;
        return new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
      } else if (u.y > f.z) {
        float s = MathF.Sqrt(1f + u.y - r.x - f.z) * 2f;
        return new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
      } else {
        float s = MathF.Sqrt(1f + f.z - r.x - u.y) * 2f;
        return new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s);
      }
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) {
      return new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v) {
      Vector3 axis = new Vector3(q.x, q.y, q.z);
      Vector3 t = 2f * Vector3.Cross(axis, v);
      return v + q.w * t + Vector3.Cross(axis, t);
    }
  }

  public struct Color {
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a) {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }

    public Color(float r, float g, float b) : this(r, g, b, 1f) {
    }

    public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
    public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

    public static Color Lerp(Color a, Color b, float t) {
      t = Mathf.Clamp01(t);
      return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    public override string ToString() {
      return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }
  }
}
