// Replacement for the LORVARELLib library: Reactive - observables, subjects and reactive values.
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Reactive {
  public interface IObserver<in A> {
    void push(A value);
  }

  public interface IObservable<A> {
    IDisposable subscribe(Act<A> onEvent);
  }

  public class Subscription : IDisposable {
    readonly Action onDispose;
    bool isSubscribed = true;
    public Subscription(Action onDispose) { this.onDispose = onDispose; }

    public void Dispose() {
      if (!isSubscribed) return;
      isSubscribed = false;
      onDispose();
    }
  }

  public class Observable<A> : IObservable<A> {
    readonly List<Act<A>> subscribers = new List<Act<A>>();

    public virtual IDisposable subscribe(Act<A> onEvent) {
      subscribers.Add(onEvent);
      return new Subscription(() => subscribers.Remove(onEvent));
    }

    protected void emit(A value) {
      foreach (var s in subscribers.ToArray()) s(value);
    }
  }

  public class Subject<A> : Observable<A>, IObserver<A> {
    public void push(A value) => emit(value);
  }

  public interface IRxVal<A> : IObservable<A> {
    A value { get; }
  }

  public interface IRxRef<A> : IRxVal<A> {
    new A value { get; set; }
  }

  /** A value that emits its current value on subscription and then every change. */
  public class RxRef<A> : Observable<A>, IRxRef<A> {
    A _value;
    public RxRef(A value) { _value = value; }

    public A value {
      get => _value;
      set {
        if (EqualityComparer<A>.Default.Equals(_value, value)) return;
        _value = value;
        emit(value);
      }
    }

    public override IDisposable subscribe(Act<A> onEvent) {
      var sub = base.subscribe(onEvent);
      onEvent(_value);
      return sub;
    }
  }

  public static class RxRef {
    public static IRxRef<A> a<A>(A value) => new RxRef<A>(value);
  }

  public static partial class RxVal {
    public static IRxVal<A> cached<A>(A value) => new RxRef<A>(value);

    /** Whether any of the values equals searchFor. */
    public static IRxVal<bool> anyOf(IEnumerable<IRxVal<bool>> vals, bool searchFor) {
      var list = vals.ToList();
      var result = new RxRef<bool>(false);
      foreach (var v in list) v.subscribe(_ => result.value = list.Any(a => a.value == searchFor));
      result.value = list.Any(a => a.value == searchFor);
      return result;
    }
  }

  public static partial class ObservableExts {
    public static IDisposable subscribe<A>(this IObservable<A> o, IObserver<A> observer) =>
      o.subscribe(observer.push);

    public static IObservable<B> map<A, B>(this IObservable<A> o, Fn<A, B> f) {
      var s = new Subject<B>();
      o.subscribe(a => s.push(f(a)));
      return s;
    }

    public static IObservable<A> filter<A>(this IObservable<A> o, Fn<A, bool> predicate) {
      var s = new Subject<A>();
      o.subscribe(a => { if (predicate(a)) s.push(a); });
      return s;
    }

    public static IObservable<A> joinAll<A>(this IEnumerable<IObservable<A>> observables) {
      var s = new Subject<A>();
      foreach (var o in observables) o.subscribe(s.push);
      return s;
    }

    public static IDisposable subscribeForOneEvent<A>(this IObservable<A> o, Act<A> onEvent) {
      IDisposable sub = null;
      var done = false;
      sub = o.subscribe(a => {
        if (done) return;
        done = true;
        sub?.Dispose();
        onEvent(a);
      });
      if (done) sub.Dispose();
      return sub;
    }

    public static IDisposable onValue<A>(this IRxVal<A> rx, Act<A> f) => rx.subscribe(f);
    public static IDisposable onTrue(this IRxVal<bool> rx, Action f) => rx.subscribe(v => { if (v) f(); });

    public static IRxVal<B> map<A, B>(this IRxVal<A> rx, Fn<A, B> f) {
      var r = new RxRef<B>(default);
      rx.subscribe(a => r.value = f(a));
      return r;
    }

    public static IRxVal<B> flatMap<A, B>(this IRxVal<A> rx, Fn<A, IRxVal<B>> f) {
      var r = new RxRef<B>(default);
      IDisposable inner = null;
      rx.subscribe(a => {
        inner?.Dispose();
        inner = f(a).subscribe(b => r.value = b);
      });
      return r;
    }

    public static IRxVal<Tpl<A, B>> zip<A, B>(this IRxVal<A> a, IRxVal<B> b) {
      var r = new RxRef<Tpl<A, B>>(null);
      a.subscribe(_ => r.value = F.t(a.value, b.value));
      b.subscribe(_ => r.value = F.t(a.value, b.value));
      return r;
    }

    public static IRxVal<Tpl<A, B, C>> zip<A, B, C>(this IRxVal<A> a, IRxVal<B> b, IRxVal<C> c) =>
      a.zip(b).zip(c).map(t => F.t(t._1._1, t._1._2, t._2));
  }
}
