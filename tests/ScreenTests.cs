/*
 * Tests screen navigation, the settings screen, the loading cover, rewarded-ad availability and
 * screen forwarding with hand-built screens instead of prefabs. `Screen` takes its scene, tags,
 * back handling and background use from each test, and `loadScene` registers a scene whose only
 * content is one root object, so the tests can watch that root's active state. The navigation test
 * also checks the full list of screen views the analytics received.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using Assets.Code.Init;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {
  public class ScreenTests {
    class Screen : DefaultScreen, IUsableScreen {
      public override GameObject gameObject { get; } = new GameObject();
      public override Option<IScreenAssociatedScene> associatedScene { get; }
      public override ImmutableSortedSet<ScreenTag> tags { get; }
      public bool handles, background = true;
      /// <summary>
      /// A null scene leaves `associatedScene` at its default, so the screen has no scene of its
      /// own.
      /// </summary>
      public Screen(ScreensEnum type, string scene = null, params ScreenTag[] tags) : base(type) {
        if (scene != null)
          associatedScene = F.some<IScreenAssociatedScene>(new ScreenAssociatedScene(StandIn.set(new RuntimeSceneRef(), "_scenePath", scene)));
        this.tags = tags.ToImmutableSortedSet();
      }
      public override bool handleBack() => handles;
      public override bool useBackground => background;
    }

    static GameObject loadScene(string path) {
      GameObject root = null;
      StandIn.registerScene(path, () => root = new GameObject(path));
      SceneManager.LoadScene(path, LoadSceneMode.Additive);
      // One frame lets the additive load run the registered factory, which sets `root` before it
      // is returned.
      StandIn.frame();
      return root;
    }

    [Fact]
    public void navigation() {
      var analytics = new LORVARELAnalytics();
      var background = true;
      var controller = new ScreenController(b => background = b, analytics, new Subject<ScreenEvent>());
      var root = loadScene("nav/a");
      var a = new Screen(ScreensEnum.Start, "nav/a");
      var b = new Screen(ScreensEnum.Settings, null, ScreenTag.Popup) { background = false };
      var c = new Screen(ScreensEnum.About);
      controller.goToNextScreen(a);
      controller.goToNextScreen(b);
      // Going to popup b deactivates a's scene root, and b's `background = false` reaches the
      // callback.
      Assert.False(root.activeSelf);
      Assert.False(background);
      controller.goToNextScreen(c);
      // Backing from c skips the popup-tagged b and lands on a, reactivating its root and
      // background and deactivating c.
      controller.backSkippingTagged(ImmutableSortedSet.Create(ScreenTag.Popup));
      Assert.Same(a, controller.active.value);
      Assert.True(root.activeSelf && background);
      Assert.False(c.gameObject.activeSelf);

      controller.goToNextScreen(b);
      b.handles = true;
      // Escape reaches b's `handleBack`; while it returns true, b stays active.
      StandIn.press(KeyCode.Escape);
      StandIn.frame();
      Assert.Same(b, controller.active.value);
      b.handles = false;
      new ModalDialog(new GameObject());
      controller.userClickedBack();
      // With a modal dialog created, a direct back call leaves b active; the later press of
      // joystick button 1 does return to a.
      Assert.Same(b, controller.active.value);
      StandIn.press(KeyCode.JoystickButton1);
      StandIn.frame();
      Assert.Same(a, controller.active.value);

      var rootD = loadScene("nav/d");
      var d = new Screen(ScreensEnum.About, "nav/d");
      controller.goToNextScreen(c);
      controller.backTo(a);
      controller.goToNextScreen(d);
      controller.back();
      Assert.Same(a, controller.active.value);
      // Going back from d destroys d's scene root, so the Unity null check fails, while a's root
      // is active again.
      Assert.False(rootD);
      Assert.True(root.activeSelf);
      // A "Loading" view comes before the first screen, and each transition, backs included,
      // reports the screen it lands on.
      Assert.Equal(new[] { "Loading", "Start", "Settings", "About", "Start", "Settings", "Start", "About", "Start", "About", "Start" },
        analytics.reported.OfType<AE_ScreenView>().Select(e => e.screenName));
    }

    [Fact]
    public void settingsScreen() {
      var analytics = new LORVARELAnalytics();
      var events = new Subject<ScreenEvent>();
      var iab = new TLPIAB(true);
      // The platform is read when each Init runs, so it is set before each one: standalone hides
      // the restore button (child 0), Android with unsupported billing hides it, and Android with
      // billing shows it.
      AppUtils.targetPlatform = AppTargetPlatform.Standalone;
      var desktop = StandIn.prefab<SettingsScreen>();
      new SettingsScreen.Init(desktop, iab, analytics, events);
      AppUtils.targetPlatform = AppTargetPlatform.Android;
      var noBilling = StandIn.prefab<SettingsScreen>();
      new SettingsScreen.Init(noBilling, new TLPIAB(false), analytics, events);
      var backing = StandIn.prefab<SettingsScreen>();
      new SettingsScreen.Init(backing, iab, analytics, events);
      Func<SettingsScreen, GameObject> restore = s => s.transform.GetChild(0).gameObject;
      Assert.False(restore(desktop).activeSelf);
      Assert.False(restore(noBilling).activeSelf);
      Assert.True(restore(backing).activeSelf);
      restore(backing).GetComponent<UIClickForwarder>().OnPointerClick(new PointerEventData());
      // One click sends exactly one restore request and reports a button click as the last
      // analytics event.
      Assert.Equal(1, iab.restoreRequests);
      Assert.IsType<AE_UIButtonClick>(analytics.reported.Last());
    }

    [Fact]
    public void loadingCover() {
      var backing = StandIn.prefab<LoadingCoverBinding>();
      var cover = new LoadingCoverBinding.Init(backing, new Sprite());
      var bar = backing.transform.GetChild(1).gameObject;
      var log = new StringWriter();
      var console = Console.Out;
      // Console output is captured so the error lines logged during the sequence can be counted;
      // the finally block restores it even when an assertion fails.
      Console.SetOut(log);
      try {
        Assert.False(backing.gameObject.activeSelf);
        cover.startedLoading(false);
        // A start without progress hides the bar, which is child 1.
        Assert.False(bar.activeSelf);
        cover.startedLoading(true);
        cover.setProgress(0.5f);
        cover.setProgress(0.2f);
        // A lower progress value does not move the slider back: 0.5 then 0.2 leaves 0.5.
        Assert.Equal(0.5f, bar.GetComponent<Slider>().value);
        cover.startedLoading(true);
        cover.finishedLoading();
        cover.finishedLoading();
        // After three starts, two finishes still leave the cover visible; the third hides it.
        Assert.True(backing.gameObject.activeSelf);
        cover.finishedLoading();
        Assert.False(backing.gameObject.activeSelf);
        cover.finishedLoading();
      }
      finally { Console.SetOut(console); }
      // Counts occurrences of "[ERROR" in the captured log: the whole sequence logs exactly two.
      Assert.Equal(2, log.ToString().Split("[ERROR").Length - 1);
    }

    [Fact]
    public void incentivizedFollowsAds() {
      var ads = new LORVARELAds();
      var rx = RxRef.a(Option<LORVARELAds>.None);
      var seen = new System.Collections.Generic.List<bool>();
      IncentivizedScreenHelper.hasIncentivized(rx).subscribe(seen.Add);
      rx.value = F.some(ads);
      ads.setRewardedAdAvailable(true);
      ads.setRewardedAdAvailable(false);
      // The stream starts false with no ads, and the arrival of ads with no rewarded ad adds no
      // second false; after that it follows availability.
      Assert.Equal(new[] { false, true, false }, seen);
    }

    [Fact]
    public void defaultAndForwardedScreens() {
      var screen = new Screen(ScreensEnum.MiniGameColoringBook);
      var forwarded = new ForwardedScreen<Screen>(screen);
      var entered = 0;
      screen.onBecomeActiveObs.subscribe(_ => entered++);
      forwarded.onBecomeActiveObs.subscribe(_ => entered += 10);
      forwarded.onEnter();
      // `onEnter` on the forwarder fires both the inner screen's and its own observable: 1 + 10 =
      // 11.
      Assert.Equal(11, entered);
      Assert.Equal("Mini Game Coloring Book", forwarded.baseScreenName);
      Assert.Same(screen.gameObject, forwarded.gameObject);
      screen.handles = true;
      Assert.True(forwarded.handleBack());
    }
  }
}
