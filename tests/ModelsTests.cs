/*
 * Checks the car and world models built from a game-type description of three worlds and seven
 * cars. Every prefix and purchase id is a new GUID, so no binding shares an id with another test.
 * `models` builds the bindings once per test instance, and later models, including the `mk` world
 * models, read the same worlds, which lets the tests see progress and unlocks kept across model
 * instances. The tests then cover car ordering and unlocks, purchases, debug-console unlocks,
 * level results, stars and timed unlocks.
 */
using System;
using System.Linq;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars;
using Assets.Code.GameType;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Models.Events;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using Xunit;
using static Xunit.Assert;
using static UnityEngine.StandIn;
using WB = Assets.Code.Models.WorldBinding;

namespace Game.Tests;

public class ModelsTests {
  static string id() => $"{Guid.NewGuid()}";
  /// <summary>
  /// Car 3 is the only car of type B, the type of the second world.
  /// </summary>
  static WorldCarType A = new(), B = new();
  static WB world(CarBinding[] cars, WorldCarType t, params object[] kv) => set(set(StandIn.prefab<WB>(),
    "_prefix", id(), "_iapData", id(), "_cars", cars, "_carTypes", new[] { t }, "_unlockedCarCount", 1, "_numberOfLevels", 3), kv);

  IAPStateProvider iab = new();
  LORVARELAnalytics an = new();
  RxRef<bool> extra = new(false);
  CarBinding[] c = Enumerable.Range(0, 7).Select(i =>
    set(StandIn.prefab<CarBinding>(id()), "_types", new[] { i == 3 ? B : A }, "_iapData", id())).ToArray();
  WB[] w;

  /// <summary>
  /// World 0 holds cars 0 to 2 with two unlocked, world 1 is type B with cars 3 and 0, world 2 is
  /// always unlocked; car 5 is the default and group car and car 6 only the promoted one.
  /// </summary>
  ModelsInitPart models() => new(set(new DataForGameType(),
    "_worlds", w ??= new[] {
      world(c[..3], A, "_unlockedCarCount", 2), world(new[] { c[3], c[0] }, B), world(new[] { c[4] }, A, "_alwaysUnlocked", true)
    }, "_availableCarGroups", new[] { set(new DataForGameType.CarGroup(), "_cars", new[] { c[5], c[0] }) },
    "_additionalDefaultCars", new[] { c[5] }
  ), iab, extra, an, new Timing(), F.some(new GreedyGamePromotion.Init(c[6])));

  [Fact]
  public void start() {
    var m = models();
    // World cars come first in order without repeats (0, 1, 2, 3, 4), then the promoted car 6,
    // then car 5.
    Equal(new[] { 0, 1, 2, 3, 4, 6, 5 }.Select(i => c[i]), m.allCars.models.Select(x => x.binding));
    // Cars 0, 1 and 3 start unlocked from their worlds' counts, and car 5 as a default car.
    Equal(new[] { 1, 1, 0, 1, 0, 0, 1 }, m.allCars.models.Select(x => x.isUnlocked.value ? 1 : 0));
    Equal(new[] { true, false, true, false }, m.wModels.Select(x => x.isUnlocked).Append(m.somethingEverPurchased.value));
    // The extra flag alone makes `somethingEverPurchased` true; after clearing it, buying car 2
    // keeps it true and unlocks car 2, which is `models[2]`.
    extra.value = true;
    True(m.somethingEverPurchased.value);
    extra.value = false;
    iab.markBought(c[2].iapData);
    True(m.somethingEverPurchased.value && m.allCars.models[2].isUnlocked.value);
  }

  [Fact]
  public void debugConsole() {
    var m = models();
    DConsole.instance.show();
    foreach (var s in new[] { "levels", "worlds", "cars" }) DConsole.instance.run("Unlock stuff", "Unlock all " + s);
    // A second `models()` also sees world 1 unlocked, so the console's unlock outlives the
    // instance it ran on.
    True(m.wModels.All(x => x.levelsCompleted.value == 3) && models().wModels[1].isUnlocked && m.allCars.models.All(x => x.isUnlocked.value));
  }

  [Fact]
  public void worldProgress() {
    var cars = models().allCars;
    WorldModel mk(WB b) => new(iab, b, cars, an);
    var m = mk(w[0]);
    // Only type-A cars are listed for world 0, with the unlocked ones (0, 1, 5) before the locked
    // ones (2, 4, 6).
    Equal(new[] { 0, 1, 5, 2, 4, 6 }.Select(i => c[i]), m.getSortedCarsSkinModels().Select(x => x.binding));
    var l0 = new LevelId(0);
    m.levelStarted(l0); m.levelStarted(l0);
    // Gives "" when `levelCompleted` returns no result; otherwise the completed flag, the three
    // stars and the total, in that order.
    string end(bool won, float time, bool p = false) => m.levelCompleted(new LevelNumber(1),
      new LevelCompletedData(won, 60, time, F.some(new LevelCompletedData.Advanced(p)))
    ).fold("", r => $"{r.completed} {r.star1} {r.star2} {r.star3} {m.totalStars.value}");
    Equal("", end(false, 5) + end(true, 5) + end(true, 3) + end(true, 4));
    // Of the four reports, only the first won run carries a play count, 2, from the two
    // `levelStarted` calls.
    Equal(new[] { 0, 2, 0, 0 }, an.reported.Select(e => ((AE_LevelFinished) e).timesPlayed.getOrElse(0)));
    m = mk(w[0]);
    // A fresh model reads one level completed, a best time of 3 (the lowest winning time) and
    // level 1 but not level 2 playable.
    Equal((1, 3f, true, false, w[0].prefix + "2"), (m.levelsCompleted.value, m.bestTime(l0),
      m.canPlayLevel(new LevelId(1)), m.canPlayLevel(new LevelId(2)), m.getLevelLoadData(new LevelId(1)).__unsafeGetLeft.name));
    m.unlockTemporary(); m.unlockTimed(5);
    // The temporary unlock is not seen by a new model; the 5-second timed unlock has lapsed after
    // a 6-second frame.
    True(m.isUnlocked && m.isUnlockedTimed && !mk(w[0]).isUnlocked);
    StandIn.frame(6);
    False(m.isUnlockedTimed);
    m.unlockTimed(DateTime.Now.AddHours(1)); m.unlockPermanently();
    True(mk(w[0]).isUnlocked && mk(w[0]).isUnlockedTimed);
    var bw = world(c, A);
    iab.markBought(bw.iapData);
    True(mk(bw).isUnlocked);
    var aw = world(c, A, "_advancedMode", true, "_achievements", new[] { set(new WB.Achievements(), "_achievement1", 10f, "_achievement2", 20f) });
    m = mk(aw);
    // With achievement times 10 and 20, time 15 earns only the second star; time 5 with the
    // advanced flag earns the first and third, reports the second as earned before, and a fresh
    // model reads the total of 4.
    Equal("GOT_NOW NOT_GOT GOT_NOW NOT_GOT 2", end(true, 15));
    Equal("GOT_NOW GOT_NOW GOT_BEFORE GOT_NOW 4", end(true, 5, true));
    Equal(4, mk(aw).totalStars.value);
  }
}
