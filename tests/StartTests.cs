using System;
using System.IO;
using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.Init.LocalNotification;
using Assets.Code.MiniGames;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Screens.Unlock;
using Assets.Code.UI;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Utilities;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UTNotifications;
using Xunit;

namespace Game.Tests {
  public class StartTests {
    public StartTests() { AppUtils.targetPlatform = AppTargetPlatform.Android; }

    static (ScreensBinding screens, Transform buttons) start(params WorldBinding[] worlds) {
      var (_, screens, buttons) = MainScene.build(worlds);
      StandIn.run(0.5f);
      return (screens, buttons);
    }

    static WorldBinding world(string prefix, float unlockDelayHours) =>
      StandIn.set(StandIn.prefab<WorldBinding>(), "_prefix", prefix, "_unlockDelayHours", unlockDelayHours);

    static bool shown<T>(Component root) where T : Component =>
      root.GetComponentsInChildren<T>(true).Any(c => c.gameObject.activeSelf);

    static void click(Component root, string name, int index = 0) =>
      root.GetComponentsInChildren<UIClickForwarder>(true).Where(f => f.name == name).ElementAt(index).OnPointerClick(new PointerEventData());

    static T screen<T>(Component screens) where T : Component => screens.GetComponentsInChildren<T>(true)[0];

    /** Start → play → world select → a world's button. */
    static void chooseWorld(ScreensBinding screens, int world) {
      click(screen<StartScreen>(screens), "play");
      click(screen<WorldSelectScreen>(screens), "world button", world);
    }

    [Fact]
    public void startShowsStartScreenCoinsAndBanner() {
      var (screens, buttons) = start();
      Assert.True(shown<StartScreen>(screens));
      Assert.False(shown<SettingsScreen>(screens));
      Assert.True(shown<SubscriptionBinding>(screens));
      Assert.Equal("0", buttons.GetComponentsInChildren<UnityEngine.UI.Text>()[0].text);
      Assert.True(shown<UIClickForwarder>(buttons.GetComponentsInChildren<GameCoinsView>()[0]));
    }

    [Fact]
    public void buyCoinsLaterNeedsBilling() {
      AppUtils.targetPlatform = AppTargetPlatform.Standalone;
      var (_, buttons) = start();
      Assert.False(shown<UIClickForwarder>(buttons.GetComponentsInChildren<GameCoinsView>()[0]));
    }

    [Fact]
    public void navigationThroughEvents() {
      var (screens, buttons) = start();
      click(screens.GetComponentsInChildren<StartScreen>()[0], "settings");
      Assert.True(shown<SettingsScreen>(screens) && !shown<StartScreen>(screens));
      click(screens.GetComponentsInChildren<SettingsScreen>()[0], "about");
      Assert.True(shown<AboutScreen>(screens) && !shown<SettingsScreen>(screens));
      for (var i = 0; i < 2; i++) {
        StandIn.press(KeyCode.Escape);
        StandIn.frame();
      }
      Assert.True(shown<StartScreen>(screens) && !shown<AboutScreen>(screens) && !shown<SettingsScreen>(screens));

      click(screens.GetComponentsInChildren<SubscriptionBinding>().Single(), "authorizeButton");
      Assert.True(shown<ParentalGateScreen>(screens));
    }

    static GameObject scene(string path) => SceneManager.GetSceneByPath(path).GetRootGameObjects().Single();

    static LevelSelectScreen playForest1(ScreensBinding screens) {
      chooseWorld(screens, 0);
      var levels = screen<LevelSelectScreen>(screens);
      click(levels, "level button", 1);
      Assert.True(levels.gameObject.activeSelf);
      click(levels, "level button");
      return levels;
    }

    [Fact]
    public void playALevel() {
      var (screens, _) = start();
      var plays = PlayerPrefs.GetInt("times|forest1");
      var levels = playForest1(screens);
      Assert.True(shown<PlayScreen>(screens) && !levels.gameObject.activeSelf && scene("forest1"));
      Assert.Equal(plays + 1, PlayerPrefs.GetInt("times|forest1"));
      StandIn.press(KeyCode.Escape);
      StandIn.frame();
      Assert.True(levels.gameObject.activeSelf && !shown<PlayScreen>(screens));
      Assert.Empty(SceneManager.GetSceneByPath("forest1").GetRootGameObjects());
    }

    [Fact]
    public void worldButtonInALevel() {
      var (screens, _) = start();
      playForest1(screens);
      var hit = new GameObject();
      StandIn.set(scene("forest1").GetComponent<WorldUIButton>(),
        "onDownCodeEvents", new CodeEvent[] { StandIn.set(new SetActiveCodeEvent(), "target", hit) });
      StandIn.run(1);
      Assert.True(shown<UIDownUpForwarder>(screen<StandardPlayUI>(screens)));
      StandIn.press(KeyCode.JoystickButton3);
      StandIn.frame();
      Assert.False(hit.activeSelf || shown<SubscriptionBinding>(screens));
    }

    [Fact]
    public void chooseAnotherWorld() {
      var (screens, _) = start();
      var forestScreens = new Component[] { screen<LevelSelectScreen>(screens), screen<CarSelectScreenBase>(screens) };
      chooseWorld(screens, 1);
      Assert.True(shown<WorldUnlockScreen>(screens) && forestScreens.All(s => !s));
      Assert.Equal(2, screen<WorldSelectScreen>(screens).GetComponentsInChildren<UIClickForwarder>(true).Count(f => f.name == "world button"));
      Assert.Single(screens.GetComponentsInChildren<LevelSelectScreen>(true));
    }

    [Fact]
    public void miniGamesFromTheMenu() {
      var (screens, buttons) = start();
      click(buttons, "mini games button");
      var menu = screens.GetComponentsInChildren<MiniGamesScreen>(true)[0];
      click(menu, "balloonPoppingButton");
      Assert.False(menu.gameObject.activeSelf);
      StandIn.run(3);
      var balloons = scene(MainScene.balloonScene).GetComponentsInChildren<Balloon>();
      balloons[1].OnPointerClick(new PointerEventData());
      Assert.Equal((3, true), (balloons.Length, balloons[1].popped.isCompleted));
      StandIn.press(KeyCode.Escape);
      StandIn.frame();
      Assert.True(menu.gameObject.activeSelf);

      click(menu, "coloringBookButton");
      click(scene(MainScene.coloringBookScene).transform, "page");
      var coloring = scene(MainScene.coloringScene);
      Assert.False(scene(MainScene.coloringBookScene).activeSelf);
      click(coloring.GetComponentsInChildren<ClickableColor>()[0], "forwarder");
      click(coloring.transform, "picture");
      Assert.Equal(Color.red, coloring.GetComponentsInChildren<UnityEngine.UI.Image>().Single().color);
    }

    [Fact]
    public void notifications() {
      start(world("locked", 1000));
      var scheduled = Manager.Instance.scheduled;
      Assert.Equal(
        new[] { LocalNotificationId.WORLD_UNLOCK.id, LocalNotificationId.DAILY_REWARD.id },
        scheduled.Select(s => s.notification.id)
      );
      var console = Console.Out;
      Func<ReceivedNotification, string> receive = n => {
        var log = new StringWriter();
        Console.SetOut(log);
        try { Manager.Instance.receive(n); }
        finally { Console.SetOut(console); }
        return log.ToString();
      };
      Assert.Contains(nameof(AE_LocalNotificationOpened), receive(scheduled[0].notification));
      Assert.DoesNotContain(nameof(AE_LocalNotificationOpened), receive(new ReceivedNotification(3, "", "", null)));

      Settings.localNotificationsEnabled.value = false;
      Assert.Empty(scheduled);
      Settings.localNotificationsEnabled.value = true;
    }

    [Fact]
    public void timedWorldUnlocksWhenItsTimeHasCome() {
      PlayerPrefs.SetString("first-start", DateTime.Now.AddHours(-2).Ticks.ToString());
      start(world("timed", 1), world("later", 3));
      Assert.Equal(1, PlayerPrefs.GetInt("permanent|timed"));
      Assert.Equal(0, PlayerPrefs.GetInt("permanent|later"));
    }
  }
}
