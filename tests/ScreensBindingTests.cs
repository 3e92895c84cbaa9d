using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars;
using Assets.Code.Configuration;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using Assets.Code.Sounds;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Xunit.Assert;

namespace Game.Tests;

public class ScreensBindingTests {
  [Fact]
  public void init() {
    var an = new LORVARELAnalytics();
    var worlds = new[] { "sb/a", "sb/b" }.Select(p => {
      var b = StandIn.set(StandIn.prefab<WorldBinding>(), "_prefix", p);
      StandIn.prefab<WorldStarsText>().transform.SetParent(b.levelSelectScreenPrefab.transform);
      return new WorldModel(new IAPStateProvider(), b, new ModelsInitPart.AllCars(ImmutableArray<CarsSkinModel>.Empty), an);
    }).ToImmutableArray();
    var selected = RxRef.a(worlds[0]);
    var events = new Subject<ScreenEvent>();
    var extra = new NoAdsScreen.Init(StandIn.prefab<NoAdsScreen>());
    var run = new List<IScreen>();
    var s = new ScreensBinding.Init(
      StandIn.prefab<ScreensBinding>(), new[] { extra }, b => new StartScreen.Init(b),
      b => new SettingsScreen.Init(b, new TLPIAB(false), an, events), b => new ParentalGateScreen.Init(b),
      worlds, selected, an, null, new GameConfigCommon(), Future<LORVARELAds>.async(out _), run.Add, events,
      new PausePanelBinding(), F.none<RevivePopupBinding>(), F.none<GameCoinsModel>(), F.none<SoundInfo>(),
      new Camera(), RxRef.a(new ScreenPosition()), new DataCollectionAllowed(), new(),
      F.none<CarUnlocksController>(), F.none<Assets.Code.Ads.GreedyGame.GreedyGamePromotion.Init>()
    );
    IScreen[] bound() => new IScreen[] { s.carSelect.value, s.levelSelect.value, s.levelFinished.value };
    string stars() => s.levelSelect.value.gameObject.GetComponentsInChildren<Text>(true)[0].text;
    var first = bound();
    Equal(s.allScreens.Concat(first), run);
    Equal(new IScreen[] { s.start, s.worldSelect, s.worldUnlock, s.noAds, s.play, s.parentalGate, s.settings, extra }, s.allScreens);
    True(run.All(x => !x.gameObject.activeSelf));
    Equal(new[] { 3, 2, 1, 4 }, first.Append(extra).Select(x => x.gameObject.transform.GetSiblingIndex()));
    Same(s.start.gameObject.transform.parent, extra.gameObject.transform.parent);
    Equal(new IScreen[] { s.worldUnlock }, s.buyWholeGameScreens);
    Equal(new IScreen[] { s.worldUnlock }, s.unlockScreens);
    Equal("0", stars());
    worlds[1].totalStars.value = 3;
    selected.value = worlds[1];
    Equal("3", stars());
    True(first.All(x => !x.gameObject) && bound().All(x => run.Contains(x) && !x.gameObject.activeSelf));
  }
}
