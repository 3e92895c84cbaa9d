using System.Collections.Immutable;
using Assets.Code.Cars;
using Assets.Code.MiniGames;
using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Data;
using UnityEngine;
using Xunit;
using static UnityEngine.StandIn;
using E = Assets.Code.Screens.ColoringScreenBinding.UnityEitherRenderers;
using Ev = Assets.modules.code_events.Events.CodeEvent;
using Fwd = com.beltelor.LORVARELLib.Components.UIClickForwarder;

namespace Game.Tests;

public class MiniGamesTests {
  /// <summary>
  /// Counts how often its event fired, so each assertion compares plain numbers.
  /// </summary>
  class N : Ev { public int n; public override void invoke() => n++; }
  /// <summary>
  /// `Awake` records the newest instance, which is how the test reaches the car the balloon screen
  /// spawns by itself.
  /// </summary>
  class Car : BaseCarWithWheels { public static Car last; void Awake() => last = this; }

  com.beltelor.LORVARELLib.Reactive.Subject<ScreenEvent> stream = new();
  ScreenEvent last;
  public MiniGamesTests() => stream.subscribe(e => last = e);

  static T go<T>(int layer = 0) where T : Component => new GameObject { layer = layer }.AddComponent<T>();
  static void click(UnityEngine.EventSystems.IPointerClickHandler c) => c.OnPointerClick(new());
  static Ev[] ev(N n) => new Ev[] { n };
  /// <summary>
  /// Casts the newest event, so it throws if the last event was not a screen change.
  /// </summary>
  IUsableScreen changed => ((ScreenEventChangeToScreen) last).screen;

  /// <summary>
  /// Fills the menu's "&lt;game&gt;Button" and "&lt;game&gt;Scene" fields, clicks that button and
  /// lets one frame pass so the scene load and the change event both happen before `changed` is
  /// read.
  /// </summary>
  IUsableScreen open(string game, Component prefab, RuntimeSceneRef scene) {
    registerScene(game, () => Object.Instantiate(prefab));
    var button = go<Fwd>();
    new MiniGamesScreen.Init(Object.Instantiate(set(prefab<MiniGamesScreen>(), game + "Button", button,
      game + "Scene", set(scene, "_scenePath", game))), stream,
      new(prefab<LoadingCoverBinding>(), null), ImmutableList.Create(prefab<CarBinding>()).toNonEmpty().get);
    click(button);
    frame();
    return changed;
  }

  [Fact]
  public void balloonGame() {
    var (pop, end, restart, killer, car) = (new N(), new N(), go<Fwd>(), go<Collider2D>(), prefab<Car>());
    var screen = open("balloonPopping", set(prefab<BalloonPoppingScreenBinding>(),
      "_balloonPrefabs", new[] { set(prefab<Balloon>(), "eventsWhenPopped", ev(pop)) },
      "amountOfBalloons", new URange(3, 3), "spawnWidth", 2f, "spawnHeight", 5f, "spawnBalloonEverySeconds", 1f,
      "onLastBalloonLaunched", ev(end), "carDestructionColliders", new[] { killer },
      "restartButton", restart, "carPrefab", car), new BalloonPopingGameSceneRef());
    Balloon[] all() => screen.gameObject.GetComponentsInChildren<Balloon>();
    // With one balloon a second and three in the range, all three exist here, but the
    // last-launched event only fires after the next 1.1-second frame.
    run(2.2f, 1.1f);
    Assert.Equal((3, 0), (all().Length, end.n));
    frame(1.1f);
    Assert.Equal(1, end.n);
    Assert.All(all(), b => Assert.InRange(b.transform.position.x + 9 * b.transform.position.y, 44f, 46f));

    var b = all()[1];
    // The second click on the same balloon adds no pop, which is why `pop.n` is 1 below.
    click(b);
    click(b);
    var at = b.transform.position;
    car = Car.last;
    // A collider on the default layer leaves the car where the balloon was, a Terrain-layer
    // collider lets it move right, and a destruction collider destroys it, so the Unity null check
    // turns false.
    car.OnCollisionEnter2D(new(go<Collider2D>()));
    run(.2f);
    Assert.Equal((1, at), (pop.n, car.transform.position));
    car.OnCollisionEnter2D(new(go<Collider2D>((int) SRLayers.Terrain)));
    run(.2f);
    Assert.True(car.transform.position.x > at.x);
    car.OnCollisionEnter2D(new(killer));
    Assert.False(car);

    click(restart);
    frame();
    // The screen reached by restart starts again with a single balloon.
    Assert.Single(changed.gameObject.GetComponentsInChildren<Balloon>());
  }

  [Fact]
  public void shapesAndMemoryCards() {
    var hole = go<Hole>();
    hole.transform.position = new(1, 1);
    var pair = new HoleAndShape(null, hole);
    // Around the hole at (1, 1) with radius .5, the point (1.3, .9) lies about .32 away and counts
    // as near; (1, 1.5) lies exactly .5 away and does not.
    Assert.Equal((true, false), (pair.isNear(new(1.3f, .9f), .5f), pair.isNear(new(1, 1.5f), .5f)));
    N a = new(), b = new();
    set(hole, "_onShapeMatchedIntoSlot", ev(a), "_onShapeMismatchedIntoSlot", ev(b)).onShapeMismatchedIntoSlot();
    set(go<MemoryCard>(), "_onMatch", ev(b), "_onMismatch", ev(a)).onMatch();
    // `b` is wired to the hole's mismatch and the card's match, so b at 2 and a at 0 show that
    // each call fires only its own list.
    Assert.Equal((0, 2), (a.n, b.n));
    var renderer = go<Renderer>();
    set(go<Colorable>(), "renderers", new[] { set(new E(), "left", renderer) }).setColor(Color.red);
    Assert.Equal(Color.red, renderer.material.color);
  }
}
