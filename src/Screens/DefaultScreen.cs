/*
 * Base screen supplying shared defaults: it stores the screen type and a name suffix, derives a
 * readable base name from the enum, and exposes an activation stream that onEnter pushes to.
 * Leaving a screen disables it, which hides its game object. Events are not blocked unless a
 * subclass sets _blockScreenEvents.
 */
using System;
using System.Collections.Immutable;
using System.Text.RegularExpressions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Screens.enums;
using UnityEngine;
using Assets.Code.Screens.Exts;

namespace Assets.Code.Screens {
  public abstract class DefaultScreen : IScreen {
    public abstract GameObject gameObject { get; }
    public ScreensEnum screenType { get; }
    public virtual Option<IScreenAssociatedScene> associatedScene { get; } = Option<IScreenAssociatedScene>.None;
    public string nameSuffix { get; }
    public string baseScreenName { get; }

    public IRxVal<bool> blockScreenEvents => _blockScreenEvents;
    protected IRxRef<bool> _blockScreenEvents = RxRef.a(false);

    public Observable<Unit> onBecomeActiveObs => _onBecomeActive;
    private readonly Subject<Unit> _onBecomeActive = new Subject<Unit>();

    // Empty by default.
    public virtual ImmutableSortedSet<ScreenTag> tags { get; } = ImmutableSortedSet<ScreenTag>.Empty;

    protected DefaultScreen(ScreensEnum screenType, string nameSuffix = null) {
      this.screenType = screenType;
      // A null suffix is stored as an empty string, so nameSuffix is never null.
      this.nameSuffix = nameSuffix ?? "";
      this.baseScreenName = computeBaseScreenName(screenType);
    }

    public override string ToString() => $"ScreenBehaviour[{this.analyticsScreenName()}]";

    public virtual bool backButtonEnabled => true;
    /** By default, all screens share background. */
    public virtual bool useBackground => true;
    /** By default, most screens are "card" like so must record in history. */
    public virtual bool recordInHistory => true;

    /** By default, screens will close when back is clicked. */
    public virtual bool handleBack() => false;

    public virtual void onEnter() {
      _onBecomeActive.push(F.unit);
    }
    public virtual void disable() => gameObject.SetActive(false);
    public virtual void onLeave() => disable();

    /// <summary>
    /// Inserts a space wherever a lowercase letter is followed by an uppercase one, so
    /// MiniGameBalloonPopping becomes Mini Game Balloon Popping, while runs of capitals stay
    /// joined.
    /// </summary>
    public static string computeBaseScreenName(ScreensEnum screen) => 
      baseScreenNameRegex.Replace(screen.ToString(), "$1 $2");

    public static Regex baseScreenNameRegex = new Regex("([a-z])([A-Z])");
  }
}
