/*
 * Drives screen navigation. Screens sit on a history stack, and the top of the stack is the active
 * screen. Every move (forward, back, back to a given screen, back past tagged screens) calls
 * onLeave on the current top, changes the stack, then assigns the new top to an observable. Its
 * subscriber enables the background, activates the screen, calls onEnter and reports a screen
 * view. The stack also hides, shows or unloads each screen's associated scenes, and unloads a
 * scene only once no remaining screen refers to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Exts;
using Assets.Code.Screens.Traits;
using InControl;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens
{
  public class ScreenController
  {
    /// <summary>
    /// Placeholder at the bottom of the stack before any real screen is shown. Its recordInHistory
    /// is false, so the first goToNextScreen replaces it rather than pushing over it, and its
    /// onLeave destroys the empty GameObject it made.
    /// </summary>
    private class InitialScreen : DefaultScreen, IUsableScreen
    {
      public override GameObject gameObject { get; }
      public InitialScreen() : base(ScreensEnum.Loading) { gameObject = new GameObject("InitialScreen"); }
      public override bool backButtonEnabled => false;
      public override bool recordInHistory => false;
      public override void onLeave() { UnityEngine.Object.Destroy(gameObject); }
    }

    /// <summary>
    /// Stack enumeration goes from top to bottom, so index 0 in a PopPredicate is the current
    /// screen and index n is n steps back. The constructor seeds one screen and pop never removes
    /// the last one, so Peek always has a screen.
    /// </summary>
    private class HistoryStack
    {
      public interface PopPredicate
      {
        bool matches(uint currentScreenIndex, IUsableScreen screen);
      }

      public class Once : PopPredicate
      {
        private Once() { }
        /// <summary>
        /// Matches at index 1, so pop removes exactly the top screen. On a one-screen stack there
        /// is no index 1, and the fallback keeps that screen.
        /// </summary>
        public bool matches(uint currentScreenIndex, IUsableScreen screen) => currentScreenIndex == 1;
        public override string ToString() => "Once";
        public static readonly Once instance = new Once();
      }

      public class ToScreen : PopPredicate
      {
        private readonly IUsableScreen screen;
        public ToScreen(IUsableScreen screen) { this.screen = screen; }
        /// <summary>
        /// The parameter shadows the field, so this.screen is the target. The matched index equals
        /// the number of screens above the target, and all of them get popped.
        /// </summary>
        public bool matches(uint currentScreenIndex, IUsableScreen screen) => screen == this.screen;
        public override string ToString() => $"{nameof(ToScreen)}({screen})";
      }

      public class SkippingTaggedScreens : PopPredicate
      {
        private readonly ImmutableSortedSet<ScreenTag> skipIfHasAnyOfTheseTags;

        public SkippingTaggedScreens(ImmutableSortedSet<ScreenTag> skipIfHasAnyOfTheseTags) {
          this.skipIfHasAnyOfTheseTags = skipIfHasAnyOfTheseTags;
        }

        /// <summary>
        /// Index 0 never matches, so the current screen is never the target. Example, top to
        /// bottom: A, B (tagged), C. B is skipped, C matches at index 2, and A and B are popped.
        /// </summary>
        public bool matches(uint currentScreenIndex, IUsableScreen screen) =>
          currentScreenIndex != 0 && !screen.tags.Overlaps(skipIfHasAnyOfTheseTags);

        public override string ToString() => 
          $"{nameof(SkippingTaggedScreens)}({skipIfHasAnyOfTheseTags.mkStringEnum()})";
      }

      public IUsableScreen current => stack.Peek();

      private readonly Stack<IUsableScreen> stack = new Stack<IUsableScreen>();

      public HistoryStack(IUsableScreen current) => stack.Push(current);

      /// <summary>
      /// The old top's scenes are hidden only when the new screen's associatedScene differs.
      /// Nothing is unloaded, because the old top stays in history.
      /// </summary>
      public void push(IUsableScreen newScreen, ILog log) {
        if (log.isDebug()) log.debug($"Pushing to top of history stack, {nameof(newScreen)}={newScreen}, state={debugStackState}");

        var top = stack.Peek();
        if (top.associatedScene != newScreen.associatedScene)
          foreach (var scene in top.associatedScene)
            scene.hide(log);
        stack.Push(newScreen);

        setupScreen(newScreen, log);
      }

      public void replace(IUsableScreen newScreen, ILog log) {
        var loadedSceneCount = getLoadedSceneCount(log);

        if (log.isDebug()) log.debug(
          $"Replacing top of history stack, {nameof(newScreen)}={newScreen}, " +
          $"{nameof(loadedSceneCount)}={loadedSceneCount}, state={debugStackState}"
        );

        // The old screen is popped before cleanup, so its scenes count as unused unless another
        // stacked screen still refers to them.
        var old = stack.Pop();
        cleanupScreen(old, ref loadedSceneCount, log);

        stack.Push(newScreen);
        setupScreen(newScreen, log);
      }

      public void pop(PopPredicate predicate, ILog log) {
        var loadedSceneCount = getLoadedSceneCount(log);

        if (log.isDebug()) log.debug($"Popping history stack, {nameof(predicate)}={predicate}, " +
            $"{nameof(loadedSceneCount)}={loadedSceneCount}, state={debugStackState}");

        // i ends as the index of the first match, or as stack.Count when nothing matches.
        uint i = 0;
        foreach (var screen in stack) {
          if (predicate.matches(i, screen)) {
            break;
          }
          i++;
        }
        if (i == stack.Count) {
          log.error($"Unable to find a screen in stack by {predicate}! Going back to first screen." +
                    $"Current stack state is: {debugStackState}");
          // With no match, every screen except the bottom one is popped. For example, three
          // screens and no match give i = 3, which becomes 2 pops.
          i -= 1;
        }

        for (int popped = 0; popped < i; popped++) {
          var screen = stack.Pop();
          cleanupScreen(screen, ref loadedSceneCount, log);
        }

        // The new top may have had its scenes hidden by an earlier push, so they are unhidden
        // here.
        var current = stack.Peek();
        setupScreen(current, log);
      }

      private string debugStackState => stack.Select(a => a.analyticsScreenName()).mkStringEnum();

      private static int getLoadedSceneCount(ILog log) {
        var loadedSceneCount = UnityEngine.SceneManagement.SceneManager.sceneCount;
        if (loadedSceneCount == 0) log.error("WTF Unity, we have 0 loaded scenes!");
        return loadedSceneCount;
      }

      /// <summary>
      /// loadedSceneCount is passed by ref, so a pop that removes several screens counts down
      /// across all of them instead of re-reading the Unity count.
      /// </summary>
      private void cleanupScreen(IUsableScreen oldScreen, ref int loadedSceneCount, ILog log) {
        // Teardown screen
        foreach (var eph in F.opt(oldScreen as IEphemeralScreen)) eph.Dispose();

        foreach (var oldScene in oldScreen.associatedScene) {
          var otherScreensScenes = stack.collect(s => s.associatedScene);
          // Screens can share scenes
          if (otherScreensScenes.All(s => s != oldScene)) {
            var scene = UnityEngine.SceneManagement.SceneManager.GetSceneByPath(oldScene.sceneRef.scenePath);
            foreach (var root in scene.GetRootGameObjects())
              root.SetActive(false);

            // With one scene loaded, LoadScene by name in its default single mode replaces that
            // scene instead of unloading it, so the count is not decremented.
            if (loadedSceneCount == 1) {
              if (log.isDebug()) log.debug("Unloading last scene by loading empty scene");
              UnityEngine.SceneManagement.SceneManager.LoadScene(SRScenes.Empty.name);
            }
            else {
              if (log.isDebug()) log.debug($"Unloading scene {oldScene.sceneRef.scenePath}, current loaded scenes = {loadedSceneCount}");
              UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(oldScene.sceneRef.scenePath);
              loadedSceneCount -= 1;
            }
          }
        }
      }

      private static void setupScreen(IUsableScreen currentScreen, ILog log) {
        foreach (var associatedScene in currentScreen.associatedScene) {
          if (log.isDebug()) log.debug($"Setting up associated scene {associatedScene} for {currentScreen}");
          associatedScene.unhide(log);
        }
      }
    }

    public delegate bool IgnoreBackClicks();

    public IRxVal<IUsableScreen> active => _active;

    private readonly HistoryStack stack;
    private readonly IRxRef<IUsableScreen> _active;
    public readonly Subject<ScreenEvent> eventStream;
    private readonly IgnoreBackClicks ignoreBackPresses;
    private readonly ILog log;

    public ScreenController(
      Act<bool> setBackgroundEnabled,
      LORVARELAnalytics analytics, 
      Subject<ScreenEvent> eventStream,
      IgnoreBackClicks ignoreBackPresses = null,
      ILog _log = null
    ) {
      this.eventStream = eventStream;
      // With no callback, back presses are never ignored.
      this.ignoreBackPresses = ignoreBackPresses ?? (() => false);
      log = (_log ?? Log.d).withScope("ScreenController");
      stack = new HistoryStack(new InitialScreen());
      _active = RxRef.a(stack.current);
      
      _active.subscribe(s => {
        if (log.isDebug()) log.debug($"active = {s.analyticsScreenName()}");
        setBackgroundEnabled(s.useBackground);

        s.gameObject.SetActive(true);
        s.onEnter();
        analytics.report(new Init.AE_ScreenView(s.analyticsScreenName()));
      });
      ASync.EveryFrame(update);
    }

    private bool update() {
      if (Input.GetKeyDown(KeyCode.Escape) ||
          InputController.playerActions.b.WasPressed) userClickedBack();

      return true;
    }

    /// <summary>
    /// Back handling falls through in order: an open modal dialog, then the ignore callback, then
    /// the active screen's own handleBack. The stack pops only when all of them decline.
    /// </summary>
    public void userClickedBack() {
      if (ModalDialog.handleBack() || ignoreBackPresses()) return;

      if (!_active.value.handleBack()) back();
    }

    /// <summary>
    /// onLeave runs while the leaving screen is still on top. On a one-screen stack the same screen
    /// is assigned again.
    /// </summary>
    public void back() {
      stack.current.onLeave();
      stack.pop(HistoryStack.Once.instance, log);
      _active.value = stack.current;
    }

    public void backTo(IUsableScreen screen) =>
      backByPredicate(new HistoryStack.ToScreen(screen));

    public void backSkippingTagged(ImmutableSortedSet<ScreenTag> skipIfHasAnyOfTheseTags) =>
      backByPredicate(new HistoryStack.SkippingTaggedScreens(skipIfHasAnyOfTheseTags));

    private void backByPredicate(HistoryStack.PopPredicate predicate) {
      stack.current.onLeave();
      stack.pop(predicate, log);
      _active.value = stack.current;
    }

    /// <summary>
    /// A screen that doesn't record history is replaced rather than buried, so back later skips it.
    /// The active value is set after the scenes are set up.
    /// </summary>
    public void goToNextScreen(IUsableScreen newScreen) {
      stack.current.onLeave();
      if (stack.current.recordInHistory) stack.push(newScreen, log);
      else stack.replace(newScreen, log);
      _active.value = newScreen;
    }
  }
}
