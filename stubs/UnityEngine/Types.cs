// Stand-in for the Unity engine (not rebuilt): value types, camera, sprites, player prefs.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public partial struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public float magnitude => (float) Math.Sqrt(x * x + y * y + z * z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
  }

  public partial struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
  }

  public partial struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new Color(1, 1, 1);
    public static Color red => new Color(1, 0, 0);
  }

  /// <summary>
  /// This stub's Quaternion has no components, unlike Unity's, which has x, y, z and w.
  /// </summary>
  public struct Quaternion { }

  public static partial class Mathf {
    public static int CeilToInt(float f) => (int) Math.Ceiling(f);
  }

  public partial class Camera : Behaviour { }

  public partial class Sprite : Object { }

  public static class PlayerPrefs {
    /// <summary>
    /// Values live only in memory for this process in this stub, unlike Unity, which keeps them
    /// between runs.
    /// </summary>
    static readonly Dictionary<string, object> values = new Dictionary<string, object>();
    static T get<T>(string key, T defaultValue) => values.TryGetValue(key, out var v) ? (T) v : defaultValue;
    public static int GetInt(string key, int defaultValue = 0) => get(key, defaultValue);
    public static float GetFloat(string key, float defaultValue = 0) => get(key, defaultValue);
    public static string GetString(string key, string defaultValue = "") => get(key, defaultValue);
    public static void SetInt(string key, int value) => values[key] = value;
    public static void SetFloat(string key, float value) => values[key] = value;
    public static void SetString(string key, string value) => values[key] = value;
  }
}

namespace UnityEngine.UI {
  public partial class Graphic : Behaviour {
    public Color color = Color.white;
  }

  public partial class Image : Graphic {
    public Sprite sprite;
  }

  public partial class Slider : Behaviour {
    public float value;
  }
}

namespace UnityEngine.EventSystems {
  public class PointerEventData { }

  public interface IPointerClickHandler {
    void OnPointerClick(PointerEventData eventData);
  }
}
