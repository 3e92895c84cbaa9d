/*
 * Runs a coloring screen tied to a runtime scene. Clicking any color button stores that color, and
 * clicking a region's button paints that region's Colorable with the last stored color. The color
 * buttons' streams are merged into one, and every region handler reads the same stored value. The
 * screen draws without the shared background.
 */
using System;
using Assets.Code.MiniGames;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  public class ColoringScreenBinding : ScreenBehaviour {
    [SerializeField, NotNull] ClickableColor[] colors;
    [SerializeField, NotNull] Region[] regions;

    [Serializable] public class UnityEitherRenderers : UnityEither<Renderer, Graphic> {}

    /** A colorable region and the button that paints it. */
    [Serializable]
    public class Region {
      [SerializeField, NotNull] Colorable _colorable;
      [SerializeField, NotNull] UIClickForwarder _button;
      public Colorable colorable => _colorable;
      public UIClickForwarder button => _button;
    }

    public class Init : ScreenInit<ColoringScreenBinding> {
      public override Option<IScreenAssociatedScene> associatedScene { get; }

      public Init(ColoringScreenBinding backing, RuntimeSceneRef sceneRef) : base(backing, ScreensEnum.MiniGameColoring) {
        associatedScene = new ScreenAssociatedScene(sceneRef).some<IScreenAssociatedScene>();

        // This is None until the first color click, and each later click replaces it, so a region
        // clicked before any color is picked stays unpainted.
        var lastColor = Option<Color>.None;
        backing.colors.map(c => c.colorClicked).joinAll()
          .subscribeWhileAlive(backing.gameObject, color => lastColor = color.some());
        foreach (var region in backing.regions)
          region.button.onClick.subscribeWhileAlive(backing.gameObject, _ => {
            // The Option yields its value once when set and not at all when None.
            foreach (var color in lastColor) region.colorable.setColor(color);
          });
      }

      public override bool useBackground => false;
    }
  }

  [Serializable] public class ColoringScreenRef : RuntimeSceneRefWithComponent<ColoringScreenBinding> {}

  [Serializable]
  public class ClickableRuntimeSceneRef<T> {
    [SerializeField, NotNull] UIClickForwarder _button;
    [SerializeField, NotNull] T _sceneRef;
    public UIClickForwarder button => _button;
    public T sceneRef => _sceneRef;
  }
}
