/*
 * Builds the game's screens and routes navigation through one shared ScreenEvent subject. Buttons
 * push events onto it, and a single subscriber in ScreensInitPart turns them into ScreenController
 * calls. Playing a level loads its scenes additively, shifted by block offsets, and the scenes are
 * unloaded when level select becomes active again. ScreensInitPartFKR adds a buy coins screen, a
 * buy-box and lottery pair, and a mini-games menu, each opened by a button that pushes a change
 * event. subscription is set after construction; until then, back never asks the banner.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.Daily;
using Assets.Code.GameType;
using Assets.Code.MiniGames;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Lottery;
using Assets.Code.UI;
using Code.Screens.Forwarded;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Code.Init {
  public class ScreensInitPartArgs {
    public readonly MainControllerInitArgs main;
    public readonly IRxRef<WorldModel> selectedWorld;
    public readonly AdsInitPart ads;
    public readonly IGameSpecificConfig gameConfig;
    public readonly Option<CarUnlocksController> carUnlocks;
    public readonly Camera mainCamera;
    public readonly ModelsInitPart.AllCars allCars;
    /// <summary>
    /// Shared by all screens and buttons. The ScreensInitPart constructor subscribes to it and
    /// dispatches each event.
    /// </summary>
    public readonly Subject<ScreenEvent> eventStream = new Subject<ScreenEvent>();

    public ScreensInitPartArgs(
      MainControllerInitArgs main, DataForGameType gameData, IRxRef<WorldModel> selectedWorld, AdsInitPart ads,
      IGameSpecificConfig gameConfig, Option<CarUnlocksController> carUnlocks, bool withCoins, bool withSubscription,
      Camera mainCamera, ModelsInitPart.AllCars allCars
    ) {
      this.main = main;
      this.selectedWorld = selectedWorld;
      this.ads = ads;
      this.gameConfig = gameConfig;
      this.carUnlocks = carUnlocks;
      this.mainCamera = mainCamera;
      this.allCars = allCars;
    }
  }

  /** Builds the screens and turns the screen events into screen controller calls. */
  public class ScreensInitPart {
    public readonly ScreensInitPartArgs args;
    public readonly ScreensBinding.Init screens;
    public readonly ScreenController screenController;
    /** Set by the purchases part: back asks the subscription banner first. */
    public Option<SubscriptionBinding.Init> subscription;

    public ScreensInitPart(
      ScreensInitPartArgs args, IEnumerable<IScreen> additionalScreens, Option<GameCoinsModel> coinsModelOpt
    ) {
      this.args = args;
      var main = args.main;
      var events = args.eventStream;
      screens = new ScreensBinding.Init(
        main.screens, additionalScreens,
        start => new StartScreen.Init(start),
        settings => new SettingsScreen.Init(settings, main.iab, main.analytics, events),
        gate => new ParentalGateScreen.Init(gate),
        main.commonArgs.modelsInitPart.wModels, args.selectedWorld, main.analytics, args.gameConfig,
        main.gameConfigCommon, args.ads.ads, _ => { }, events, main.gameConfigCommon.pausePanelPrefab,
        F.none<RevivePopupBinding>(), coinsModelOpt, F.none<Sounds.SoundInfo>(), args.mainCamera,
        RxVal.cached(new ScreenPosition()), new DataCollectionAllowed(), main.dialogFactory, args.carUnlocks,
        main.ggPromotion
      );
      // The back handler names screenController inside its own initializer. This works because the
      // handler only runs after the assignment. It gives false on the parental gate or while
      // subscription is none; otherwise the banner decides.
      screenController = new ScreenController(
        screens.background.SetActive, main.analytics, events,
        () => screenController.active.value != screens.parentalGate && subscription.fold(false, s => s.handleBack())
      );

      // Wraps the settings screen as an IUsableScreen, so the settings button can send it in a
      // change event.
      var settingsScreen = new UsableForwardedScreen<SettingsScreen.Init>(screens.settings);
      // Start screen buttons only push events; the switch below does the screen change.
      screens.start.settingsButton.onClick.subscribe(_ => events.push(new ScreenEventChangeToScreen(settingsScreen)));
      screens.start.playButton.onClick.subscribe(_ => events.push(new ScreenEventChangeToScreen(screens.worldSelect)));
      // The selected world is stored before the event is pushed, so the next screen finds it
      // already set. An unlocked world opens level select; a locked world opens the world unlock
      // screen.
      screens.worldSelect.worldClicked.subscribe(world => {
        args.selectedWorld.value = world;
        events.push(new ScreenEventChangeToScreen(world.isUnlocked ? screens.levelSelect.value : screens.worldUnlock));
      });

      // Paths of the level scenes loaded since the level select screen was last active, kept so
      // they can be unloaded together.
      var levelScenes = new List<string>();
      void load(string scene, Vector2 offset) {
        SceneManager.LoadScene(scene, LoadSceneMode.Additive);
        levelScenes.Add(scene);
        // Taken right after LoadScene, so it is the scene just added. Its root objects only exist
        // from the next frame, which is why the shift is deferred.
        var loading = SceneManager.GetSceneAt(SceneManager.sceneCount - 1);
        // Loaded next frame.
        ASync.EveryFrame(() => {
          // Moves each root object by the block's offset. The default offset is zero, so world
          // data scenes stay where they are.
          foreach (var root in loading.GetRootGameObjects())
            root.transform.position += (Vector3) offset;
          // Returning false means the callback runs once.
          return false;
        });
      }
      // Returning to level select unloads every level scene. For example, a level with world data
      // and two blocks adds three paths, and all three are unloaded and the list emptied.
      screenController.active.subscribe(s => {
        if (s != screens.levelSelect.value) return;
        foreach (var scene in levelScenes) SceneManager.UnloadSceneAsync(scene);
        levelScenes.Clear();
      });

      events.subscribe(e => {
        switch (e) {
          case ScreenEventBackClicked _: screenController.userClickedBack(); break;
          // A change to the screen that is already active is dropped; no case matches it.
          case ScreenEventChangeToScreen change when change.screen != screenController.active.value:
            screenController.goToNextScreen(change.screen); break;
          case ScreenEventAboutButtonClick _: screenController.goToNextScreen(screens.about); break;
          case ScreenEventPlayLevel play:
            // The level is marked started before its scenes load.
            play.world.levelStarted(play.level);
            main.loadingCover.startedLoading(false);
            var level = play.world.getLevelLoadData(play.level);
            // Runs only when the load data holds blocks. For each group of blocks, the world data
            // scene loads first, then each block scene at its offset.
            foreach (var blocks in level.rightValue) {
              load(blocks.worldDataScenePath, default);
              foreach (var block in blocks.levelData) load(block.scenePath, block.offset);
            }
            // Otherwise the load data holds a scene name, which loads directly without an offset.
            if (level.isLeft) load(level.__unsafeGetLeft.name, default);
            screenController.goToNextScreen(screens.play);
            // The cover finishes in the same handler that started it, although the loaded scenes
            // only fill in on the next frame.
            main.loadingCover.finishedLoading();
            break;
        }
      });
    }
  }

  public class ScreensInitPartFKR : ScreensInitPart {
    public readonly BuyCoinsScreen.Init buyCoinsScreen;

    /// <summary>
    /// Screen order passed to the base class is buy coins first, then the mini-games menu if
    /// present, then the buy-box and lottery screens.
    /// </summary>
    public ScreensInitPartFKR(
      ScreensInitPartArgs args, DataForGameTypeFKR gameData, FKRsGameConfig gameConfig, FKRsStateModel gameState,
      GameCoinsView gameCoinsView, LotteryScreen lotteryScreen, BuyCoinsScreen buyCoinsScreen,
      BuyBoxScreen buyBoxScreen, DailyRewards dailyRewards, Promise<IRxVal<bool>> inBuyCoinsScreen,
      BuyBoxButton.Init buyBoxButton, Future<Unit> noAdsDisabled
    ) : this(
      args, gameState, new BuyCoinsScreen.Init(buyCoinsScreen), inBuyCoinsScreen,
      miniGames(args, gameData).Concat(
        buyBox(args, buyBoxButton, new BuyBoxScreen.Init(buyBoxScreen), new LotteryScreen.Init(lotteryScreen))
      )
    ) { }

    /** The buy-box button opens the lottery while it shows available, else the buy-box screen. */
    static IScreen[] buyBox(
      ScreensInitPartArgs args, BuyBoxButton.Init button, BuyBoxScreen.Init buyBox, LotteryScreen.Init lottery
    ) {
      // The target is chosen at click time from available's current value, not when the
      // subscription is made.
      button.onClick.subscribe(_ => args.eventStream.push(new ScreenEventChangeToScreen(button.available.value ? lottery : buyBox)));
      return new IScreen[] { buyBox, lottery };
    }

    ScreensInitPartFKR(
      ScreensInitPartArgs args, FKRsStateModel gameState, BuyCoinsScreen.Init buyCoins,
      Promise<IRxVal<bool>> inBuyCoinsScreen, IEnumerable<IScreen> otherScreens
    ) : base(args, otherScreens.Prepend(buyCoins), F.some(gameState.gameCoins)) {
      buyCoinsScreen = buyCoins;
      // Must run after the base constructor, which creates screenController. The promise then
      // follows whether buy coins is the active screen. Promise.complete throws if this promise
      // was already completed.
      inBuyCoinsScreen.complete(screenController.active.map(s => s == buyCoins));
    }

    /** The mini-games menu, and its button in the additional buttons panel. */
    static IEnumerable<IScreen> miniGames(ScreensInitPartArgs args, DataForGameTypeFKR gameData) =>
      from data in gameData.miniGames.value
      from cars in args.allCars.models.Select(m => m.binding).ToImmutableList().toNonEmpty()
      select (IScreen) openedBy(
        data.buttonPrefab.clone(parent: args.main.additionalButtonsPanel), args.eventStream,
        new MiniGamesScreen.Init(data.screenPrefab.clone(), args.eventStream, args.main.loadingCover, cars)
      );

    /// <summary>
    /// The click only pushes a change event. The screen is returned unchanged so the query can
    /// collect it.
    /// </summary>
    static IUsableScreen openedBy(
      com.beltelor.LORVARELLib.Components.UIClickForwarder button, IObserver<ScreenEvent> events, IUsableScreen screen
    ) {
      button.onClick.subscribe(_ => events.push(new ScreenEventChangeToScreen(screen)));
      return screen;
    }
  }
}

namespace Code.Screens.Forwarded {
  /** A forwarded screen that the screen controller can show. */
  public class UsableForwardedScreen<A> : Assets.Code.Screens.ForwardedScreen<A>, Assets.Code.Screens.IUsableScreen
    where A : Assets.Code.Screens.IScreen {
    /// <summary>
    /// Adds nothing to ForwardedScreen except the IUsableScreen marker.
    /// </summary>
    public UsableForwardedScreen(A backing) : base(backing) { }
  }
}
