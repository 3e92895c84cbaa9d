/*
 * Wraps another screen and forwards the IScreen members to it. Most of these members are virtual,
 * so a subclass can override only the parts it changes.
 */
using System.Collections.Immutable;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  public class ForwardedScreen<A> : IScreen where A : IScreen {
    protected readonly A backing;

    public ForwardedScreen(A backing) { this.backing = backing; }

    public bool backButtonEnabled => backing.backButtonEnabled;
    public virtual string baseScreenName => backing.baseScreenName;
    public virtual string nameSuffix => backing.nameSuffix;
    public virtual GameObject gameObject => backing.gameObject;
    public virtual bool useBackground => backing.useBackground;
    public virtual ScreensEnum screenType => backing.screenType;
    public virtual ImmutableSortedSet<ScreenTag> tags => backing.tags;
    public virtual bool handleBack() => backing.handleBack();
    public bool recordInHistory => backing.recordInHistory;
    public virtual void onLeave() => backing.onLeave();

    /// <summary>
    /// The wrapper keeps its own activation stream instead of forwarding the wrapped one. onEnter
    /// calls the wrapped screen's onEnter first and only then pushes here, so wrapper subscribers
    /// hear of activation after the wrapped screen has handled it.
    /// </summary>
    private readonly Subject<Unit> _onBecomeActive = new Subject<Unit>();

    public virtual void onEnter() {
      backing.onEnter();
      _onBecomeActive.push(F.unit);
    }

    public Observable<Unit> onBecomeActiveObs => _onBecomeActive;

    public virtual IRxVal<bool> blockScreenEvents => backing.blockScreenEvents;

    public Option<IScreenAssociatedScene> associatedScene => backing.associatedScene;
  }
}
