/*
 * Bundles everything the purchase setup needs: car and world models, purchase and unlock flags,
 * the ads future, IAP products, screens, analytics, dialogs and a subscription callback. The full
 * constructor stores each value as given and reads screens from the passed ScreensInitPart. The
 * second constructor fills the same fields from MainControllerInitArgs, taking the models and
 * purchase flag from its models init part.
 */
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Screens.Factories;
using System.Collections.Immutable;

using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code.Init {
  public class PurchasesInitPartArgs {
    public readonly ModelsInitPart.AllCars cModels;
    public readonly ImmutableArray<WorldModel> wModels;
    public readonly IRxVal<bool> anythingEverPurchased;
    public readonly IRxVal<bool> unlockedAll;
    public readonly Future<LORVARELAds> adsF;
    public readonly ScreensBinding.Init screens;
    /// <summary>
    /// Read through screens on every access rather than stored.
    /// </summary>
    public UIClickForwarder noAds => screens.settings.noAds;
    public readonly GameIAPs iaps;
    public readonly ITLPIAB tlpIab;
    public readonly ScreensInitPart screensInitPart;
    public readonly LORVARELAnalytics analytics;
    public readonly DialogFactory dialogFactory;
    public readonly Future<Unit> noAdsDisabled;
    public readonly Act<bool> setSubscriptionActive;

    public PurchasesInitPartArgs(
          ModelsInitPart.AllCars cModels, ImmutableArray<WorldModel> wModels,
          IRxVal<bool> anythingEverPurchased, IRxVal<bool> unlockedAll,
          Future<LORVARELAds> adsF, GameIAPs iaps, ITLPIAB tlpIab,
          ScreensInitPart screensInitPart, LORVARELAnalytics analytics,
          DialogFactory dialogFactory, Future<Unit> noAdsDisabled,
          Act<bool> setSubscriptionActive
    ) {
      this.cModels = cModels;
      this.wModels = wModels;
      this.anythingEverPurchased = anythingEverPurchased;
      this.unlockedAll = unlockedAll;
      this.adsF = adsF;
      // Taken from screensInitPart at construction, so screens and screensInitPart point to the
      // same screen setup.
      this.screens = screensInitPart.screens;
      this.iaps = iaps;
      this.tlpIab = tlpIab;
      this.screensInitPart = screensInitPart;
      this.analytics = analytics;
      this.dialogFactory = dialogFactory;
      this.noAdsDisabled = noAdsDisabled;
      this.setSubscriptionActive = setSubscriptionActive;
    }

    /// <summary>
    /// Maps the model part's somethingEverPurchased to anythingEverPurchased and unwraps the ads
    /// holder to its future.
    /// </summary>
    public PurchasesInitPartArgs(MainControllerInitArgs args, GameIAPs gameIAPs, ScreensInitPart screensPart)
      : this(
        args.commonArgs.modelsInitPart.allCars, args.commonArgs.modelsInitPart.wModels,
        args.commonArgs.modelsInitPart.somethingEverPurchased, args.unlockedAll,
        args.ads.future, gameIAPs, args.iab, screensPart, args.analytics,
        args.dialogFactory, args.noAdsDisabled, args.setSubscriptionActive
      ) {}
  }
}
