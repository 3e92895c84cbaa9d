// Stand-in for the Unity engine (not rebuilt): the host's side - frames, clicks' keys, scenes, prefabs and fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public static partial class StandIn {
    const BindingFlags instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    static readonly List<Behaviour> live = new List<Behaviour>();
    static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly List<Func<bool>> everyFrame = new List<Func<bool>>();
    internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), nextPressed = new HashSet<KeyCode>();
    internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
    internal static List<GameObject> created;

    /** Presses a key for the next frame. */
    public static void press(KeyCode key) => nextPressed.Add(key);

    /** Registers what loading the scene at this path builds. */
    public static void registerScene(string path, Action build) => sceneBuilders[path] = build;

    /** Runs one frame of the given length: Start, Update, every-frame callbacks, coroutines, LateUpdate. */
    public static void frame(float seconds = 1 / 60f) {
      Time.time += seconds;
      Time.deltaTime = seconds;
      pressed.Clear();
      pressed.UnionWith(nextPressed);
      nextPressed.Clear();
      foreach (var b in live.ToArray()) {
        if (!b.isActiveAndEnabled || b.gameObject.isAsset) continue;
        if (!b.started) { b.started = true; call(b, "Start"); }
        call(b, "Update");
      }
      foreach (var f in everyFrame.ToArray()) if (!f()) everyFrame.Remove(f);
      foreach (var c in coroutines.ToArray()) if (c.ready) c.step();
      foreach (var b in live.ToArray()) if (b.isActiveAndEnabled && !b.gameObject.isAsset) call(b, "LateUpdate");
      live.RemoveAll(b => b.destroyed);
      coroutines.RemoveAll(c => c.done);
    }

    /** Runs several frames covering the given time. */
    public static void run(float seconds, float step = 0.1f) {
      for (var t = 0f; t < seconds - 1e-4f; t += step) frame(step);
    }

    /** Sets fields (serialized or not) by name, as Unity's deserializer does: name, value, name, value... */
    public static T set<T>(T target, params object[] fieldsAndValues) {
      for (var i = 0; i < fieldsAndValues.Length; i += 2)
        findField(target.GetType(), (string) fieldsAndValues[i]).SetValue(target, fieldsAndValues[i + 1]);
      return target;
    }

    /** A blank prefab: a GameObject with a T whose null serialized references are filled with blank children. */
    public static T prefab<T>(string name = null) where T : Component {
      var go = new GameObject(name ?? typeof(T).Name) { asset = true };
      var c = typeof(T) == typeof(Transform) || typeof(T) == typeof(RectTransform)
        ? go.transform as T : go.AddComponent<T>();
      // Unity does nothing like this: a Unity prefab keeps the references that were assigned to
      // it. Here, each null serialized array becomes an empty array, and each null GameObject or
      // concrete Component reference becomes a new blank child, three levels deep.
      fill(c, 3);
      return c;
    }

    static void fill(Component c, int depth) {
      if (depth == 0) return;
      foreach (var f in serializedFields(c.GetType()).Where(f => f.GetValue(c) == null)) {
        var t = f.FieldType;
        if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
        else if (t == typeof(GameObject)) f.SetValue(c, child(c, f.Name));
        else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) {
          var go = child(c, f.Name);
          var value = typeof(Transform).IsAssignableFrom(t) ? go.transform : go.AddComponent(t);
          f.SetValue(c, value);
          fill(value, depth - 1);
        }
      }
    }

    static GameObject child(Component c, string name) {
      var go = new GameObject(name);
      go.transform.SetParent(c.transform, false);
      return go;
    }

    internal static FieldInfo findField(Type t, string name) {
      for (; t != null; t = t.BaseType) {
        var f = t.GetField(name, instance | BindingFlags.DeclaredOnly);
        if (f != null) return f;
      }
      throw new ArgumentException($"No field {name}");
    }

    internal static IEnumerable<FieldInfo> serializedFields(Type t) {
      for (; t != null && t != typeof(object) && t.Assembly == typeof(StandIn).Assembly; t = t.BaseType)
        foreach (var f in t.GetFields(instance | BindingFlags.DeclaredOnly))
          if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
              && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
            yield return f;
    }

    internal static void call(object target, string method) =>
      target.GetType().GetMethod(method, instance, null, Type.EmptyTypes, null)?.Invoke(target, null);

    internal static void activate(Behaviour b, bool on) {
      if (b.gameObject.isAsset) return;
      if (on && !b.awoken) {
        b.awoken = true;
        live.Add(b);
        call(b, "Awake");
      }
      call(b, on ? "OnEnable" : "OnDisable");
    }

    internal static T clone<T>(T original) where T : Object {
      var map = new Dictionary<object, object>();
      var go = original as GameObject ?? (original as Component)?.gameObject;
      var copy = cloneTree(go, map);
      foreach (var pair in map.ToArray())
        if (pair.Key is Component from) copyFields(from, pair.Value, map);
      if (copy.activeInHierarchy) copy.notifyActive(true);
      return (T) map[original];
    }

    static GameObject cloneTree(GameObject go, Dictionary<object, object> map) {
      var copy = new GameObject(go.name) { active = go.active, layer = go.layer };
      map[go] = copy;
      map[go.transform] = copy.transform;
      foreach (var c in go.components.Where(c => !(c is Transform))) {
        var cc = (Component) Activator.CreateInstance(c.GetType(), true);
        copy.attach(cc);
        map[c] = cc;
      }
      foreach (var child in go.transform.children)
        cloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
      return copy;
    }

    static void copyFields(object from, object to, Dictionary<object, object> map) {
      foreach (var f in serializedFields(from.GetType())) f.SetValue(to, convert(f.GetValue(from), map));
    }

    static object convert(object value, Dictionary<object, object> map) {
      switch (value) {
        case null: return null;
        case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
        case Array a:
          var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
          for (var i = 0; i < a.Length; i++) arr.SetValue(convert(a.GetValue(i), map), i);
          return arr;
      }
      var t = value.GetType();
      if (t.IsValueType || t == typeof(string) || !t.IsDefined(typeof(SerializableAttribute))) return value;
      var copy = Activator.CreateInstance(t, true);
      copyFields(value, copy, map);
      return copy;
    }

    internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine) {
      var c = new Coroutine(owner, routine);
      coroutines.Add(c);
      c.step();
      return c;
    }
  }

  public class YieldInstruction { }

  public class WaitForSeconds : YieldInstruction {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  public sealed class Coroutine : YieldInstruction {
    readonly MonoBehaviour owner;
    readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    float resumeAt;
    Coroutine waitingFor;
    internal bool done;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
      this.owner = owner;
      stack.Push(routine);
    }

    internal bool ready {
      get {
        if (!owner || !owner.gameObject.activeInHierarchy) done = true;
        return !done && Time.time >= resumeAt && (waitingFor == null || waitingFor.done);
      }
    }

    internal void stop() => done = true;

    internal void step() {
      while (!done && stack.Count > 0) {
        var top = stack.Peek();
        if (!top.MoveNext()) { stack.Pop(); continue; }
        switch (top.Current) {
          case WaitForSeconds w: resumeAt = Time.time + w.seconds; return;
          case IEnumerator inner: stack.Push(inner); continue;
          case Coroutine c: waitingFor = c; return;
          default: return;
        }
      }
      done = true;
    }
  }

  public static partial class Time {
    /// <summary>
    /// Unity's Time.time has no setter; here the host's frame method advances it by the length of
    /// each frame.
    /// </summary>
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
  }

  /// <summary>
  /// Only four keys exist here, and their numeric values differ from Unity's KeyCode, where Escape
  /// is 27.
  /// </summary>
  public enum KeyCode { None, Escape, JoystickButton1, JoystickButton3 }

  public static partial class Input {
    public static bool GetKeyDown(KeyCode key) => StandIn.pressed.Contains(key);
  }
}
