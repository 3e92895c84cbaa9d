// Stand-in for the Unity engine (not rebuilt): UI text, rect transforms, camera projection, textures, curves, pointer events.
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
    public float orthographicSize = 5, aspect = 16 / 9f;

    /** An orthographic camera's projection. */
    public Vector3 WorldToViewportPoint(Vector3 p) {
      var d = p - transform.position;
      return new Vector3(d.x / (2 * orthographicSize * aspect) + .5f, d.y / (2 * orthographicSize) + .5f, d.z);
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
