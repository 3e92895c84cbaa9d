/*
 * Holds a card's toggleable and the transform a car is spawned into, and exposes onMatch and
 * onMismatch callbacks that run the configured event lists. The class decides nothing about
 * matching: callers must decide when a match or mismatch happened and call the matching callback.
 */
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Data.animator;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.MiniGames {
  /// <summary>
  /// Wraps a card and defines what to do when matched with a afterwards matching card or if mismatched.
  /// </summary>
  public sealed class MemoryCard : MonoBehaviour {
    [SerializeField, NotNull]
    TwoStateToggleable _toggleable;

    public TwoStateToggleable toggleable => _toggleable;

    // Serialized events

    [SerializeField, NotNull, AdvancedInspector.CreateDerived,
     AdvancedInspector.Help(AdvancedInspector.HelpType.MessageBox, "Emitted when this card is matched with other card of same type.")]
    CodeEvent[] _onMatch = CodeEvent.empty;

    [SerializeField, NotNull, AdvancedInspector.CreateDerived,
     AdvancedInspector.Help(AdvancedInspector.HelpType.MessageBox, "Emitted when this card is mismatched with a card of other type.")]
    CodeEvent[] _onMismatch = CodeEvent.empty;

    /// <summary>
    /// FormerlySerializedAs lets data saved under the name _carTransform still load into this
    /// field.
    /// </summary>
    [SerializeField, NotNull, FormerlySerializedAs("_carTransform")]
    Transform _spawnCarInto;

    public Transform spawnCarInto => _spawnCarInto;

    // Callbacks

    public void onMatch() => _onMatch.invoke();

    public void onMismatch() => _onMismatch.invoke();
  }
}
