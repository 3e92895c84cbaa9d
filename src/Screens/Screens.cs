/*
 * Defines the runtime Init for most screens. Each Init pairs a ScreenBehaviour prefab with a
 * ScreensEnum type through ScreenInit, whose gameObject is the prefab's. Some Inits hand their
 * buttons to the caller, as on the start and parental gate screens. Others turn clicks into
 * ScreenEvents pushed to an event stream, or into a stream of picked worlds.
 * LevelSelectScreen.createScreen builds one button per level before returning its Init, and
 * GameConfigCommon turns inspector fields into subscription data.
 */
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens;
using Assets.Code.Sounds;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  /** Runtime part of a screen prefab that shows its GameObject. */
  public abstract class ScreenInit<B> : DefaultScreen, IUsableScreen where B : ScreenBehaviour {
    /// <summary>
    /// The scene component this Init wraps; subclasses read its serialized fields through it.
    /// </summary>
    protected readonly B backing;
    public override GameObject gameObject => backing.gameObject;
    protected ScreenInit(B backing, ScreensEnum type) : base(type) { this.backing = backing; }
  }

  /** A part of a world-bound screen that shows something of its world. */
  public interface IWorldBoundedScreenElement {
    void init(WorldModel world);
  }

  public class WorldStarsText : MonoBehaviour, IWorldBoundedScreenElement {
    [SerializeField, NotNull] Text text;

    /// <summary>
    /// Rewrites the text with each star total the world reports.
    /// </summary>
    public void init(WorldModel world) =>
      world.totalStars.subscribeWhileAlive(gameObject, stars => text.text = stars.ToString());
  }

  public class StartScreen : ScreenBehaviour {
    [SerializeField, NotNull] UIClickForwarder settings, play;

    public class Init : ScreenInit<StartScreen> {
      public UIClickForwarder settingsButton => backing.settings;
      public UIClickForwarder playButton => backing.play;
      public Init(StartScreen backing) : base(backing, ScreensEnum.Start) { }
      /** The first screen: back keeps it. */
      public override bool handleBack() => true;
    }
  }

  public class WorldSelectScreen : ScreenBehaviour {
    [SerializeField, NotNull] UIClickForwarder worldButton;

    public class Init : ScreenInit<WorldSelectScreen> {
      /** A button for each world: the world of the clicked one. */
      public readonly IObservable<WorldModel> worldClicked;

      /// <summary>
      /// Clones worldButton under the screen once per world and maps each clone's clicks to its own
      /// world. Merging these gives one stream, so with worlds A and B a click on the second clone
      /// yields B. Clicks on the template button itself are not mapped.
      /// </summary>
      public Init(
        WorldSelectScreen backing, ImmutableArray<WorldModel> worlds, Camera canvasCamera, IRxVal<ScreenPosition> mouse
      ) : base(backing, ScreensEnum.WorldSelect) =>
        worldClicked = worlds.Select(w => backing.worldButton.clone(parent: backing.transform).onClick.map(_ => w)).joinAll();
    }
  }

  public class NoAdsScreen : ScreenBehaviour {
    public class Init : ScreenInit<NoAdsScreen> {
      public Init(NoAdsScreen backing) : base(backing, ScreensEnum.NoAds) { }
    }
  }

  public class ParentalGateScreen : ScreenBehaviour {
    /** The gate's right answer, laid out by the scene. */
    [SerializeField, NotNull] UIClickForwarder pass;

    public class Init : ScreenInit<ParentalGateScreen> {
      public UIClickForwarder passButton => backing.pass;
      public Init(ParentalGateScreen backing) : base(backing, ScreensEnum.ParentalGate) { }
    }
  }

  public class AboutScreen : ScreenBehaviour {
    [SerializeField, NotNull] UIClickForwarder close;

    public class Init : ScreenInit<AboutScreen> {
      /// <summary>
      /// Close pushes the shared back event; whatever reads eventStream decides what back does.
      /// </summary>
      public Init(
        AboutScreen backing, IObserver<ScreenEvent> eventStream, DataCollectionAllowed dataCollectionAllowed,
        Factories.DialogFactory dialogFactory
      ) : base(backing, ScreensEnum.About) =>
        backing.close.onClick.subscribe(_ => eventStream.push(ScreenEventBackClicked.default_));
    }
  }

  public class CarSelectScreenBase : ScreenBehaviour {
    public Init createScreen(
      WorldModel world, IGameSpecificConfig gameConfig, Future<LORVARELAds> ads, LORVARELAnalytics analytics,
      Option<CarUnlocksController> carUnlocksControllerOpt, Camera canvasCamera, IRxVal<ScreenPosition> mouse,
      Option<GreedyGamePromotion.Init> ggPromotion
    ) => new Init(this);

    public class Init : ScreenInit<CarSelectScreenBase> {
      public Init(CarSelectScreenBase backing) : base(backing, ScreensEnum.CarSelect) { }
    }
  }

  public class LevelSelectScreen : ScreenBehaviour {
    [SerializeField, NotNull] UIClickForwarder levelButton;

    /** A button for each level of the world, enabled where the level can be played; a click plays it. */
    public Init createScreen(
      IObserver<ScreenEvent> eventStream, WorldModel world, Camera canvasCamera, IRxVal<ScreenPosition> mouse
    ) {
      // Level ids run from 0 to numberOfLevels - 1, so 3 levels give LevelId 0, 1 and 2. Each
      // iteration declares its own level, so each handler pushes its own id and not the last one.
      for (var i = 0; i < world.binding.numberOfLevels; i++) {
        var level = new LevelId(i);
        var button = levelButton.clone(parent: transform);
        // Playability is read only once, here, so the button keeps this state until the screen is
        // built again.
        button.enabled = world.canPlayLevel(level);
        button.onClick.subscribe(_ => eventStream.push(new ScreenEventPlayLevel(world, level)));
      }
      return new Init(this);
    }

    public class Init : ScreenInit<LevelSelectScreen> {
      public Init(LevelSelectScreen backing) : base(backing, ScreensEnum.LevelSelect) { }
    }
  }

  public class LevelFinishedScreenBase : ScreenBehaviour {
    public Init createScreen(
      IObserver<ScreenEvent> eventStream, WorldModel world, IGameSpecificConfig gameConfig,
      GameConfigCommon commonConfig, LORVARELAnalytics analytics, Option<GameCoinsModel> coinsModelOpt,
      Option<SoundInfo> watchAdToGetMoreCoinsSound, Future<LORVARELAds> ads
    ) => new Init(this);

    public class Init : ScreenInit<LevelFinishedScreenBase> {
      public Init(LevelFinishedScreenBase backing) : base(backing, ScreensEnum.LevelFinished) { }
    }
  }
}

namespace Assets.Code.Screens.Traits {
  /** A screen with a button that buys the whole game. */
  public interface IHasBuyWholeGameButton : IScreen { }
}

namespace Assets.Code.Screens.Factories {
  public class DialogFactory { }
}

namespace Assets.Code.Configuration {
  public interface IGameSpecificConfig { }

  /// <summary>
  /// Game-wide settings set in the inspector, held as a ScriptableObject asset.
  /// </summary>
  public class GameConfigCommon : ScriptableObject {
    [SerializeField] float _subscriptionCountdown = 10;
    [SerializeField, NotNull] string _xPromoBaseUrl = "";
    [SerializeField, NotNull] string[] _xPromoIconUrls = { };
    [SerializeField, NotNull] PausePanelBinding _pausePanelPrefab;

    public PausePanelBinding pausePanelPrefab => _pausePanelPrefab;

    /// <summary>
    /// A new SubscriptionData is built on each read. The countdown becomes a Duration, the base URL
    /// a shared Url, and each icon URL one App, in order. Two URLs give two apps, and an empty
    /// array gives none.
    /// </summary>
    public SubscriptionData subscription => new SubscriptionData(
      new Duration(_subscriptionCountdown),
      new TLPXPromoStatefulConfig(
        new TLPXPromoStatefulConfig.Shared(new Url(_xPromoBaseUrl)),
        _xPromoIconUrls.Select(url => new TLPXPromoStatefulConfig.App(new TLPXPromoStatefulConfig.GridButtonSettings(url)))
          .ToArray()
      )
    );
  }

  public class DataCollectionAllowed { }
}
