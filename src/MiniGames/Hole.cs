/*
 * Marks a slot that shapes are dropped into, with callbacks that run the configured events when a
 * matching or non-matching shape lands in it.
 */
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Data.animator;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.MiniGames {
  public class Hole : MonoBehaviour, IMB_Awake {
    [SerializeField, NotNull, AdvancedInspector.CreateDerived]
    CodeEvent[] _onShapeMatchedIntoSlot = CodeEvent.empty;
    [SerializeField, NotNull, AdvancedInspector.CreateDerived]
    CodeEvent[] _onShapeMismatchedIntoSlot = CodeEvent.empty;

    public Transform transform { get; private set; }
    /// <summary>
    /// The transform is cached here, so the property is null until Awake has run.
    /// </summary>
    public void Awake() { transform = base.transform; }

    public void onShapeMatchedIntoSlot() => _onShapeMatchedIntoSlot.invoke();
    public void onShapeMismatchedIntoSlot() => _onShapeMismatchedIntoSlot.invoke();
  }
}
