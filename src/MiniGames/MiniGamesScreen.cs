/*
 * Menu screen that opens one of two mini-game scenes. Each button is wired by a local helper: a
 * click shows the loading cover, the scene is loaded, then a change to the scene's screen is
 * pushed to the event stream and the cover is hidden. The balloon game receives the list of cars,
 * and the coloring book receives only the event stream and its scene reference.
 */
using System.Collections.Immutable;
using Assets.Code.Cars;
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.MiniGames {
  /** The mini-games menu: a button for each game. */
  public class MiniGamesScreen : ScreenBehaviour {
    [SerializeField, NotNull] UIClickForwarder balloonPoppingButton, coloringBookButton;
    [SerializeField, NotNull] BalloonPopingGameSceneRef balloonPoppingScene;
    [SerializeField, NotNull] ColoringBookSceneRef coloringBookScene;

    public class Init : ScreenInit<MiniGamesScreen> {
      public Init(
        MiniGamesScreen backing, IObserver<ScreenEvent> eventStream, LoadingCoverBinding.Init loading,
        NonEmpty<ImmutableList<CarBinding>> cars
      ) : base(backing, ScreensEnum.MiniGames) {
        // The subscription is tied to the menu's game object, so the click handler stops once that
        // object is destroyed.
        void open<A>(
          UIClickForwarder button, RuntimeSceneRefWithComponent<A> sceneRef, Fn<A, IUsableScreen> screen
        ) where A : Component => button.onClick.subscribeWhileAlive(backing.gameObject, _ => {
          // The cover is shown before loading starts, so it stays up for the whole scene load.
          loading.startedLoading(false);
          sceneRef.load().onComplete(binding => {
            // The screen is switched before the cover is hidden, so the new screen is in place
            // when the cover goes away.
            eventStream.push(new ScreenEventChangeToScreen(screen(binding)));
            loading.finishedLoading();
          });
        });

        var balloons = backing.balloonPoppingScene;
        // The same scene reference is passed both to the loader and to the screen it builds.
        open(
          backing.balloonPoppingButton, balloons,
          b => new BalloonPoppingScreenBinding.Init(b, eventStream, cars, balloons, loading)
        );
        open(
          backing.coloringBookButton, backing.coloringBookScene,
          b => new ColoringBookBinding.Init(b, eventStream, backing.coloringBookScene)
        );
      }
    }
  }
}
