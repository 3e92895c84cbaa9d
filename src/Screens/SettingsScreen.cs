/*
 * Wires the settings screen's buttons. Close and about push screen events to the shared stream.
 * Restore purchases appears only on Android, and only once billing support resolves to a value; a
 * click is reported to analytics before the store is asked to restore.
 */
using System;
using Assets.Code.Init;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens
{
  public class SettingsScreen : ScreenBehaviour
  {
    [SerializeField, NotNull] UIClickForwarder restorePurchases;
    [SerializeField, NotNull] UIClickForwarder close;
    [SerializeField, NotNull] UIClickForwarder noAds;
    [SerializeField, NotNull] UIClickForwarder about;

    private SettingsScreen() {}

    public class Init : DefaultScreen
    {
      private readonly SettingsScreen backing;

      public UIClickForwarder close => backing.close;
      public UIClickForwarder noAds => backing.noAds;
      
      public Init(SettingsScreen backing, ITLPIAB iab, LORVARELAnalytics analytics,
                  com.beltelor.LORVARELLib.Reactive.IObserver<ScreenEvent> eventStream) : base(ScreensEnum.Settings) {
        this.backing = backing;

        // The button starts hidden, so on other platforms, or when billing is unsupported, it
        // never appears.
        backing.restorePurchases.gameObject.SetActive(false);
        if (AppUtils.targetPlatform == AppTargetPlatform.Android) {
          // The click handler is subscribed only when the option holds a billing interface, and
          // the button's visibility follows the same option.
          iab.billingSupported.onComplete(iabOpt => {
            foreach (var supportedIab in iabOpt) backing.restorePurchases.onClick.subscribe(_ => {
              analytics.report(new AE_UIButtonClick("Restore purchases"));
              supportedIab.restorePurchases();
            });
            backing.restorePurchases.gameObject.SetActive(iabOpt.isSome);
          });
        }

        // Close does not navigate directly. It pushes a back-clicked event for whoever observes
        // the stream.
        backing.close.onClick.subscribe(_ => eventStream.push(ScreenEventBackClicked.default_));
        backing.about.onClick.subscribe(_ => eventStream.push(ScreenEventAboutButtonClick.instance));
      }

      public override GameObject gameObject => backing.gameObject;
    }
  }
}
