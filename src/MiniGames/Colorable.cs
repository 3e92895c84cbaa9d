/*
 * Applies one color to every configured renderer entry. Left entries get their material color set,
 * and right entries get their own color set.
 */
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.MiniGames {
  public class Colorable : MonoBehaviour {
    [SerializeField, NotNull, NonEmpty] ColoringScreenBinding.UnityEitherRenderers[] renderers;

    public void setColor(Color color) {
      foreach (var renderer in renderers) {
        var r = renderer.value;
        if (r.isLeft) r.__unsafeGetLeft.material.color = color;
        else r.__unsafeGetRight.color = color;
      }
    }
  }
}
