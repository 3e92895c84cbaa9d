/*
 * Inspector references to the transform and image of one banner icon.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI {
  public class SubscriptionWindowIconBinding : MonoBehaviour {
    [NotNull]
    public RectTransform transform;
    [NotNull]
    public Image image;
  }
}
