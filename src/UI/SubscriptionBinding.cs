/*
 * Drives a subscription banner that slides between screen positions and can expand into a full
 * panel. Init takes a reactive display state, gesture and back signals, and subscription and
 * contacting flags, and subscribes to them so that the banner's height, texts, buttons and DOTween
 * animations follow those values. The panel opens on swipe-up or on a click of the key or the open
 * button. It closes only once a countdown has ended, the parental gate has been passed or a
 * subscription is active; until then a back press emits authorizeClicked instead. Closure locals
 * and the isAnimating flag carry state between the callbacks, and cross-promotion images are
 * downloaded into the icons.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.Sounds;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Swiping;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Net;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.validations;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using static com.beltelor.LORVARELLib.Functional.F;
using NonEmptyAttribute = com.beltelor.LORVARELLib.validations.NonEmptyAttribute;

namespace Assets.Code.UI {
  /// <summary>
  /// Holds the inspector-assigned references and tuning values; the nested Init reads these private
  /// fields directly and holds all the behaviour.
  /// </summary>
  public class SubscriptionBinding : MonoBehaviour {
    /// <summary>
    /// All wiring happens in the constructor, and it keeps no handles to the subscriptions it
    /// creates.
    /// </summary>
    public class Init {
      public readonly SubscriptionBinding backing;
      /// <summary>
      /// The requested state as set from outside; positions are taken from its filtered form, which
      /// also depends on the subscription flag.
      /// </summary>
      readonly IRxRef<DisplayState> displayState;

      readonly Subject<Unit> _authorizeClicked = F.subject<Unit>();
      readonly IRxVal<bool> subscriptionActive;
      readonly IRxRef<bool> expanded;
      readonly IRxRef<bool> timerPassed;
      readonly IRxRef<bool> parentalGatePassed;
      /// <summary>
      /// Set true when an expand or collapse sequence starts and false in that sequence's final
      /// callback; handleBack returns it.
      /// </summary>
      bool isAnimating;

      public UIClickForwarder subButton1 => backing.subscribeButton1;
      public UIClickForwarder subButton2 => backing.subscribeButton2;
      public UIClickForwarder subButton3 => backing.subscribeButton3;
      public com.beltelor.LORVARELLib.Reactive.IObservable<Unit> authorizeClicked => _authorizeClicked;

      const int timerTick = 1;
      /// <summary>
      /// One WaitForSeconds of timerTick seconds, reused on every countdown step.
      /// </summary>
      readonly WaitForSeconds wait;

      /// <summary>
      /// Shows the remaining whole seconds, rounded up. For 2.5 s it shows "3", then "2", then "1"
      /// (at 0.5), then the value drops to -0.5, the loop exits and onTimerEnded runs. A duration
      /// of zero or less calls onTimerEnded on the first step.
      /// </summary>
      IEnumerator countdownCoroutine(Duration timerDuration, Action onTimerEnded) {
        float seconds = timerDuration.seconds;
        while (seconds > 0) {
          backing.timerText.text = Mathf.CeilToInt(seconds).ToString();
          seconds -= timerTick;
          yield return wait;
        }

        onTimerEnded();
      }

      /// <summary>
      /// Subscribers never get TopBarVisible; they get Minimal instead. Every other state passes
      /// through unchanged.
      /// </summary>
      static DisplayState filterDisplayState(DisplayState original, bool subscriptionActive) =>
        (original == DisplayState.TopBarVisible && subscriptionActive) ? DisplayState.Minimal : original;

      /// <summary>
      /// Maps a state to its inspector y position; a byte outside the three enum values throws.
      /// </summary>
      float targetYPos(DisplayState state) {
        switch (state) {
          case DisplayState.Closed: return backing.closedYPos;
          case DisplayState.Minimal: return backing.minimalYPos;
          case DisplayState.TopBarVisible: return backing.topVisibleYPos;
          default: throw new ArgumentOutOfRangeException(nameof(state), state, null);
        }
      }

      public void setDisplayState(DisplayState state) => displayState.value = state;

      /// <summary>
      /// Returns whether the back press was consumed. An inactive or collapsed banner returns false
      /// so the caller can handle it. While the banner is still locked, the press becomes an
      /// authorization request and is consumed. Otherwise a collapse is requested and the result is
      /// isAnimating as read afterwards.
      /// </summary>
      public bool handleBack() {
        if(!backing.gameObject.activeSelf) return false;

        if (!expanded.value) return false;
        if (!timerPassed.value && !parentalGatePassed.value && !subscriptionActive.value) {
          _authorizeClicked.push(F.unit);
          return true;
        }

        expanded.value = false;
        return isAnimating;
      }

      /// <summary>
      /// Unlocks closing; the combined subscription below then swaps the timer for the close image.
      /// </summary>
      public void authorize() => parentalGatePassed.value = true;

      public Init(
        SubscriptionBinding backing, IRxRef<DisplayState> displayState,
        IRxVal<bool> swipeUp, IRxVal<bool> pressBack, SwipeMonoBehaviour bannerSwipe, IRxVal<bool> subscriptionActive,
        IRxVal<bool> contacting, SubscriptionData data
      ) {
        this.backing = backing;
        this.displayState = displayState;
        this.subscriptionActive = subscriptionActive;
        
        isAnimating = false;

        // Local flags all start false, so the banner starts collapsed and locked.
        expanded = F.rxRef(false);
        timerPassed = F.rxRef(false);
        parentalGatePassed = F.rxRef(false);
	      
        wait = new WaitForSeconds(timerTick);

        // The countdown starts only if there is no subscription at construction. Closing is
        // already allowed for subscribers through subscriptionActive.
        if (!subscriptionActive.value)
          ASync.StartCoroutine(countdownCoroutine(data.countdownTime, () => timerPassed.value = true));

        swipeUp.onTrue(() => expanded.value = true);

        // current holds the running expand or collapse sequence so the next change can kill it;
        // previousTween holds the last screen-switch tween.
        var current = Option<Sequence>.None;
        var previousTween = Option<Tweener>.None;

        // Each icon slides in over 0.3 s from 1000 units left of its scene position. The tweens
        // are appended in order, so icons arrive one after another. Auto-kill is off and the
        // sequence is paused, so it can be replayed forwards and backwards.
        var iconsSequence = DOTween.Sequence();
        foreach (var tpl in backing.icons.Select(icon => {
          var endPos = icon.transform.localPosition;
          var startPos = endPos.addX(-1000);
          var tweener = icon.transform
            .DOLocalMove(endPos, 0.3f).ChangeStartValue(startPos)
            .SetAutoKill(false).Pause();
          return F.t(icon, tweener);
        })) iconsSequence.Append(tpl._2);
        iconsSequence.SetAutoKill(false).Pause();

        // Only plays the keyMove sound. It is played when the banner is shown without a
        // subscription, paused when the banner closes and rewound when a subscription becomes
        // active.
        var keySequence = DOTween.Sequence()
          .AppendCallback(() => SoundInfoExts.playIfSet(backing.keyMove))
          .SetAutoKill(false)
          .Pause();

        // Captured once, so every fade returns to the scene-authored colour and the open button
        // returns to its scene height.
        var blockerColor   = backing.clickBlocker.color;
        var startingButtonYPos = backing.subscribeOpenButton.transform.localPosition.y;

        IRxVal<DisplayState> displayStateFiltered = displayState
          .zip(subscriptionActive)
          .map(
            t => filterDisplayState(t._1, t._2)
          );

        xPromoButtonSetup(data.xPromoButton);

        // The more-games text moves to its visible height only for TopBarVisible without a
        // subscription. This uses the unfiltered state, together with the subscription flag.
        subscriptionActive
          .zip(displayState)
          .map(t => t._2 == DisplayState.TopBarVisible && !t._1
            ? backing.textPositionVisible
            : backing.textPositionHidden
          ).onValue(newPos =>
            backing.moreGamesText
              .DOLocalMoveY(newPos, backing.screenSwitchAnimationTime)
          );

        subscriptionActive.onValue(subscribed => {
          backing.subscribeTitleNormalGO.SetActive(!subscribed);
          backing.subscribeTextNormalGO.SetActive(!subscribed);
          backing.subscribeTitleSubbedGO.SetActive(subscribed);
          backing.subscribeTextSubbedGO.SetActive(subscribed);

          if(subscribed) keySequence.Rewind(true);
        });

        contacting.onValue(isContacting =>
          backing.subscribeButtonText.text = isContacting ? "Wait..." : "Subscribe"
        );

        // The third value is true once the timer has ended or the gate has been passed. For
        // example, with the timer running and no subscription or contact in progress, the
        // authorize button and the timer show and the close image hides.
        subscriptionActive.zip(contacting, timerPassed.zip(parentalGatePassed).map(t => t._1 || t._2)).onValue(
          tpl => {
            var isSubscriptionActive = tpl._1;
            var isContacting = tpl._2;
            var isPlayerAllowedToUnsubscribe = tpl._3;

            backing.authorizeButton.gameObject.SetActive(!isSubscriptionActive && !isContacting);
            {
              var displayTimer = !isPlayerAllowedToUnsubscribe && !isSubscriptionActive && !isContacting;

              backing.timerText.gameObject.SetActive(displayTimer);
              backing.closeImage.gameObject.SetActive(!displayTimer);
            }
          }
        );

        // Collapses only when unlocked; otherwise it does nothing, unlike handleBack, which then
        // requests authorization.
        Action tryCloseBanner =
          () => {
            if (timerPassed.value || parentalGatePassed.value || subscriptionActive.value)
              expanded.value = false;
          };

        IDisposable closeCallback(UIClickForwarder uiClickForwarder) =>
          uiClickForwarder.onClick.subscribe(_ => tryCloseBanner());

        {
          IDisposable openCallback(UIClickForwarder uiClickForwarder) =>
            uiClickForwarder.onClick.subscribe(_ => expanded.value = true);

          closeCallback(backing.closeClick);

          pressBack.onTrue(tryCloseBanner);

          openCallback(backing.key);
          openCallback(backing.subscribeOpenButton);
          
          // Forwards authorize button clicks straight into the _authorizeClicked subject.
          backing.authorizeButton.onClick
            .subscribe(_authorizeClicked);
        }
        {
          // Each change builds a new sequence and kills the running one, so a reversal midway
          // starts from the current positions.
          expanded.onValue(
            expanding => {
              isAnimating = true;
              SoundInfoExts.playIfSet(expanding ? backing.rollDown : backing.rollUp);

              foreach (var seq in current) seq.Kill();

              {
                // On expand the blocker is activated and starts transparent to fade in. On
                // collapse it starts at full colour and is deactivated only in the final callback.
                if (expanding) backing.clickBlocker.gameObject.SetActive(true);
                backing.clickBlocker.color = expanding ? blockerColor.withAlpha(0) : blockerColor;
              }
              {
                // Sub-buttons hide at once on collapse and reappear on expand only after the
                // slide.
                if (!expanding)
                  backing.subButtonParent.gameObject.SetActive(false);
              }

              var sequence = DOTween.Sequence();
              {
                // Collapse returns the banner to the height of the current filtered state, not to
                // a fixed position.
                sequence.Insert(0,
                  backing.expandableBanner
                    .DOAnchorPosY(expanding ? backing.expandedYPos : targetYPos(displayStateFiltered.value), backing.animationTime)
                );
                sequence.Insert(0,
                  backing.subscribeOpenButton.transform
                    .DOLocalMoveY(expanding ? startingButtonYPos + 1000 : startingButtonYPos, backing.animationTime)
                );

                // The expand steps run after the parallel slide, which lasts animationTime. First
                // the sub-buttons activate, then the icons start after iconsAnimationTimeOffset
                // more; for example, 0.6 s plus 0.1 s starts them at 0.7 s. After
                // authorizeButtonDelay the sub-buttons scale from zero to one.
                if (expanding) {
                  // Step 1 animation
                  sequence
                    .AppendCallback(() => backing.subButtonParent.gameObject.SetActive(true));
                  sequence.InsertCallback(sequence.Duration(true) + backing.iconsAnimationTimeOffset, () => iconsSequence.PlayForward());
                  // Step 2 animation
                  sequence.AppendInterval(backing.authorizeButtonDelay).Append(
                    backing.subButtonParent.transform.DOScale(Vector3.one,
                        backing.subButtonAnimationDuration)
                      .SetEase(backing.subButtonEase)
                      .ChangeStartValue(Vector3.zero)
                  );
                  // Puts the icons back at their left-hand start before they replay; a collapse
                  // instead plays them backwards from where they are.
                  iconsSequence.Rewind(true);
                }
                else { iconsSequence.PlayBackwards(); }

                sequence.Insert(0,
                  backing.clickBlocker
                    .DOColor(expanding ? blockerColor : blockerColor.withAlpha(0), backing.animationTime)
                );
                // Runs only if the sequence completes; when a newer change kills it, the newer
                // sequence's callback clears the flag.
                sequence.AppendCallback(() => {
                  if (!expanding) backing.clickBlocker.gameObject.SetActive(false);
                  isAnimating = false;
                });
              }

              current = some(sequence);
            }
          );
        }

        // Ignored while expanded, since collapsing already targets the filtered state. The
        // previous tween is killed without completing, so its deactivation callback does not run.
        // Visible states activate the object before the slide, while Closed deactivates it only
        // after the slide ends. SetUpdate(true) makes the tween ignore Time.timeScale.
        void animateNewPosition(DisplayState state) {
          if (expanded.value) return;

          // kill the previous tween if we need to start a new animation before it fully finishes
          foreach (var tween in previousTween)
            tween.Kill(false);

          if (state != DisplayState.Closed) {
            backing.gameObject.SetActive(true);
            if (!subscriptionActive.value) keySequence.Play();
          }
          previousTween = some(backing.expandableBanner
            .DOLocalMoveY(targetYPos(state), backing.screenSwitchAnimationTime).SetUpdate(true)
            .OnComplete(() => { 
              if (state == DisplayState.Closed) {
                keySequence.Pause();
                backing.gameObject.SetActive(false);
              }
            }));
        }

        displayStateFiltered.onValue(animateNewPosition);
      }

      /// <summary>
      /// Pairs each cross-promotion app with the icons from the second one on, so the first icon
      /// keeps its scene image. Each URL is the base URL joined with the app's icon path. A
      /// successful download sets the sprite and resets the tint to white; a failed load leaves the
      /// icon unchanged.
      /// </summary>
      void xPromoButtonSetup(TLPXPromoStatefulConfig xpromo) {
        var baseUrl = xpromo.shared.baseUrl;
        var icons   = backing.icons;
        var pairs   = xpromo.apps.zip(icons.Skip(1));
        foreach (var tpl in pairs) {
          var appUrl = baseUrl / tpl._1.gridButtonSettings.iconUrl;

          ImageDownloader.instance
            .loadImage(appUrl, neverCache: false)
            .onComplete(e => { 
              foreach (var texture in e.rightValue) {
                var image = tpl._2.image;
                image.sprite = texture.value.toSprite();
                image.color  = Color.white;
              }
            });
        }
      }
    }

    /// <summary>
    /// Stored as a byte; targetYPos maps each value to an inspector height.
    /// </summary>
    public enum DisplayState : Byte {
      Closed,
      Minimal,
      TopBarVisible,
    }

    [SerializeField, NotNull]
    UIClickForwarder subscribeOpenButton;

    [SerializeField, NotNull]
    UIClickForwarder key;

    [SerializeField, NotNull]
    UIClickForwarder closeClick;

    [SerializeField, NotNull]
    UIClickForwarder subscribeButton1;

    [SerializeField, NotNull]
    UIClickForwarder subscribeButton2;

    [SerializeField, NotNull]
    UIClickForwarder subscribeButton3;

    [SerializeField, NotNull]
    UIClickForwarder authorizeButton;

    [SerializeField, NotNull]
    Text subscribeButtonText;

    [SerializeField, NotNull]
    Text timerText;

    [SerializeField, NotNull]
    SwipeMonoBehaviour swipeListener;

    [SerializeField, NotNull, FormerlySerializedAs("expendableBanner")]
    RectTransform expandableBanner;

    [SerializeField, NotNull]
    RectTransform subButtonParent;

    [SerializeField, NotNull]
    RectTransform moreGamesText;

    [SerializeField, NotNull]
    RectTransform keyImage;

    [SerializeField, NotNull]
    RectTransform keyChainImage;

    [SerializeField, NotNull]
    Image clickBlocker;

    [SerializeField, NotNull]
    Image closeImage;

    /// <summary>
    /// Ordered as the slide-in order; the first icon is excluded from cross-promotion images.
    /// </summary>
    [SerializeField, NotNull, NonEmpty]
    SubscriptionWindowIconBinding[] icons;

    [SerializeField, NotNull]
    Texture2D currentGameIcon;

    [SerializeField, NotNull]
    AnimationCurve keyAnimCurve;

    [SerializeField]
    float keyAnimDuration = 6;
    
    [SerializeField]
    float closedYPos;
    
    /// <summary>
    /// Anchored y of the banner while expanded.
    /// </summary>
    [SerializeField]
    float expandedYPos = 440f;
    
    [SerializeField]
    float minimalYPos;

    [SerializeField]
    float topVisibleYPos;
    
    [SerializeField]
    float animationTime = .6f;
    
    /// <summary>
    /// Duration of display-state slides and of the more-games text move.
    /// </summary>
    [SerializeField]
    float screenSwitchAnimationTime;

    [SerializeField]
    float textPositionVisible;

    [SerializeField]
    float textPositionHidden;

    [SerializeField]
    float authorizeButtonDelay;
    
    [SerializeField]
    float iconsAnimationTimeOffset;
    
    [SerializeField]
    float subButtonAnimationDuration;
    
    [SerializeField]
    Ease subButtonEase;
    
    [SerializeField, NotNull]
    GameObject subscribeTitleNormalGO;

    [SerializeField, NotNull]
    GameObject subscribeTitleSubbedGO;

    [SerializeField, NotNull]
    GameObject subscribeTextNormalGO;

    [SerializeField, NotNull]
    GameObject subscribeTextSubbedGO;

    [SerializeField, NotNull]
    GameObject pitchTextTestA;

    [SerializeField, NotNull]
    GameObject pitchTextTestB;

    [SerializeField, NotNull]
    SoundInfo keyMove;

    [SerializeField, NotNull]
    SoundInfo rollDown;

    [SerializeField, NotNull]
    SoundInfo rollUp;
  }
}
