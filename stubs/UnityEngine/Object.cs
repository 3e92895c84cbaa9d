// Stand-in for the Unity engine (not rebuilt): objects, components, the transform hierarchy and lifecycle calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public partial class Object {
    string _name;
    internal bool destroyed;

    public string name {
      get => this is Component c ? c.gameObject.name : _name;
      set { if (this is Component c) c.gameObject.name = value; else _name = value; }
    }

    public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

    public static T Instantiate<T>(T original) where T : Object => StandIn.clone(original);

    public static T Instantiate<T>(T original, Transform parent) where T : Object {
      var clone = StandIn.clone(original);
      (clone as GameObject ?? (clone as Component)?.gameObject)?.transform.SetParent(parent, false);
      return clone;
    }

    /// <summary>
    /// Destruction happens at once, unlike Unity, which waits until the end of the current frame;
    /// OnDestroy is never called here.
    /// </summary>
    public static void Destroy(Object obj) {
      if (!obj) return;
      if (obj is Component c && !(c is Transform)) {
        if (c is Behaviour b && b.isActiveAndEnabled) StandIn.call(b, "OnDisable");
        c.gameObject.components.Remove(c);
        c.destroyed = true;
        return;
      }
      var go = obj as GameObject ?? ((Component) obj).gameObject;
      if (go.activeInHierarchy) go.notifyActive(false);
      go.transform.SetParent(null);
      go.destroyTree();
    }
  }

  public sealed partial class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();
    internal bool active = true, asset;
    public int layer;
    public Transform transform { get; }

    public GameObject(string name = "GameObject") {
      this.name = name;
      // Every object gets a RectTransform here, while Unity gives a new GameObject a plain
      // Transform.
      transform = new RectTransform();
      attach(transform);
      StandIn.created?.Add(this);
    }

    internal void attach(Component c) {
      c.gameObject = this;
      components.Add(c);
    }

    internal bool isAsset => asset || transform.parent != null && transform.parent.gameObject.isAsset;
    public bool activeSelf => active;
    public bool activeInHierarchy =>
      active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) {
      if (active == value) return;
      var parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
      if (parentActive && !value) notifyActive(false);
      active = value;
      if (parentActive && value) notifyActive(true);
    }

    /** Runs Awake/OnEnable or OnDisable on this subtree, which just became active or inactive. */
    internal void notifyActive(bool nowActive) {
      if (!active) return;
      foreach (var c in components.ToArray())
        if (c is Behaviour b && b.enabled) StandIn.activate(b, nowActive);
      foreach (var child in transform.children.ToArray()) child.gameObject.notifyActive(nowActive);
    }

    internal void destroyTree() {
      destroyed = true;
      foreach (var c in components) c.destroyed = true;
      foreach (var child in transform.children.ToArray()) child.gameObject.destroyTree();
    }

    public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));

    public Component AddComponent(Type type) {
      var c = (Component) Activator.CreateInstance(type, true);
      attach(c);
      if (c is Behaviour b && activeInHierarchy) StandIn.activate(b, true);
      return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
      (includeInactive || activeInHierarchy ? components.OfType<T>() : Enumerable.Empty<T>())
      .Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive)))
      .ToArray();
  }

  public partial class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
      gameObject.GetComponentsInChildren<T>(includeInactive);
  }

  public partial class Transform : Component {
    public Vector3 localPosition, localScale = Vector3.one;
    Transform _parent;
    internal readonly List<Transform> children = new List<Transform>();

    public Transform parent { get => _parent; set => SetParent(value); }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];

    public Vector3 position {
      // Only parent positions are added here; Unity also applies the parents' scale and rotation.
      get => _parent == null ? localPosition : _parent.position + localPosition;
      set => localPosition = _parent == null ? value : value - _parent.position;
    }

    public void SetParent(Transform newParent, bool worldPositionStays = true) {
      var world = position;
      _parent?.children.Remove(this);
      _parent = newParent;
      newParent?.children.Add(this);
      if (worldPositionStays) position = world;
    }

    public int GetSiblingIndex() => _parent == null ? 0 : _parent.children.IndexOf(this);

    public void SetSiblingIndex(int index) {
      if (_parent == null) return;
      _parent.children.Remove(this);
      _parent.children.Insert(Math.Min(index, _parent.children.Count), this);
    }
  }

  public partial class RectTransform : Transform { }

  public partial class Behaviour : Component {
    bool _enabled = true;
    internal bool awoken, started;

    public bool enabled {
      get => _enabled;
      set {
        if (_enabled == value) return;
        _enabled = value;
        if (gameObject.activeInHierarchy) StandIn.activate(this, value);
      }
    }

    public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
  }

  public partial class MonoBehaviour : Behaviour {
    public Coroutine StartCoroutine(System.Collections.IEnumerator routine) => StandIn.startCoroutine(this, routine);
    public void StopCoroutine(Coroutine routine) => routine.stop();
  }

  public partial class ScriptableObject : Object {
    /// <summary>
    /// This only constructs the object, while Unity also runs its Awake and OnEnable.
    /// </summary>
    public static T CreateInstance<T>() where T : ScriptableObject => (T) Activator.CreateInstance(typeof(T), true);
  }

  [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
}

namespace UnityEngine.Serialization {
  [AttributeUsage(AttributeTargets.Field)]
  public class FormerlySerializedAsAttribute : System.Attribute {
    public FormerlySerializedAsAttribute(string oldName) { }
  }
}
