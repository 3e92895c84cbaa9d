/*
 * Analytics events for a screen being shown and a UI button being clicked, each carrying one name.
 */
using com.beltelor.LORVARELGame.Analytics;

namespace Assets.Code.Init {
  public class AE_ScreenView : IAnalyticsEvent {
    public readonly string screenName;
    public AE_ScreenView(string screenName) { this.screenName = screenName; }
    /// <summary>
    /// For example, a screen named "menu" gives "AE_ScreenView(menu)".
    /// </summary>
    public override string ToString() => $"{nameof(AE_ScreenView)}({screenName})";
  }

  public class AE_UIButtonClick : IAnalyticsEvent {
    public readonly string buttonName;
    public AE_UIButtonClick(string buttonName) { this.buttonName = buttonName; }
    public override string ToString() => $"{nameof(AE_UIButtonClick)}({buttonName})";
  }
}
