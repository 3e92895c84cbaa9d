// Does Unity's part: builds the main scene in code, runs frames and prints what the game shows.
using System;
using System.Linq;
using Assets.Code.Cars;
using Assets.Code.Configuration;
using Assets.Code.Daily;
using Assets.Code.GameType;
using Assets.Code.Init;
using Assets.Code.MiniGames;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Lottery;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example {
  public static class MainScene {
    /// <summary>
    /// build registers the mini-game scenes under these paths, and the scene refs carry the same
    /// strings. The two must match for a ref to find its scene.
    /// </summary>
    public const string coloringBookScene = "Assets/Scenes/ColoringBook.unity", coloringScene = "Assets/Scenes/Coloring.unity",
      balloonScene = "Assets/Scenes/BalloonPopping.unity";

    /** The main scene's objects, with their serialized fields set as the editor would. */
    public static (MainFKRs main, ScreensBinding screens, Transform buttons) build(params WorldBinding[] moreWorlds) {
      // The forest world has one car, one unlocked car and two levels. The level select prefab
      // gets a level button and a stars text child.
      var car = StandIn.prefab<CarBinding>("car");
      var world = StandIn.prefab<WorldBinding>("forest");
      StandIn.set(world, "_prefix", "forest", "_cars", new[] { car }, "_unlockedCarCount", 1, "_numberOfLevels", 2);
      StandIn.set(world.levelSelectScreenPrefab, "levelButton", StandIn.prefab<UIClickForwarder>("level button"));
      StandIn.prefab<WorldStarsText>("stars").transform.SetParent(world.levelSelectScreenPrefab.transform);
      var inLevel = StandIn.prefab<Assets.Code.UI.WorldUIButton>("button in level");
      // One scene per forest level. Level 1 holds a WorldUIButton clone; level 2 holds an empty
      // object.
      StandIn.registerScene("forest1", () => Object.Instantiate(inLevel));
      StandIn.registerScene("forest2", () => new GameObject("level 2"));
      // The desert sets nothing but its prefix. It goes second in the world list.
      var locked = StandIn.set(StandIn.prefab<WorldBinding>("desert"), "_prefix", "desert");

      var picture = StandIn.prefab<Colorable>("picture");
      // The picture renders through an Image on its own object. That object's UIClickForwarder is
      // also the region's button.
      StandIn.set(picture, "renderers", new[] {
        StandIn.set(new ColoringScreenBinding.UnityEitherRenderers(), "isRight", true, "right", picture.gameObject.AddComponent<Image>())
      });
      var red = StandIn.set(StandIn.prefab<ClickableColor>("red"), "_color", Color.red);
      var coloring = StandIn.set(StandIn.prefab<ColoringScreenBinding>(), "colors", new[] { red }, "regions", new[] {
        StandIn.set(new ColoringScreenBinding.Region(), "_colorable", picture, "_button", picture.gameObject.AddComponent<UIClickForwarder>())
      });
      var coloringBook = StandIn.prefab<ColoringBookBinding>();
      var page = StandIn.prefab<UIClickForwarder>("page");
      // These are parented under their screens so that instantiating a screen clones them along
      // with it.
      foreach (var (child, parent) in new (Component, Component)[] { (red, coloring), (picture, coloring), (page, coloringBook) })
        child.transform.SetParent(parent.transform);
      // The single page button opens the coloring scene by path.
      StandIn.set(coloringBook, "_colorableImages", new[] { StandIn.set(new ColoringBookBinding.ClickableColoringScreenRef(),
        "_button", page, "_sceneRef", StandIn.set(new ColoringScreenRef(), "_scenePath", coloringScene)) });
      var balloons = StandIn.set(StandIn.prefab<BalloonPoppingScreenBinding>(),
        "_balloonPrefabs", new[] { StandIn.prefab<Balloon>() }, "amountOfBalloons", new URange(3, 3), "spawnBalloonEverySeconds", 1f);
      // Each path gets a factory that clones its screen prefab, so every load makes a fresh copy.
      foreach (var (path, scene) in new (string, Component)[] { (coloringBookScene, coloringBook), (coloringScene, coloring), (balloonScene, balloons) })
        StandIn.registerScene(path, () => Object.Instantiate(scene));
      var menu = StandIn.set(StandIn.prefab<MiniGamesScreen>("mini games"),
        "coloringBookScene", StandIn.set(new ColoringBookSceneRef(), "_scenePath", coloringBookScene),
        "balloonPoppingScene", StandIn.set(new BalloonPopingGameSceneRef(), "_scenePath", balloonScene));
      var miniGames = StandIn.set(ScriptableObject.CreateInstance<MiniGamesData>(),
        "_screenPrefab", menu, "_buttonPrefab", StandIn.prefab<UIClickForwarder>("mini games button"));

      var gameData = ScriptableObject.CreateInstance<DataForGameTypeFKR>();
      // World order is forest, desert, then any extra worlds passed in.
      StandIn.set(gameData, "_worlds", moreWorlds.Prepend(locked).Prepend(world).ToArray());
      // The option is filled field by field, so miniGames holds the menu data and
      // ScreensInitPartFKR builds the menu and its button.
      StandIn.set(gameData.miniGames, "_isSome", true, "_value", miniGames);
      // Each currency prefab goes into the currency module field of the same name.
      foreach (var (field, prefab) in new (string, Component)[] {
        ("_gameCoinsView", StandIn.prefab<GameCoinsView>("coins")),
        ("_buyCoinsScreen", StandIn.prefab<BuyCoinsScreen>()),
        ("_buyBoxScreen", StandIn.prefab<BuyBoxScreen>()),
        ("_lotteryButton", StandIn.prefab<BuyBoxButton>("buy box")),
        ("_dailyRewards", StandIn.prefab<DailyRewards>()),
        ("_lotteryScreen", StandIn.prefab<LotteryScreen>())
      }) StandIn.set(gameData.currencyModule, field, prefab);

      var gameConfig = ScriptableObject.CreateInstance<FKRsGameConfig>();
      StandIn.set(gameConfig.coins.lottery, "_boxPrice", 100);
      var screensPrefab = StandIn.prefab<ScreensBinding>("screens");
      var worldSelect = screensPrefab.GetComponentsInChildren<WorldSelectScreen>()[0];
      // Deletes the first click forwarder under the world select screen and under the level select
      // prefab, before the world button prefab is set.
      foreach (var blank in new Component[] { worldSelect, world.levelSelectScreenPrefab })
        Object.Destroy(blank.GetComponentsInChildren<UIClickForwarder>()[0].gameObject);
      StandIn.set(worldSelect, "worldButton", StandIn.prefab<UIClickForwarder>("world button"));
      StandIn.set(screensPrefab.GetComponentsInChildren<Assets.Code.UI.SubscriptionBinding>()[0],
        "closedYPos", -100f, "minimalYPos", 50f, "topVisibleYPos", 100f, "screenSwitchAnimationTime", .3f);
      var screens = Object.Instantiate(screensPrefab);
      // Deactivates the banner in the instance only; the prefab keeps it active.
      screens.GetComponentsInChildren<Assets.Code.UI.SubscriptionBinding>()[0].gameObject.SetActive(false);
      var buttons = new GameObject("buttons").transform;
      // Every serialized field of MainFKRs is set here, including a fresh camera and a loading
      // cover instance.
      var main = new GameObject("main").AddComponent<MainFKRs>();
      foreach (var (field, value) in new (string, object)[] {
        ("gameData", gameData), ("gameConfig", gameConfig),
        ("gameConfigCommon", ScriptableObject.CreateInstance<GameConfigCommon>()), ("screens", screens),
        ("additionalButtonsPanel", buttons), ("mainCamera", new GameObject("camera").AddComponent<Camera>()),
        ("loadingCover", Object.Instantiate(StandIn.prefab<LoadingCoverBinding>())), ("loadingText", new Sprite())
      }) StandIn.set(main, field, value);
      return (main, screens, buttons);
    }

    static void Main() {
      // Set before build so everything built reads Android as the platform.
      AppUtils.targetPlatform = AppTargetPlatform.Android;
      var (_, screens, buttons) = build();
      // Runs one frame before printing.
      StandIn.run(1);
      Console.WriteLine("Shown screens: " + string.Join(", ", shown(screens.transform)));
      Console.WriteLine("Buttons panel: " + string.Join(", ", shown(buttons)));
    }

    /// <summary>
    /// Lists the direct children that are active themselves, in child order; a parent's state is
    /// ignored.
    /// </summary>
    static System.Collections.Generic.IEnumerable<string> shown(Transform parent) =>
      Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Where(t => t.gameObject.activeSelf).Select(t => t.name);
  }
}
