// Replacement for the LORVARELLib library: Concurrent - futures, promises and frame callbacks.
using System;
using System.Collections;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  /** A value that completes once; onComplete runs at once when already completed. */
  public sealed partial class Future<A> {
    List<Act<A>> listeners = new List<Act<A>>();
    public Option<A> value { get; private set; }
    public bool isCompleted => value.isSome;

    Future() { }

    public static Future<A> successful(A a) => new Future<A> { value = F.some(a) };

    public static Future<A> async(out Promise<A> promise) {
      var future = new Future<A>();
      promise = new Promise<A>(future);
      return future;
    }

    internal bool tryComplete(A a) {
      if (isCompleted) return false;
      value = F.some(a);
      var toCall = listeners;
      listeners = null;
      foreach (var f in toCall) f(a);
      return true;
    }

    public void onComplete(Act<A> f) {
      if (isCompleted) f(value.get);
      else listeners.Add(f);
    }

    public Future<B> map<B>(Fn<A, B> f) {
      var future = Future<B>.async(out var p);
      onComplete(a => p.complete(f(a)));
      return future;
    }
  }

  public static partial class Future {
    public static Future<A> async<A>(out Promise<A> promise) => Future<A>.async(out promise);
    public static Future<A> successful<A>(A a) => Future<A>.successful(a);
  }

  public sealed class Promise<A> {
    public readonly Future<A> future;
    internal Promise(Future<A> future) { this.future = future; }

    public void complete(A a) {
      if (!future.tryComplete(a)) throw new InvalidOperationException($"{future} is already completed");
    }

    public bool tryComplete(A a) => future.tryComplete(a);
  }

  public static partial class FutureExts {
    public static IRxVal<Option<A>> toRxVal<A>(this Future<A> future) {
      var rx = RxRef.a(future.value);
      future.onComplete(a => rx.value = F.some(a));
      return rx;
    }

    public static IRxVal<A> toRxVal<A>(this Future<IRxVal<A>> future, A whileNotCompleted) =>
      future.toRxVal().flatMap(opt => opt.getOrElse(RxVal.cached(whileNotCompleted)));
  }

  public static partial class ASync {
    class Helper : MonoBehaviour { }

    static Helper _helper;

    static Helper helper => _helper ? _helper : (_helper = new GameObject("ASync helper").AddComponent<Helper>());

    /** Runs the function every frame while it returns true. */
    public static void EveryFrame(Fn<bool> f) => StandIn.everyFrame.Add(() => f());

    public static Coroutine StartCoroutine(IEnumerator coroutine) => helper.StartCoroutine(coroutine);
  }
}
