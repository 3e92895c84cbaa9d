/*
 * Bases for the play UI. PlayUIButton sends onDown for a UI press, or when any of its input
 * actions was pressed in a frame, but only while isEnabled returns true. It forwards the UI click
 * as onClick. StandardPlayUI exposes its go-zone object.
 */
using System.Linq;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using InControl;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  public abstract class PlayUI : MonoBehaviour {
    public interface IInit { }

    public class PlayUIButton {
      readonly Subject<Unit> _onDown = F.subject<Unit>();
      public IObservable<Unit> onDown => _onDown;
      public readonly IObservable<Unit> onClick;

      public PlayUIButton(
        UIDownUpForwarder forwarder, GameObject[] objects, PlayerAction[] actions, object _, Fn<bool> isEnabled
      ) {
        onClick = forwarder.onClick;
        // isEnabled is asked at each press, so a change after construction still blocks presses
        // from both sources.
        Act press = () => { if (isEnabled()) _onDown.push(F.unit); };
        forwarder.onDown.subscribe(u => press());
        ASync.EveryFrame(() => {
          if (actions.Any(a => a.WasPressed)) press();
          return forwarder;
        });
      }
    }
  }

  public class StandardPlayUI : PlayUI {
    [SerializeField] GameObject _goZone;
    public GameObject goZone => _goZone;

    public class Init : IInit {
      public readonly StandardPlayUI backing;
      public Init(StandardPlayUI backing) { this.backing = backing; }
    }
  }
}
