/*
 * Runs a balloon-popping mini-game screen: the scene component holds the designer settings, and
 * its nested Init screen builds a round when it is constructed. The constructor picks a random
 * balloon count, pairs each balloon with a random car and its loaded sprites, and starts a
 * coroutine that launches one balloon per interval at a random x on the spawn line. Popping a
 * balloon drops its car at the balloon's position. That car switches to auto-play on first
 * touching terrain and is destroyed on touching a listed destruction collider. Restart reloads the
 * scene and swaps in a fresh Init, and disable stops the spawning coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using AdvancedInspector;
using Assets.Code.Cars;
using Assets.Code.MiniGames;
using Assets.Code.Models;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Audio;

using Assets.Code.Screens.Events;
using Assets.Code.Screens.enums;

namespace Assets.Code.Screens {
  public class BalloonPoppingScreenBinding : ScreenBehaviour, IMB_OnDrawGizmosSelected {
    [SerializeField] private URange amountOfBalloons;
    [SerializeField] [NotNull] [NonEmpty] private Balloon[] _balloonPrefabs;
    
    /// <summary>
    /// Rebuilt from the serialized array on every read, and relies on the [NonEmpty] array holding
    /// at least one prefab.
    /// </summary>
    private NonEmpty<ImmutableList<Balloon>> balloonPrefabs =>      
      _balloonPrefabs.ToImmutableList().toNonEmpty().get;

    [SerializeField] [NotNull] private Transform balloonParent;

    /// <summary>
    /// The spawn zone is centred on this object. With position (10, 2), spawnWidth 4 and
    /// spawnHeight 3, balloons appear at x from 8 to 12 and y 5.
    /// </summary>
    public float spawnXStart => transform.position.x - (spawnWidth / 2f);
    public float spawnXEnd   => transform.position.x + (spawnWidth / 2f);
    public float spawnY      => transform.position.y + spawnHeight;
    
    [SerializeField, Help(HelpType.Info, "If a car touches any of these colliders, it gets destroyed.")]
    [NotNull] private Collider2D[] carDestructionColliders;

    [SerializeField, Help(HelpType.Info, "Y at which balloons get spawned (transform.position.y + this)")]
    private float spawnHeight;

    [SerializeField, Help(HelpType.Info, "Width of zone from point (X=transform.position.x, Y=spawn height) " +
                          "in which balloons are randomly spawned")]
    private float spawnWidth;

    [SerializeField] private float spawnBalloonEverySeconds;

    [NotNull] [SerializeField] [CreateDerived] CodeEvent[] onBalloonSpawned = CodeEvent.empty;
    [NotNull] [SerializeField] [CreateDerived] CodeEvent[] onBalloonPopped = CodeEvent.empty;
    [NotNull] [SerializeField] [CreateDerived] CodeEvent[] onLastBalloonLaunched = CodeEvent.empty;

    [SerializeField] [NotNull] private UIClickForwarder backButton;
    [SerializeField] [NotNull] private UIClickForwarder restartButton;

    [NotNull] [SerializeField] BaseCarWithWheels carPrefab;

#region Editor helpers

    /// <summary>
    /// When the object is selected in the editor, a red line shows the span along which balloons
    /// can appear, at spawn height.
    /// </summary>
    public void OnDrawGizmosSelected() {
      // Draw range in which balloons spawn.
      Gizmos.color = Color.red;
      Gizmos.DrawLine(new Vector3(spawnXStart, spawnY), new Vector3(spawnXEnd, spawnY)); // Ranged spawn.
    }

    #endregion

    /// <summary>
    /// Screen built for one loaded instance of the scene; each restart constructs a new Init
    /// against the freshly loaded binding instead of reusing this one.
    /// </summary>
    public class Init : DefaultScreen, IUsableScreen {
      public override GameObject gameObject => backing.gameObject;
      private readonly BalloonPoppingScreenBinding backing;
      private readonly UnityCoroutine spawningCoroutine;
      public override Option<IScreenAssociatedScene> associatedScene { get; }
      private readonly DisposableTracker dt = new DisposableTracker();

      public override bool useBackground => false;

      public Init(BalloonPoppingScreenBinding backing, 
        com.beltelor.LORVARELLib.Reactive.IObserver<ScreenEvent> eventStream, 
        NonEmpty<ImmutableList<CarBinding>> possibleCars, 
        RuntimeSceneRefWithComponent<BalloonPoppingScreenBinding> sceneRef, LoadingCoverBinding.Init loading
      ) : base(ScreensEnum.MiniGameBalloonPopping) {
        this.backing = backing;

        associatedScene = F.some<IScreenAssociatedScene>(new ScreenAssociatedScene(sceneRef));

        backing.backButton.onClick.subscribeWhileAlive(backing.gameObject, _ => eventStream.push(ScreenEventBackClicked.default_));
        // Restart first pushes a back event to leave this screen. It then reloads the scene behind
        // the loading cover and, once loaded, switches to a new Init with the same cars, scene
        // reference and cover, hiding the cover afterwards.
        backing.restartButton.onClick.subscribeWhileAlive(backing.gameObject, _ => {
          loading.startedLoading(false);
          eventStream.push(ScreenEventBackClicked.default_);
          sceneRef.load().onComplete(binding => {
            eventStream.push(new ScreenEventChangeToScreen(new Init(binding, eventStream, possibleCars, sceneRef, loading)));
            loading.finishedLoading();
          });
        });
        
        // Cars and their sprites are chosen here, before any balloon spawns, and the same
        // generator then carries on into the coroutine for prefab and position picks. A count of
        // zero leaves the list empty.
        var rng = Rng.now;
        var amountOfBalloons = backing.amountOfBalloons.random;
        for (var i = 0; i < amountOfBalloons; i++) {
          var car = possibleCars.random(ref rng);
          balloonCars.Add(F.t(car, car.loadCarSprites()));
        }
        
        // The coroutine is hosted on the scene component and is stopped explicitly in disable.
        spawningCoroutine = new UnityCoroutine(
          backing, balloonSpawning(rng, amountOfBalloons, backing.balloonPrefabs)
        );
      }

      /// <summary>
      /// Holds one car per balloon, filled in the constructor; the coroutine reads it from the last
      /// entry backwards.
      /// </summary>
      private readonly List<Tpl<CarBinding, CarSprites>> balloonCars = new List<Tpl<CarBinding, CarSprites>>();

      private IEnumerator balloonSpawning(
        Rng rng, uint amountOfBalloons, NonEmpty<ImmutableList<Balloon>> balloonPrefabs
      ) {
        while (amountOfBalloons > 0) {
          var balloonPrefab = balloonPrefabs.random(ref rng);

          // The countdown doubles as the index, so with 3 balloons the cars at indexes 2, 1 and 0
          // are used in that order, each exactly once.
          spawnBalloon(
            ref rng, 
            balloonCars[amountOfBalloons.toIntClamped() - 1], 
            balloonPrefab
          );

          amountOfBalloons -= 1;
          // The wait follows every balloon, the last included, so onLastBalloonLaunched fires one
          // interval after the final spawn. With zero balloons it fires as soon as the coroutine
          // runs.
          yield return new WaitForSeconds(backing.spawnBalloonEverySeconds);
        }

        backing.onLastBalloonLaunched.invoke();
      }

      private void spawnBalloon(ref Rng rng, Tpl<CarBinding, CarSprites> car, Balloon prefab) {
        var balloon = Instantiate(prefab, backing.balloonParent);
        
        var balloonPos = balloon.transform.position;
        
        // X is drawn at random between the zone edges, while y is always the spawn line.
        balloonPos.x = rng.nextFloatInRange(new FRange(backing.spawnXStart, backing.spawnXEnd), ref rng);
        balloonPos.y = backing.spawnY;
        
        balloon.transform.position = balloonPos;
        
        balloon.gameObject.SetActive(true);
        
        backing.onBalloonSpawned.invoke();

        // The car appears where the balloon is at the moment it pops, read from its transform
        // inside the callback.
        balloon.popped.onComplete(_ => {
          backing.onBalloonPopped.invoke();
          createCar(balloon.transform.position, car);
        });
      }

      private void createCar(Vector3 position, Tpl<CarBinding, CarSprites> car) {
        var carObject = Instantiate(backing.carPrefab);
        // Set up with no player HP, the chosen car and sprites, no audio mixer group and level
        // number 0.
        carObject.init(true, Option<WorldBinding.PlayerHp>.None, 
          new Tpl<CarBinding, CarSprites, AudioMixerGroup>(car._1, car._2, null).some(), new LevelNumber(0)
        );
        
        carObject.transform.position = position;

        // Enable auto play after coliding with the terrain.
        var autoPlay = carObject.gameObject.AddComponent<CarAutoPlay>();
        autoPlay.car = carObject;
        // Both subscriptions fire once. The first terrain contact turns on auto-play, and the
        // first contact with any collider in carDestructionColliders destroys the car object.
        carObject.collisions
          .filter(collision2D => collision2D.gameObject.layer == (int) SRLayers.Terrain)
          .subscribeForOneEvent(_ => autoPlay.go = true);
        
        // Destroy when touching a destruction collider.
        carObject.collisions
          .filter(collision2D => backing.carDestructionColliders.anyGCFree(coll => collision2D.collider == coll))
          .subscribeForOneEvent(_ => Destroy(carObject.gameObject));
      }

      /// <summary>
      /// Stops spawning before the base class hides the object; if that happens early,
      /// onLastBalloonLaunched is not reached.
      /// </summary>
      public override void disable() {
        spawningCoroutine.stop();
        dt.Dispose();
        base.disable();
      }
    }
  }

  [Serializable]
  public class BalloonPopingGameSceneRef : RuntimeSceneRefWithComponent<BalloonPoppingScreenBinding> {}
}
