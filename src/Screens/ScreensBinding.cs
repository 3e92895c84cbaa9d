/*
 * Holds the scene's references to the fixed screens. Through Init, it wraps each one in its screen
 * type, gathers them with any extra screens into allScreens, and picks out the screens offering a
 * whole-game purchase and the item-unlock screens. Each fixed and extra screen is deactivated and
 * passed once to runOnEveryScreen. The car-select, level-select and level-finished screens depend
 * on the selected world: each change clones that world's prefab, discards the previous instance
 * and publishes the new screen through an observable value.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Exts;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Traits;
using Assets.Code.Screens.Unlock;
using Assets.Code.Sounds;
using Assets.Code.UI;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;

namespace Assets.Code.Screens
{
  public class ScreensBinding : MonoBehaviour
  {
    [SerializeField] StartScreen start;
    [SerializeField] WorldSelectScreen worldSelect;
    [SerializeField] WorldUnlockScreen worldUnlock;
    [SerializeField] NoAdsScreen noAds;
    [SerializeField] PlayScreen play;
    [SerializeField] ParentalGateScreen parentalGate;
    [SerializeField] SettingsScreen settings;
    [SerializeField] AboutScreen about;
    [SerializeField] GameObject background;
    [SerializeField] SubscriptionBinding subscriptionPrefab;
    
    /// <summary>
    /// Start, settings and parental gate come from caller-supplied factories. The other fixed
    /// screens are constructed directly from the serialized references.
    /// </summary>
    public class Init
    {
      private readonly ScreensBinding backing;
      private readonly Act<IScreen> runOnEveryScreen;

      public readonly ImmutableList<IScreen> allScreens;

      public readonly IRxVal<CarSelectScreenBase.Init> carSelect;
      public readonly IRxVal<LevelSelectScreen.Init> levelSelect;
      public readonly IRxVal<LevelFinishedScreenBase.Init> levelFinished;

      public readonly ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens;
      public readonly ImmutableArray<ItemUnlockScreen.Init> unlockScreens;

      public StartScreen.Init start { get; }
      public WorldSelectScreen.Init worldSelect { get; }
      public WorldUnlockScreen.Init worldUnlock { get; }
      public NoAdsScreen.Init noAds { get; }
      public PlayScreen.Init play { get; }
      public ParentalGateScreen.Init parentalGate { get; }
      public SettingsScreen.Init settings { get; }
      public AboutScreen.Init about { get; }

      public GameObject background => backing.background;
      public SubscriptionBinding subscriptionPrefab => backing.subscriptionPrefab;

      public Init(
        ScreensBinding backing, IEnumerable<IScreen> additionalScreens,
        Fn<StartScreen, StartScreen.Init> startScreenInit,
        Fn<SettingsScreen, SettingsScreen.Init> settingsScreenInit,
        Fn<ParentalGateScreen, ParentalGateScreen.Init> parentalGateInit,
        ImmutableArray<WorldModel> worlds, IRxVal<WorldModel> selectedWorld,
        LORVARELAnalytics analytics,
        IGameSpecificConfig gameConfig, GameConfigCommon commonConfig,
        Future<LORVARELAds> ads, Act<IScreen> runOnEveryScreen,
        com.beltelor.LORVARELLib.Reactive.IObserver<ScreenEvent> eventStream,
        PausePanelBinding pausePanelPrefab,
        Option<RevivePopupBinding> revivePopupPrefab,
        Option<GameCoinsModel> coinsModelOpt,
        Option<SoundInfo> watchAdToGetMoreCoinsSound,
        Camera canvasCamera,
        IRxVal<ScreenPosition> mouse,
        DataCollectionAllowed dataCollectionAllowed,
        DialogFactory dialogFactory,
        Option<CarUnlocksController> carUnlocksControllerOpt,
        Option<GreedyGamePromotion.Init> ggPromotion
      ) {
        this.backing = backing;
        this.runOnEveryScreen = runOnEveryScreen;
        
        start = startScreenInit(backing.start);
        worldSelect = new WorldSelectScreen.Init(
          backing.worldSelect, worlds: worlds, canvasCamera: canvasCamera, mouse: mouse
        );
        worldUnlock = new WorldUnlockScreen.Init(
          backing.worldUnlock, ads: ads, analytics: analytics, currentWorld: selectedWorld
        );
        noAds = new NoAdsScreen.Init(backing.noAds);
        play = new PlayScreen.Init(
          backing.play, pausePanelPrefab: pausePanelPrefab, revivePopupPrefab: revivePopupPrefab,
          ads: ads
        );
        settings = settingsScreenInit(backing.settings);
        parentalGate = parentalGateInit(backing.parentalGate);
        about = new AboutScreen.Init(
          backing.about, eventStream: eventStream, dataCollectionAllowed: dataCollectionAllowed,
          dialogFactory: dialogFactory
        );

        // The eight fixed screens come first in allScreens, and the extra screens follow them.
        var builder = new List<IScreen> {
          start, worldSelect, worldUnlock, noAds, play, parentalGate, settings, about
        };

        // Add screens
        foreach (var screen in additionalScreens) {
          // Extra screens move under the start screen's parent, keeping their local transform
          // values because of the false argument. They are placed as the second child, so in
          // Unity's UI order they draw above the first sibling and below later ones.
          screen.gameObject.transform.SetParent(start.gameObject.transform.parent, false);
          screen.gameObject.transform.SetSiblingIndex(1);
          builder.Add(screen);
        }

        allScreens = builder.ToImmutableList();

        // Both lists are chosen by runtime type, so a fixed or an extra screen qualifies the same
        // way.
        buyWholeGameScreens = allScreens.OfType<IHasBuyWholeGameButton>().ToImmutableArray();
        if (Log.d.isDebug()) Log.d.debug($"{nameof(buyWholeGameScreens)}: " + 
          buyWholeGameScreens.Select(a => a.screenType).mkStringEnum()
        );
        unlockScreens = allScreens.OfType<ItemUnlockScreen.Init>().ToImmutableArray();

        // Here a screen is deactivated before runOnEveryScreen sees it. World-bounded screens
        // below get the callback before they are deactivated.
        foreach (var screen in allScreens) {
          screen.gameObject.SetActive(false);
          runOnEveryScreen(screen);
        }
      
        // Each call to worldBoundedScreen keeps its own current instance, so the three
        // world-dependent screens are replaced independently.
        carSelect = worldBoundedScreen(
          selectedWorld,
          w => w.binding.carSelectScreenPrefab,
          (p, w) => p.createScreen(
            w, gameConfig, ads, analytics, carUnlocksControllerOpt, canvasCamera, mouse, ggPromotion
          )
        );
        levelSelect = worldBoundedScreen(
          selectedWorld,
          w => w.binding.levelSelectScreenPrefab,
          (p, w) => p.createScreen(eventStream, w, canvasCamera, mouse)
        );
        levelFinished = worldBoundedScreen(
          selectedWorld,
          w => w.binding.finishScreenPrefab,
          (p, w) => p.createScreen(eventStream, w, gameConfig, commonConfig, analytics, coinsModelOpt, watchAdToGetMoreCoinsSound, ads)
        );
      }
      
      /// <summary>
      /// currentScreen is captured by the lambda and persists across world changes. On each change,
      /// the previous instance is disposed when it implements IDisposable and its GameObject is
      /// destroyed before a new clone is made, so old instances do not accumulate.
      /// </summary>
      IRxVal<Scr> worldBoundedScreen<Prefab, Scr>(
        IRxVal<WorldModel> selectedWorld,
        Fn<WorldModel, Prefab> extract, Fn<Prefab, WorldModel, Scr> create
      ) where Prefab : ScreenBehaviour where Scr : class, IUsableScreen {
        Scr currentScreen = null;
        return selectedWorld.map(world => {
          if (currentScreen != null) {
            foreach (var destroyable in F.opt(currentScreen as IDisposable))
              destroyable.Dispose();
            UnityEngine.Object.Destroy(currentScreen.gameObject);
          }

          var cloned = extract(world).clone();
          var transform = cloned.gameObject.transform;
          // The clone is placed like the extra screens: under the start screen's parent, at
          // sibling index 1.
          transform.SetParent(backing.start.transform.parent, false);
          transform.SetSiblingIndex(1);

          currentScreen = create(cloned, world);
          // Passing true includes inactive children, so elements on hidden parts of the prefab
          // also receive the world.
          var worldBoundedScreenElements =
            currentScreen.gameObject.GetComponentsInChildren<IWorldBoundedScreenElement>(true);

          foreach (var element in worldBoundedScreenElements)
            element.init(world);
          runOnEveryScreen(currentScreen);
          
          currentScreen.gameObject.SetActive(false);
          return currentScreen;
        });
      }
    }
  }
}
