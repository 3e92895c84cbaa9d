/*
 * Exposes a stream that emits this component's configured color each time the forwarded UI element
 * is clicked.
 */
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.MiniGames {
  public class ClickableColor : MonoBehaviour {
    [SerializeField] Color _color = Color.white;
    [SerializeField, NotNull] UIClickForwarder forwarder;
    public Color color => _color;

    IObservable<Color> __colorClicked;

    /// <summary>
    /// Built on first access and cached, so every caller shares one mapped stream.
    /// </summary>
    public IObservable<Color> colorClicked =>
      __colorClicked ?? (__colorClicked = forwarder.onClick.map(_ => color));

  }
}
