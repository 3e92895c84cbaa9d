/*
 * Keeps the play screen's camera and UI, and lets other code wait for its Init. Each new Init
 * becomes current and is pushed to initialized. onPlayScreenInitialized runs a callback at once
 * with current if there is one, and otherwise only on the next Init.
 */
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  public class PausePanelBinding : MonoBehaviour { }

  public class RevivePopupBinding : MonoBehaviour { }

  public class PlayScreen : ScreenBehaviour {
    [SerializeField] Camera _camera;
    [SerializeField] PlayUI.StandardPlayUI playUI;

    static Init current;
    static readonly Subject<Init> initialized = F.subject<Init>();

    public static void onPlayScreenInitialized(Act<Init> callback) {
      if (current != null) callback(current);
      else initialized.subscribeForOneEvent(callback);
    }

    public class Init : DefaultScreen, IUsableScreen {
      readonly PlayScreen backing;
      public readonly PlayUI.PlayUI.IInit playUIInit;

      public override GameObject gameObject => backing.gameObject;
      public Camera camera => backing._camera;
      public override bool useBackground => false;

      public Init(
        PlayScreen backing, PausePanelBinding pausePanelPrefab, Option<RevivePopupBinding> revivePopupPrefab,
        Future<LORVARELAds> ads
      ) : base(ScreensEnum.Play) {
        this.backing = backing;
        playUIInit = new PlayUI.StandardPlayUI.Init(backing.playUI);
        // This is set before the push, so a callback that calls onPlayScreenInitialized during the
        // push gets this Init at once. current is only reassigned here, never cleared.
        current = this;
        initialized.push(this);
      }
    }
  }
}
