/*
 * Holds the arguments for the main controller and runs its start-up sequence as a Unity coroutine.
 * The sequence builds the ads part, then the screens part from the ads and a ref holding the first
 * world model, then opens the start screen, and finally builds the purchases part from the
 * screens. Each stage is created by a factory the caller supplies, so game-specific subclasses can
 * plug in their own parts. The ads part completes the shared ads promise while it is being
 * constructed.
 */
using System.Collections;
using System.Collections.Immutable;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Init {
  public class MainControllerCommonArgs {
    public readonly ModelsInitPart modelsInitPart;
    public readonly Camera mainCamera;

    public MainControllerCommonArgs(ModelsInitPart modelsInitPart, Camera mainCamera) {
      this.modelsInitPart = modelsInitPart;
      this.mainCamera = mainCamera;
    }
  }

  public class MainControllerInitArgs {
    public readonly MainControllerCommonArgs commonArgs;
    public readonly LORVARELAnalytics analytics;
    public readonly Promise<LORVARELAds> ads;
    public readonly Offerwall offerwall;
    public readonly ITLPIAB iab;
    public readonly IAPStateProvider iapStates;
    public readonly IRxVal<bool> unlockedAll;
    public readonly Act<bool> setSubscriptionActive;
    public readonly ScreensBinding screens;
    public readonly Transform additionalButtonsPanel;
    public readonly GameConfigCommon gameConfigCommon;
    public readonly Option<GreedyGamePromotion.Init> ggPromotion;
    public readonly Future<Unit> noAdsDisabled;
    public readonly DialogFactory dialogFactory;
    public readonly LoadingCoverBinding.Init loadingCover;

    public MainControllerInitArgs(
      MainControllerCommonArgs commonArgs, LORVARELAnalytics analytics, Promise<LORVARELAds> ads, Offerwall offerwall,
      ITLPIAB iab, IAPStateProvider iapStates, IRxVal<bool> unlockedAll, Act<bool> setSubscriptionActive,
      ScreensBinding screens, Transform additionalButtonsPanel, GameConfigCommon gameConfigCommon,
      Option<GreedyGamePromotion.Init> ggPromotion, Future<Unit> noAdsDisabled, DialogFactory dialogFactory,
      LoadingCoverBinding.Init loadingCover
    ) {
      this.commonArgs = commonArgs;
      this.analytics = analytics;
      this.ads = ads;
      this.offerwall = offerwall;
      this.iab = iab;
      this.iapStates = iapStates;
      this.unlockedAll = unlockedAll;
      this.setSubscriptionActive = setSubscriptionActive;
      this.screens = screens;
      this.additionalButtonsPanel = additionalButtonsPanel;
      this.gameConfigCommon = gameConfigCommon;
      this.ggPromotion = ggPromotion;
      this.noAdsDisabled = noAdsDisabled;
      this.dialogFactory = dialogFactory;
      this.loadingCover = loadingCover;
    }
  }

  /// <summary>
  /// The type parameters let a game use its own subclasses of the ads, screens and purchases parts.
  /// </summary>
  public class MainController<A, S, P> where A : AdsInitPart where S : ScreensInitPart where P : PurchasesInitPart {
    /** Builds the ads, the selected world and the screens, shows the start screen, then builds the purchases. */
    protected static IEnumerator init(
      MainControllerCommonArgs args, Fn<A> createAds, Fn<IRxRef<WorldModel>, A, S> createScreens,
      Fn<S, P> createPurchases
    ) {
      var ads = createAds();
      // yield return null pauses the coroutine until the next frame, so the ads and screens are
      // built in separate frames.
      yield return null;
      // The selected world starts as the first world model, so wModels must contain at least one
      // entry or this index throws.
      var screens = createScreens(RxRef.a(args.modelsInitPart.wModels[0]), ads);
      yield return null;
      // The start screen is opened before the purchases part is built.
      screens.screenController.goToNextScreen(screens.screens.start);
      // The purchases part receives the screens part and needs its screen controller and screens,
      // so it must come last.
      createPurchases(screens);
    }
  }

  public class AdsInitPartArgs {
    public readonly Promise<LORVARELAds> ads;

    public AdsInitPartArgs(
      Offerwall offerwall, Promise<LORVARELAds> ads, LORVARELAnalytics analytics, GameConfigCommon gameConfigCommon,
      Option<GreedyGamePromotion.Init> ggPromotion
    ) {
      this.ads = ads;
    }
  }

  /** Holds the ads future; completes it with the ad networks' ads. */
  public class AdsInitPart {
    public readonly Future<LORVARELAds> ads;

    public AdsInitPart(AdsInitPartArgs args) {
      // The future is taken from the caller's promise, so anyone holding that promise's future
      // receives the ads completed on the next line.
      ads = args.ads.future;
      // The promise is completed during construction with a new ads object.
      args.ads.tryComplete(new LORVARELAds());
    }
  }

  public class AdsInitPartFKRs : AdsInitPart {
    public AdsInitPartFKRs(AdsInitPartArgs args, ImmutableArray<WorldModel> wModels, FKRsGameConfig gameConfig)
      : base(args) { }
  }
}
