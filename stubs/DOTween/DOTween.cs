// Stand-in for the DOTween tweening library: tweens and sequences run on the engine stand-in's frame clock.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using V4 = System.Numerics.Vector4;

namespace DG.Tweening {
  public delegate void TweenCallback();

  public enum Ease { Unset }

  public abstract class Tween {
    internal float duration, pos;
    internal bool playing = true, backwards, autoKill = true, killed, started, nested;
    internal TweenCallback onComplete;

    protected Tween() => StandIn.everyFrame.Add(() => {
      if (playing && !nested) step(Time.deltaTime);
      return !killed && !nested;
    });

    void step(float dt) {
      goTo(Math.Clamp(pos + (backwards ? -dt : dt), 0, duration));
      if (backwards ? pos > 0 : pos < duration) return;
      playing = false;
      if (backwards) return;
      onComplete?.Invoke();
      if (autoKill) killed = true;
    }

    internal void goTo(float p) {
      render(p);
      pos = p;
      started = true;
    }

    internal abstract void render(float p);

    public float Duration(bool includeLoops = true) => duration;
    public void Play() => playing = !killed && (backwards ? pos > 0 : !(started && pos >= duration));
    public void PlayForward() { backwards = false; Play(); }
    public void PlayBackwards() { backwards = true; Play(); }

    public void Rewind(bool includeDelay = true) {
      if (started) goTo(0);
      started = playing = false;
    }

    /// <summary>
    /// complete is ignored and the tween stops where it is, unlike DOTween, where true first moves
    /// the tween to its end and fires its callbacks.
    /// </summary>
    public void Kill(bool complete = false) {
      killed = true;
      playing = false;
    }
  }

  public sealed class Tweener : Tween {
    readonly Func<V4> get;
    readonly Action<V4> set;
    readonly V4 to;
    V4 from;
    bool fromSet;

    internal Tweener(Func<V4> get, Action<V4> set, V4 to, float duration) {
      this.get = get;
      this.set = set;
      this.to = to;
      this.duration = duration;
    }

    public Tweener ChangeStartValue(Vector3 value) {
      from = new V4(value.x, value.y, value.z, 0);
      fromSet = true;
      return this;
    }

    internal override void render(float p) {
      if (!fromSet) { from = get(); fromSet = true; }
      var k = duration > 0 ? p / duration : 1;
      set(V4.Lerp(from, to, k * (2 - k))); // DOTween's default ease, OutQuad
    }
  }

  public sealed class Sequence : Tween {
    readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();

    Sequence add(float at, Tween tween, TweenCallback callback) {
      if (tween != null) tween.nested = true;
      items.Add((at, tween, callback));
      duration = Math.Max(duration, at + (tween?.duration ?? 0));
      return this;
    }

    public Sequence Append(Tween t) => add(duration, t, null);
    public Sequence Insert(float at, Tween t) => add(at, t, null);
    public Sequence AppendCallback(TweenCallback c) => add(duration, null, c);
    public Sequence InsertCallback(float at, TweenCallback c) => add(at, null, c);
    public Sequence AppendInterval(float interval) { duration += interval; return this; }

    internal override void render(float p) {
      var prev = started ? pos : -1;
      foreach (var (at, t, c) in items.ToArray()) {
        if (c != null) { if (prev < at && at <= p) c(); }
        else {
          var local = Math.Clamp(p - at, 0, t.duration);
          if (t.started ? local != t.pos : p >= at) t.goTo(local);
        }
      }
    }
  }

  public static class DOTween {
    public static Sequence Sequence() => new Sequence();
  }

  public static class TweenSettingsExtensions {
    public static T SetAutoKill<T>(this T t, bool autoKill) where T : Tween { t.autoKill = autoKill; return t; }
    public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
    /// <summary>
    /// The ease is ignored and every Tweener uses OutQuad, while DOTween applies the ease it is
    /// given.
    /// </summary>
    public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
    /// <summary>
    /// This is ignored and every tween steps by Time.deltaTime, while DOTween with true runs the
    /// tween on unscaled time.
    /// </summary>
    public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween => t;
    public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
  }

  public static class ShortcutExtensions {
    static V4 v(Vector3 a) => new V4(a.x, a.y, a.z, 0);
    static Vector3 v3(V4 a) => new Vector3(a.X, a.Y, a.Z);

    public static Tweener DOLocalMove(this Transform t, Vector3 to, float duration) =>
      new Tweener(() => v(t.localPosition), a => t.localPosition = v3(a), v(to), duration);

    public static Tweener DOLocalMoveY(this Transform t, float to, float duration) =>
      new Tweener(() => new V4(t.localPosition.y), a => t.localPosition = new Vector3(t.localPosition.x, a.X, t.localPosition.z), new V4(to), duration);

    // The stand-in's anchored position is the local one.
    public static Tweener DOAnchorPosY(this RectTransform t, float to, float duration) => t.DOLocalMoveY(to, duration);

    public static Tweener DOScale(this Transform t, Vector3 to, float duration) =>
      new Tweener(() => v(t.localScale), a => t.localScale = v3(a), v(to), duration);

    public static Tweener DOColor(this Graphic g, Color to, float duration) =>
      new Tweener(() => new V4(g.color.r, g.color.g, g.color.b, g.color.a), a => g.color = new Color(a.X, a.Y, a.Z, a.W),
        new V4(to.r, to.g, to.b, to.a), duration);
  }
}
