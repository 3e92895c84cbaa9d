/*
 * Tests the subscription banner and the play screen's world button. `f` reads private fields by
 * reflection, so renaming those fields breaks `on`, `click` and `y`, which all use it. `banner`
 * builds a banner with a minimal y of 50 and a top y of 100, gives both sounds a clip and wires it
 * to the refs the tests toggle: subscribed, swipe, back and display state. The world button test
 * places a button in a play UI and checks its forwarder, its events and what happens when it is
 * disabled.
 */
using System.Reflection;
using Assets.Code.Configuration;
using Assets.Code.Screens;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Sounds;
using Assets.Code.UI;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Assets.Code.UI.SubscriptionBinding.DisplayState;
using Object = UnityEngine.Object;
using X = com.beltelor.LORVARELGame.Configuration.TLPXPromoStatefulConfig;

namespace Game.Tests;

public class UITests {
  SubscriptionBinding b;
  IRxRef<bool> sub = F.rxRef(false), swipe = F.rxRef(false), back = F.rxRef(false);
  IRxRef<SubscriptionBinding.DisplayState> state = F.rxRef(TopBarVisible);
  /// <summary>
  /// `GetField` returns null for a missing or public field, so the call then throws.
  /// </summary>
  T f<T>(string name) => (T) b.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(b);
  /// <summary>
  /// Accepts a field holding either a GameObject or a component.
  /// </summary>
  bool on(string name) => (f<object>(name) as GameObject ?? f<Component>(name).gameObject).activeSelf;
  void click(string name) => f<UIClickForwarder>(name).OnPointerClick(null);
  float y => f<RectTransform>("expandableBanner").anchoredPosition.y;

  SubscriptionBinding.Init banner(float seconds) {
    b = Object.Instantiate(StandIn.prefab<SubscriptionBinding>());
    StandIn.set(b, "minimalYPos", 50f, "topVisibleYPos", 100f);
    foreach (var s in new[] { "keyMove", "rollDown" }) StandIn.set(b, s, StandIn.set(new SoundInfo(), "_clip", new AudioClip()));
    return new SubscriptionBinding.Init(b, state, swipe, back, null, sub, F.rxRef(false),
      new SubscriptionData(new Duration(seconds), new X(new X.Shared(new Url("")), new X.App[0])));
  }

  [Fact]
  public void countdown() {
    var init = banner(2);
    // A 2-second duration shows "2" at once.
    Assert.Equal("2", f<Text>("timerText").text);
    click("key");
    StandIn.frame(1);
    // After the key click and one second the timer reads "1" and the banner is expanded at 440.
    Assert.Equal(("1", 440f), (f<Text>("timerText").text, y));
    var asked = 0;
    init.authorizeClicked.subscribe(_ => asked++);
    Assert.True(init.handleBack());
    click("closeClick");
    back.value = true;
    StandIn.frame(1);
    // With back set, the close click asks for authorization once; the banner stays at 440 with the
    // timer hidden and the close image shown.
    Assert.Equal((1, 440f, false, true), (asked, y, on("timerText"), on("closeImage")));
    click("closeClick");
    StandIn.frame(1);
    // The second close click collapses to 100, and the open button expands to 440 again.
    Assert.Equal(100, y);
    click("subscribeOpenButton");
    StandIn.frame(1);
    Assert.Equal(440, y);
  }

  [Fact]
  public void bannerStates() {
    // `played` is shared by every test, so it is cleared before counting the sounds played.
    StandIn.played.Clear();
    var init = banner(60);
    Assert.Empty(StandIn.played);
    StandIn.frame(1);
    // Nothing plays at construction; the first frame plays one sound with the banner at 100, and
    // setting swipe plays another at once.
    Assert.Equal((100f, 1), (y, StandIn.played.Count));
    swipe.value = true;
    Assert.Equal(2, StandIn.played.Count);
    sub.value = true;
    init.handleBack();
    StandIn.frame(1);
    // Once subscribed and after back, the subscribed text replaces the normal title, the timer
    // hides and the banner drops to the minimal 50.
    Assert.Equal((false, true, false, 50f), (on("subscribeTitleNormalGO"), on("subscribeTextSubbedGO"), on("timerText"), y));
  }

  [Fact]
  public void worldButton() {
    var play = new PlayScreen.Init(Object.Instantiate(StandIn.prefab<PlayScreen>()), null, default, null);
    var ui = ((StandardPlayUI.Init) play.playUIInit).backing;
    ((RectTransform) ui.transform).rect = new Rect(0, 0, 800, 600);
    // The extra child takes index 0, so the forwarder the button creates is child 1.
    new GameObject().transform.SetParent(ui.transform);
    var btn = Object.Instantiate(StandIn.prefab<WorldUIButton>());
    btn.transform.position = new Vector3(5, 0);
    var (down, m) = (new GameObject(), new GameObject());
    CodeEvent[] off(GameObject go) => new CodeEvent[] { StandIn.set(new SetActiveCodeEvent(), "target", go) };
    StandIn.set(btn, "onDownCodeEvents", off(down), "onDisableCodeEvents", off(m), "disableOnClick", true, "turnOnButtonOnEnable", true);
    StandIn.frame();
    var fw = ui.transform.GetChild(1).GetComponent<UIDownUpForwarder>();
    Assert.Equal(new Vector2(625, -300), ((RectTransform) fw.transform).anchoredPosition);
    StandIn.press(KeyCode.JoystickButton3);
    StandIn.frame();
    // Joystick button 3 runs the down events, disables the button through `disableOnClick`, hides
    // the forwarder and runs the disable events on `m`.
    Assert.Equal((false, false, false, false), (down.activeSelf, btn.enabled, fw.gameObject.activeSelf, m.activeSelf));
    down.SetActive(true);
    btn.enabled = true;
    Assert.True(fw.gameObject.activeSelf);
    fw.OnPointerDown(null);
    Assert.False(down.activeSelf);
    // Activates `m` and enables the button in one call.
    m.SetActive(btn.enabled = true);
    btn.gameObject.SetActive(false);
    // Deactivating the button's object hides the forwarder and runs its disable events again.
    Assert.False(fw.gameObject.activeSelf || m.activeSelf);
  }
}
