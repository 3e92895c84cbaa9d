using System.Collections.Immutable;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Code.Screens {
  public interface IScreen {
    GameObject gameObject { get; }
    ScreensEnum screenType { get; }
    string baseScreenName { get; }
    string nameSuffix { get; }
    bool backButtonEnabled { get; }
    bool useBackground { get; }
    bool recordInHistory { get; }
    ImmutableSortedSet<ScreenTag> tags { get; }
    Option<IScreenAssociatedScene> associatedScene { get; }
    IRxVal<bool> blockScreenEvents { get; }
    Observable<Unit> onBecomeActiveObs { get; }
    bool handleBack();
    void onEnter();
    void onLeave();
  }

  /** A screen that the screen controller can show and keep in its history. */
  public interface IUsableScreen : IScreen { }

  /** Base of the screen prefabs. */
  public class ScreenBehaviour : MonoBehaviour { }

  /** A scene that belongs to a screen: hidden while the screen is covered. */
  public interface IScreenAssociatedScene {
    RuntimeSceneRef sceneRef { get; }
    void hide(ILog log);
    void unhide(ILog log);
  }

  public class ScreenAssociatedScene : IScreenAssociatedScene {
    public RuntimeSceneRef sceneRef { get; }

    public ScreenAssociatedScene(RuntimeSceneRef sceneRef) { this.sceneRef = sceneRef; }

    public void hide(ILog log) => setActive(false);
    public void unhide(ILog log) => setActive(true);

    /// <summary>
    /// Deactivating the roots hides the whole scene, since children follow their root's active
    /// state. The scene must be loaded, because Unity throws when asked for the roots of a scene
    /// that isn't.
    /// </summary>
    void setActive(bool active) {
      foreach (var go in SceneManager.GetSceneByPath(sceneRef.scenePath).GetRootGameObjects()) go.SetActive(active);
    }
  }
}

namespace Assets.Code.Screens.Exts {
  public static class ScreenExts {
    /// <summary>
    /// For example, base name settings and suffix _parent give settings_parent.
    /// </summary>
    public static string analyticsScreenName(this IScreen screen) => screen.baseScreenName + screen.nameSuffix;
  }
}

namespace Assets.Code.Screens.Traits {
  /** A screen that is disposed when it leaves the history. */
  public interface IEphemeralScreen : System.IDisposable { }
}

namespace Assets.Code.Screens.Dialog {
  public class ModalDialog {
    /// <summary>
    /// This stack is shared by all dialogs, so back closes the most recently opened one first. Open
    /// A, then B: back closes B, then A, and after that returns false.
    /// </summary>
    static readonly System.Collections.Generic.Stack<ModalDialog> open =
      new System.Collections.Generic.Stack<ModalDialog>();

    readonly GameObject gameObject;

    public ModalDialog(GameObject gameObject) {
      this.gameObject = gameObject;
      gameObject.SetActive(true);
      open.Push(this);
    }

    /** Back closes the open modal dialog, if any. */
    public static bool handleBack() {
      if (open.Count == 0) return false;
      open.Pop().gameObject.SetActive(false);
      return true;
    }
  }
}
