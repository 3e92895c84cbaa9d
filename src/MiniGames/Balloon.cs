/*
 * Pops a balloon on its first pointer click. The click disables the collider, completes the public
 * popped future once, then runs the configured events. Later clicks are ignored because the future
 * is already completed.
 */
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data.animator;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Code.MiniGames {
  public class Balloon : MonoBehaviour, IPointerClickHandler {
    [SerializeField, NotNull] Collider2D collider;
    [SerializeField, NotNull, AdvancedInspector.CreateDerived] CodeEvent[] eventsWhenPopped;
    readonly Promise<Unit> _popped;
    public readonly Future<Unit> popped;

    Balloon() {
      eventsWhenPopped = CodeEvent.empty;
      // The promise is private, so only a click on this balloon can complete popped.
      popped = Future.async(out _popped);
    }

    public void OnPointerClick(PointerEventData eventData) {
      if (popped.isCompleted) return;
      collider.enabled = false;
      _popped.complete(F.unit);
      eventsWhenPopped.invoke();
    }
  }
}
