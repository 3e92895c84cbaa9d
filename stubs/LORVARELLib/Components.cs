// Replacement for the LORVARELLib library: Components, Data, Utilities - click forwarding, scene refs, platform.
using System;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.LORVARELLib.Components {
  /** Forwards the clicks that Unity's event system delivers to this object: none while it is disabled. */
  public class UIClickForwarder : MonoBehaviour, IPointerClickHandler {
    readonly Subject<Unit> _onClick = new Subject<Unit>();
    public Reactive.IObservable<Unit> onClick => _onClick;
    public void OnPointerClick(PointerEventData eventData) { if (enabled) _onClick.push(F.unit); }
  }
}

namespace com.beltelor.LORVARELLib.Data {
  [Serializable]
  public class RuntimeSceneRef {
    [SerializeField] string _scenePath;
    public string scenePath => _scenePath;
  }
}

namespace com.beltelor.LORVARELLib.Data.scenes {
  public struct SceneName {
    public readonly string name;
    public SceneName(string name) { this.name = name; }
  }
}

namespace com.beltelor.LORVARELLib.Utilities {
  public enum AppTargetPlatform { Standalone, Android }

  public static class AppUtils {
    /** The build target; the host sets it. */
    public static AppTargetPlatform targetPlatform { get; set; }
  }
}
