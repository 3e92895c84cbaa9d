/*
 * Screen binding for a coloring book. Each configured image button, when clicked, additively loads
 * its coloring scene and then switches to a coloring screen built from the loaded binding. The
 * nested Init merges all button click streams into one and subscribes for as long as the binding's
 * game object lives. It also keeps a flag so that only one scene load starts until the screen is
 * entered again.
 */
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELGame.Components;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Code.MiniGames {
  public class ColoringBookBinding : ScreenBehaviour {
    [SerializeField, NotNull, NonEmpty] ClickableColoringScreenRef[] _colorableImages;
    public ClickableColoringScreenRef[] colorableImages => _colorableImages;

    [System.Serializable]
    public class ClickableColoringScreenRef : ClickableRuntimeSceneRef<ColoringScreenRef> {}

    public class Init : DefaultScreen, IUsableScreen {
      readonly ColoringBookBinding backing;
      bool coloringScreenActive;
      public override Option<IScreenAssociatedScene> associatedScene { get; }

      public Init(
        ColoringBookBinding backing, IObserver<ScreenEvent> eventStream, RuntimeSceneRef sceneRef
      ) : base(ScreensEnum.MiniGameColoringBook) {
        this.backing = backing;
        associatedScene = new ScreenAssociatedScene(sceneRef).some<IScreenAssociatedScene>();

        var toColoringScreen = backing._colorableImages.map(
          colorableImage => colorableImage.button.onClick.map(_ => colorableImage.sceneRef)
        ).joinAll();

        toColoringScreen.subscribeWhileAlive(
          backing.gameObject,
          scene => {
            // Drops clicks once a scene load has started, so repeated taps never load a second
            // coloring scene.
            if (coloringScreenActive) return;
            coloringScreenActive = true;
            scene.load(LoadSceneMode.Additive).onComplete(
              binding => eventStream.push(
                new ScreenEventChangeToScreen(new ColoringScreenBinding.Init(binding, scene))
              )
            );
          }
        );
      }

      public override void onEnter() {
        base.onEnter();
        // Re-entering this screen lets the next image click start a scene load again.
        coloringScreenActive = false;
      }

      public override bool useBackground => false;

      public override GameObject gameObject => backing.gameObject;
    }
  }

  [System.Serializable] public class ColoringBookSceneRef : RuntimeSceneRefWithComponent<ColoringBookBinding> {}
}
