// Stand-in for the Unity engine (not rebuilt): 2D colliders and collisions, renderers, gizmos, mixer groups, asset menus.
using System;

namespace UnityEngine {
  public partial class Collider2D : Behaviour { }

  public class Collision2D {
    public Collider2D collider { get; }
    public GameObject gameObject => collider.gameObject;
    /** What the engine hands to OnCollisionEnter2D when something touches this collider. */
    public Collision2D(Collider2D collider) { this.collider = collider; }
  }

  public partial class Material : Object {
    public Color color = Color.white;
  }

  public partial class Renderer : Component {
    public Material material { get; } = new Material();
  }

  public static class Gizmos {
    public static Color color { get; set; }
    /** Editor drawing: there is no scene view to draw in. */
    public static void DrawLine(Vector3 from, Vector3 to) { }
  }

  [AttributeUsage(AttributeTargets.Class)]
  public class CreateAssetMenuAttribute : Attribute {
    public string menuName;
  }
}

namespace UnityEngine.Audio {
  public class AudioMixerGroup : Object { }
}
