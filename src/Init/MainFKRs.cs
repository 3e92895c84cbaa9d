using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Screens;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Init {
  /** The main scene's start: makes the services and the models, then starts the game. */
  public class MainFKRs : MonoBehaviour {
    [SerializeField, NotNull] DataForGameTypeFKR gameData;
    [SerializeField, NotNull] FKRsGameConfig gameConfig;
    [SerializeField, NotNull] GameConfigCommon gameConfigCommon;
    [SerializeField, NotNull] ScreensBinding screens;
    [SerializeField, NotNull] Transform additionalButtonsPanel;
    [SerializeField, NotNull] Camera mainCamera;
    [SerializeField, NotNull] LoadingCoverBinding loadingCover;
    [SerializeField, NotNull] Sprite loadingText;

    public void Start() {
      var analytics = new LORVARELAnalytics();
      var iapStates = new IAPStateProvider();
      // This ref starts false; the subscription callback passed below writes into it, so an active
      // subscription sets it to true for the models that read it.
      var unlockedAll = RxRef.a(false);
      // No GreedyGame promotion is set up here; the same empty option is given to both the models
      // and the controller.
      var ggPromotion = F.none<GreedyGamePromotion.Init>();
      var models = new ModelsInitPart(gameData, iapStates, unlockedAll, analytics, new Timing(), ggPromotion);
      // Future.async returns the future and hands out its promise through the out parameter; the
      // ads init part later completes that promise.
      Future<LORVARELAds>.async(out var ads);
      // The init sequence runs as a coroutine on this component, so it keeps running only while
      // this MonoBehaviour is enabled and alive.
      StartCoroutine(MainControllerFKRs.init(
        new MainControllerInitArgs(
          new MainControllerCommonArgs(models, mainCamera), analytics, ads, new Offerwall(),
          new TLPIAB(AppUtils.targetPlatform == AppTargetPlatform.Android), iapStates, unlockedAll,
          active => unlockedAll.value = active, screens, additionalButtonsPanel, gameConfigCommon, ggPromotion,
          Future<Unit>.async(out _), new DialogFactory(), new LoadingCoverBinding.Init(loadingCover, loadingText)
        ),
        gameConfig, gameData
      ));
    }
  }
}
