// Stand-in for the Unity engine (not rebuilt): UI text, rect transforms, camera projection, textures, curves, pointer events.
using System;

namespace UnityEngine {
  public struct Rect {
    public Vector2 size;
    public Rect(float x, float y, float width, float height) => size = new Vector2(width, height);
  }

  public partial class RectTransform {
    /** Set by the host; anchors sit on the pivot, so the anchored position is the local one. */
    public Rect rect;

    public Vector2 anchoredPosition {
      get => localPosition;
      set => localPosition = new Vector3(value.x, value.y, localPosition.z);
    }
  }

  public partial class Camera {
    public bool orthographic = true;
    public float orthographicSize = 5, fieldOfView = 60, aspect = 16 / 9f;

    public Vector3 WorldToViewportPoint(Vector3 p) {
      var d = p - transform.position;
      var h = orthographic ? orthographicSize : d.z * (float) Math.Tan(fieldOfView * Math.PI / 360);
      return new Vector3(d.x / (2 * h * aspect) + .5f, d.y / (2 * h) + .5f, d.z);
    }
  }

  public partial class Sprite {
    public Texture2D texture { get; internal set; }
  }

  public class Texture2D : Object {
    public readonly byte[] bytes;
    public Texture2D(byte[] bytes) { this.bytes = bytes; }
  }

  public class AnimationCurve { }
}

namespace UnityEngine.UI {
  public class Text : Graphic {
    public string text;
  }
}

namespace UnityEngine.EventSystems {
  public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
}
