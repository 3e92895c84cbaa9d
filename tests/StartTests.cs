using System;
using System.IO;
using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.Init.LocalNotification;
using Assets.Code.MiniGames;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Lottery;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Screens.Unlock;
using Assets.Code.UI;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Utilities;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UTNotifications;
using Xunit;

namespace Game.Tests {
  public class StartTests {
    /// <summary>
    /// xUnit builds a new instance for each test, so a test that switches the platform does not
    /// carry the change into the next one.
    /// </summary>
    public StartTests() { AppUtils.targetPlatform = AppTargetPlatform.Android; }

    static (ScreensBinding screens, Transform buttons) start(params WorldBinding[] worlds) {
      var (_, screens, buttons) = MainScene.build(worlds);
      StandIn.run(1);
      return (screens, buttons);
    }

    /// <summary>
    /// The prefix becomes part of stored keys, as in "permanent|timed" below.
    /// </summary>
    static WorldBinding world(string prefix, float unlockDelayHours) =>
      StandIn.set(StandIn.prefab<WorldBinding>(), "_prefix", prefix, "_unlockDelayHours", unlockDelayHours);

    /// <summary>
    /// Inactive components are searched too, but only one whose own object is active counts
    /// (activeSelf, not activeInHierarchy).
    /// </summary>
    static bool shown<T>(Component root) where T : Component =>
      root.GetComponentsInChildren<T>(true).Any(c => c.gameObject.activeSelf);

    /// <summary>
    /// The index picks among equally named forwarders in hierarchy order; `ElementAt` throws if
    /// there are fewer.
    /// </summary>
    static void click(Component root, string name, int index = 0) =>
      root.GetComponentsInChildren<UIClickForwarder>(true).Where(f => f.name == name).ElementAt(index).OnPointerClick(new PointerEventData());

    static T screen<T>(Component screens) where T : Component => screens.GetComponentsInChildren<T>(true)[0];

    static void back() {
      StandIn.press(KeyCode.Escape);
      StandIn.frame();
    }

    /// <summary>
    /// Picks the last subscription binding in hierarchy order.
    /// </summary>
    static SubscriptionBinding banner(ScreensBinding screens) => screens.GetComponentsInChildren<SubscriptionBinding>(true).Last();

    static T part<T>(Component root, string name) where T : Component =>
      root.GetComponentsInChildren<T>(true).First(t => t.name == name);

    /** Start → play → world select → a world's button. */
    static void chooseWorld(ScreensBinding screens, int world) {
      click(screen<StartScreen>(screens), "play");
      click(screen<WorldSelectScreen>(screens), "world button", world);
    }

    [Fact]
    public void startShowsStartScreenCoinsAndBanner() {
      var (screens, buttons) = start();
      Assert.True(shown<StartScreen>(screens));
      Assert.False(shown<SettingsScreen>(screens) || shown<AboutScreen>(screens));
      // The banner starts collapsed at y 100 and the coin count reads "0".
      Assert.Equal(100f, part<Transform>(banner(screens), "expandableBanner").localPosition.y);
      Assert.Equal("0", buttons.GetComponentsInChildren<UnityEngine.UI.Text>()[0].text);
      Assert.True(shown<UIClickForwarder>(buttons.GetComponentsInChildren<GameCoinsView>()[0]));
    }

    [Fact]
    public void buyCoinsLaterNeedsBilling() {
      AppUtils.targetPlatform = AppTargetPlatform.Standalone;
      var (_, buttons) = start();
      // On standalone the coin view's buy forwarder stays hidden, while on Android it is shown.
      Assert.False(shown<UIClickForwarder>(buttons.GetComponentsInChildren<GameCoinsView>()[0]));
    }

    [Fact]
    public void navigationThroughEvents() {
      var (screens, _) = start();
      // Back on the start screen keeps the start screen.
      back();
      Assert.True(shown<StartScreen>(screens));
      click(screen<StartScreen>(screens), "settings");
      click(screen<SettingsScreen>(screens), "noAds");
      // No Ads replaces Settings; the back below returns to Settings before About is opened.
      Assert.True(shown<NoAdsScreen>(screens) && !shown<SettingsScreen>(screens));
      back();
      click(screen<SettingsScreen>(screens), "about");
      Assert.True(shown<AboutScreen>(screens) && !shown<SettingsScreen>(screens));
      click(screen<AboutScreen>(screens), "close");
      Assert.True(shown<SettingsScreen>(screens) && !shown<AboutScreen>(screens));
      click(screen<SettingsScreen>(screens), "close");
      Assert.True(shown<StartScreen>(screens) && !shown<SettingsScreen>(screens));
    }

    [Fact]
    public void coinsAndBoxes() {
      var (screens, buttons) = start();
      var coins = screen<GameCoinsView>(buttons);
      click(coins, "buyButton");
      // The buy-coins screen hides the coin view's buy button until back is pressed.
      Assert.True(shown<BuyCoinsScreen>(screens) && !shown<UIClickForwarder>(coins));
      back();
      Assert.True(shown<UIClickForwarder>(coins));
      click(buttons, "button");
      Assert.True(shown<BuyBoxScreen>(screens));
      // The free-box count is read when `start` builds the scene: after setting it to 1 and
      // starting again, the same button opens the lottery even though the count is reset to 0
      // before the click.
      PlayerPrefs.SetInt("free-boxes", 1);
      (screens, buttons) = start();
      PlayerPrefs.SetInt("free-boxes", 0);
      click(buttons, "button");
      Assert.True(shown<LotteryScreen>(screens));
    }

    [Fact]
    public void parentalGateAuthorizesTheBanner() {
      var (screens, _) = start();
      var b = banner(screens);
      click(b, "key");
      back();
      back();
      StandIn.run(1);
      // After the key click and two backs, the start screen shows with the banner expanded at 440.
      Assert.True(shown<StartScreen>(screens) && part<Transform>(b, "expandableBanner").localPosition.y == 440);
      back();
      click(screen<ParentalGateScreen>(screens), "pass");
      StandIn.run(1);
      // Passing the parental gate keeps the banner expanded; only the following back collapses it
      // to 100.
      Assert.True(shown<StartScreen>(screens) && part<Transform>(b, "expandableBanner").localPosition.y == 440);
      back();
      StandIn.run(1);
      Assert.Equal(100f, part<Transform>(b, "expandableBanner").localPosition.y);
    }

    [Fact]
    public void subscribeAsksBilling() {
      var (screens, _) = start();
      var b = banner(screens);
      click(b, "subscribeButton1");
      // "Wait..." shows until the next frame, then the button reads "Subscribe" again.
      Assert.Equal("Wait...", part<UnityEngine.UI.Text>(b, "subscribeButtonText").text);
      StandIn.frame();
      Assert.Equal("Subscribe", part<UnityEngine.UI.Text>(b, "subscribeButtonText").text);
      Assert.True(part<Transform>(b, "subscribeTitleNormalGO").gameObject.activeSelf);
    }

    [Fact]
    public void missingXPromoIcon() {
      // Built without `start`, so the icons and config can be replaced before the first frame
      // runs.
      var (main, screens, _) = MainScene.build();
      var icons = Enumerable.Range(0, 3).Select(_ => StandIn.prefab<SubscriptionWindowIconBinding>()).ToArray();
      StandIn.set(banner(screens), "icons", icons);
      StandIn.set(main, "gameConfigCommon", StandIn.set(ScriptableObject.CreateInstance<GameConfigCommon>(),
        "_xPromoBaseUrl", "file://" + AppContext.BaseDirectory + "../../../data", "_xPromoIconUrls", new[] { "missing.bin", "icon.bin" }));
      // `i++ < 200` compares before it increments, so the poll runs at most 200 times, each a 5 ms
      // sleep and a frame, and stops as soon as the third icon has a sprite.
      for (var i = 0; i++ < 200 && !icons[2].image.sprite;) {
        System.Threading.Thread.Sleep(5);
        StandIn.frame();
      }
      Assert.Equal("icon"u8.ToArray(), icons[2].image.sprite.texture.bytes);
      Assert.True(shown<StartScreen>(screens) && !icons[1].image.sprite);
    }

    /// <summary>
    /// `Single` throws unless the scene has exactly one root object.
    /// </summary>
    static GameObject scene(string path) => SceneManager.GetSceneByPath(path).GetRootGameObjects().Single();

    static LevelSelectScreen playForest1(ScreensBinding screens) {
      chooseWorld(screens, 0);
      var levels = screen<LevelSelectScreen>(screens);
      // The second level button leaves the level select screen open; only the first starts play.
      click(levels, "level button", 1);
      Assert.True(levels.gameObject.activeSelf);
      click(levels, "level button");
      return levels;
    }

    [Fact]
    public void playALevel() {
      var (screens, buttons) = start();
      var plays = PlayerPrefs.GetInt("times|forest1");
      var levels = playForest1(screens);
      Assert.Equal("0", part<UnityEngine.UI.Text>(levels, "text").text);
      // Playing hides the level select screen and the background.
      Assert.True(shown<PlayScreen>(screens) && !levels.gameObject.activeSelf && !part<Transform>(screens, "background").gameObject.activeSelf);
      // Each play adds one to the count stored under "times|forest1".
      Assert.Equal(plays + 1, PlayerPrefs.GetInt("times|forest1"));
      click(buttons, "buyButton");
      back();
      // After the buy screen and one back, play is shown again and forest1 is still loaded; the
      // next back returns to level select and empties forest1.
      Assert.True(shown<PlayScreen>(screens) && scene("forest1"));
      back();
      Assert.True(levels.gameObject.activeSelf && !shown<PlayScreen>(screens));
      Assert.Empty(SceneManager.GetSceneByPath("forest1").GetRootGameObjects());
    }

    [Fact]
    public void blocksMoveByTheirOffsets() {
      RuntimeSceneRef at(string path) => StandIn.set(new RuntimeSceneRef(), "_scenePath", path);
      StandIn.registerScene("block", () => new GameObject());
      var (screens, _) = start(StandIn.set(world("blocks", 0), "_alwaysUnlocked", true, "_levelsFromBlocks", StandIn.set(
        new WorldBinding.UnityOptionBlockLevels(), "_isSome", true, "_value", StandIn.set(new WorldBinding.BlockLevels(), "_worldDataScene", at("data"),
        "_levels", new[] { StandIn.set(new WorldBinding.BlockLevel(), "_blocks", new[] {
          StandIn.set(new WorldBinding.Block(), "_scene", at("block"), "_offset", new Vector2(5, 1)) }) }))));
      chooseWorld(screens, 2);
      click(screen<LevelSelectScreen>(screens), "levelButton", 1);
      StandIn.frame();
      // One frame after the second "levelButton" is clicked, the block scene's root sits at its
      // offset (5, 1).
      Assert.Equal(new Vector3(5, 1), scene("block").transform.position);
    }

    [Fact]
    public void worldButtonInALevel() {
      var (screens, _) = start();
      playForest1(screens);
      StandIn.frame();
      var hit = new GameObject();
      // Forest1's world button is rewired so that its down events deactivate `hit`.
      StandIn.set(scene("forest1").GetComponent<WorldUIButton>(),
        "onDownCodeEvents", new CodeEvent[] { StandIn.set(new SetActiveCodeEvent(), "target", hit) });
      StandIn.run(1);
      Assert.True(shown<UIDownUpForwarder>(screen<StandardPlayUI>(screens)));
      StandIn.press(KeyCode.JoystickButton3);
      StandIn.frame();
      // Joystick button 3 fires the world button, which deactivates `hit`, and no subscription
      // banner is shown.
      Assert.False(hit.activeSelf || shown<SubscriptionBinding>(screens));
    }

    [Fact]
    public void chooseAnotherWorld() {
      var (screens, _) = start();
      var forestScreens = new Component[] { screen<LevelSelectScreen>(screens), screen<CarSelectScreenBase>(screens) };
      chooseWorld(screens, 1);
      // Choosing world 1 shows the unlock screen and destroys forest's level and car select
      // screens, so their Unity null checks fail.
      Assert.True(shown<WorldUnlockScreen>(screens) && forestScreens.All(s => !s));
      Assert.Equal(2, screen<WorldSelectScreen>(screens).GetComponentsInChildren<UIClickForwarder>(true).Length);
      // World select still has two forwarders, and exactly one level select screen exists.
      Assert.Single(screens.GetComponentsInChildren<LevelSelectScreen>(true));
    }

    [Fact]
    public void miniGamesFromTheMenu() {
      var (screens, buttons) = start();
      click(buttons, "mini games button");
      // Even after the second click the menu is open, as the next assertion checks.
      click(buttons, "mini games button");
      var menu = screen<MiniGamesScreen>(screens);
      Assert.True(menu.gameObject.activeSelf);
      click(menu, "balloonPoppingButton");
      StandIn.frame();
      Assert.False(menu.gameObject.activeSelf);
      // After three seconds three balloons exist; clicking one completes its `popped`, and Escape
      // returns to the menu.
      StandIn.run(3);
      var balloons = scene(MainScene.balloonScene).GetComponentsInChildren<Balloon>();
      balloons[1].OnPointerClick(new PointerEventData());
      Assert.Equal((3, true), (balloons.Length, balloons[1].popped.isCompleted));
      StandIn.press(KeyCode.Escape);
      StandIn.frame();
      Assert.True(menu.gameObject.activeSelf);

      click(menu, "coloringBookButton");
      StandIn.frame();
      click(scene(MainScene.coloringBookScene).transform, "page");
      StandIn.frame();
      var coloring = scene(MainScene.coloringScene);
      // Opening a page hides the book scene; picking the first color and then the picture paints
      // the image red.
      Assert.False(scene(MainScene.coloringBookScene).activeSelf);
      click(coloring.GetComponentsInChildren<ClickableColor>()[0], "forwarder");
      click(coloring.transform, "picture");
      Assert.Equal(Color.red, coloring.GetComponentsInChildren<UnityEngine.UI.Image>().Single().color);
    }

    [Fact]
    public void notifications() {
      // A world with a 1000-hour delay schedules a world-unlock notification first, then the daily
      // reward.
      start(world("locked", 1000));
      var scheduled = Manager.Instance.scheduled;
      Assert.Equal(
        new[] { LocalNotificationId.WORLD_UNLOCK.id, LocalNotificationId.DAILY_REWARD.id },
        scheduled.Select(s => s.notification.id)
      );
      var console = Console.Out;
      // Captures the console during `receive`, so the test can check whether the opened event was
      // logged.
      Func<ReceivedNotification, string> receive = n => {
        var log = new StringWriter();
        Console.SetOut(log);
        try { Manager.Instance.receive(n); }
        finally { Console.SetOut(console); }
        return log.ToString();
      };
      Assert.Contains(nameof(AE_LocalNotificationOpened), receive(scheduled[0].notification));
      // A notification with id 3 and empty texts logs no opened event.
      Assert.DoesNotContain(nameof(AE_LocalNotificationOpened), receive(new ReceivedNotification(3, "", "", null)));

      Settings.localNotificationsEnabled.value = false;
      // Disabling notifications empties the scheduled list; the static setting is turned back on
      // for later tests.
      Assert.Empty(scheduled);
      Settings.localNotificationsEnabled.value = true;
    }

    [Fact]
    public void timedWorldUnlocksWhenItsTimeHasCome() {
      // The first start is stored two hours back, as ticks.
      PlayerPrefs.SetString("first-start", DateTime.Now.AddHours(-2).Ticks.ToString());
      start(world("timed", 1), world("later", 3));
      // The world with a 1-hour delay is stored as permanently unlocked; the one with 3 hours is
      // not.
      Assert.Equal(1, PlayerPrefs.GetInt("permanent|timed"));
      Assert.Equal(0, PlayerPrefs.GetInt("permanent|later"));
    }
  }
}
