/*
 * Builds the subscription banner and connects it to screen changes, purchase state and buttons.
 * The banner's display state follows the active screen. Authorizing goes through the parental gate
 * screen first. The three subscribe buttons all start a purchase of the subscription product, and
 * a contacting flag is held true until that purchase finishes. The FKRs subclass also opens the
 * coin shop when the coins view's buy button is clicked. The finished banner is stored on the
 * screens part.
 */
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Events;
using Assets.Code.UI;
using com.beltelor.LORVARELLib.Components.Swiping;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using static Assets.Code.UI.SubscriptionBinding.DisplayState;

namespace Assets.Code.Init {
  /** Shows the subscription banner. */
  public class PurchasesInitPart {
    public PurchasesInitPart(PurchasesInitPartArgs args) {
      var screensPart = args.screensInitPart;
      var main = screensPart.args.main;
      var events = screensPart.args.eventStream;
      var displayState = RxRef.a(Minimal);
      // The start screen shows the banner with its top bar, the play screen closes it, and every
      // other screen shows it minimal.
      screensPart.screenController.active.subscribe(s =>
        displayState.value = s == args.screens.start ? TopBarVisible : s == args.screens.play ? Closed : Minimal
      );
      var subscribed = main.iapStates.isPurchased(args.iaps.subscription);
      // Every change in the subscription's purchase state is passed on, so on an FKRs start-up it
      // ends up in the unlocked-all flag.
      subscribed.subscribe(args.setSubscriptionActive);
      // This flag is true while a purchase request is in progress, and the banner receives it as
      // one of its inputs.
      var contacting = RxRef.a(false);

      // The banner is created as a sibling of the start screen, under the same parent transform.
      var backing = args.screens.subscriptionPrefab.clone(parent: args.screens.start.gameObject.transform.parent);
      var banner = new SubscriptionBinding.Init(
        backing, displayState, RxVal.cached(false), RxVal.cached(false), backing.GetComponent<SwipeMonoBehaviour>(),
        subscribed, contacting, main.gameConfigCommon.subscription
      );
      banner.authorizeClicked.subscribe(_ => events.push(new ScreenEventChangeToScreen(args.screens.parentalGate)));
      args.screens.parentalGate.passButton.onClick.subscribe(_ => {
        // Going back first leaves the parental gate screen; the banner is then authorized.
        screensPart.screenController.back();
        banner.authorize();
      });
      // All three buttons buy the same product; the flag is cleared when the purchase completes,
      // whatever its result.
      foreach (var button in new[] { banner.subButton1, banner.subButton2, banner.subButton3 })
        button.onClick.subscribe(_ => {
          contacting.value = true;
          args.tlpIab.purchase(args.iaps.subscription).onComplete(__ => contacting.value = false);
        });
      args.noAds.onClick.subscribe(_ => events.push(new ScreenEventChangeToScreen(args.screens.noAds)));
      // The banner is stored on the screens part so it can be reached through that part.
      screensPart.subscription = F.some(banner);
    }
  }

  public class PurchasesInitPartFKRs : PurchasesInitPart {
    /// <summary>
    /// On top of the base banner set-up, clicking buy in the coins view pushes a change to the coin
    /// purchase screen.
    /// </summary>
    public PurchasesInitPartFKRs(
      PurchasesInitPartArgs args, FKRsGameConfig gameConfig, GameCoinsModel gameCoins, GameCoinsView gameCoinsView,
      BuyCoinsScreen.Init buyCoinsScreen, string[] coinIAPs
    ) : base(args) =>
      gameCoinsView.buyClicked.subscribe(_ => args.screensInitPart.args.eventStream.push(new ScreenEventChangeToScreen(buyCoinsScreen)));
  }
}
