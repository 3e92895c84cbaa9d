// Replacement for the LORVARELLib library: Functional - options, eithers, tuples, units and delegates.
using System;
using System.Collections;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELLib.Functional {
  public delegate void Act();
  public delegate void Act<in A>(A a);
  public delegate B Fn<out B>();
  public delegate B Fn<in A, out B>(A a);
  public delegate C Fn<in A, in B, out C>(A a, B b);

  public struct Unit { }

  public sealed record Tpl<A, B>(A _1, B _2);
  public sealed record Tpl<A, B, C>(A _1, B _2, C _3);
  public sealed record Tpl<A, B, C, D>(A _1, B _2, C _3, D _4);

  public readonly partial struct Option<A> : IEquatable<Option<A>>, IEnumerable<A> {
    public static readonly Option<A> None = default;
    readonly A value;
    public readonly bool isSome;

    public Option(A value) {
      this.value = value;
      isSome = true;
    }

    public A get => isSome ? value : throw new InvalidOperationException("Option#get on None");
    public A getOrElse(A orElse) => isSome ? value : orElse;
    public B fold<B>(B ifNone, Fn<A, B> ifSome) => isSome ? ifSome(value) : ifNone;
    public Option<B> map<B>(Fn<A, B> f) => isSome ? new Option<B>(f(value)) : Option<B>.None;
    public IEnumerator<A> GetEnumerator() { if (isSome) yield return value; }
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public bool Equals(Option<A> other) =>
      isSome == other.isSome && (!isSome || EqualityComparer<A>.Default.Equals(value, other.value));
    public override bool Equals(object obj) => obj is Option<A> o && Equals(o);
    public override int GetHashCode() => isSome ? EqualityComparer<A>.Default.GetHashCode(value) : 0;
    public static bool operator ==(Option<A> a, Option<A> b) => a.Equals(b);
    public static bool operator !=(Option<A> a, Option<A> b) => !a.Equals(b);
  }

  public readonly partial struct Either<A, B> {
    readonly A left;
    readonly B right;
    public readonly bool isRight;

    Either(A left, B right, bool isRight) {
      this.left = left;
      this.right = right;
      this.isRight = isRight;
    }

    public static Either<A, B> Left(A a) => new Either<A, B>(a, default, false);
    public static Either<A, B> Right(B b) => new Either<A, B>(default, b, true);
    public bool isLeft => !isRight;
    public A __unsafeGetLeft => left;
    public B __unsafeGetRight => right;
    public Option<B> rightValue => isRight ? F.some(right) : Option<B>.None;
  }

  public static partial class F {
    public static readonly Unit unit = new Unit();
    public static Option<A> some<A>(A a) => new Option<A>(a);
    public static Option<A> none<A>() => Option<A>.None;
    public static Option<A> opt<A>(A a) where A : class => a == null ? Option<A>.None : new Option<A>(a);
    public static Tpl<A, B> t<A, B>(A a, B b) => new Tpl<A, B>(a, b);
    public static Tpl<A, B, C> t<A, B, C>(A a, B b, C c) => new Tpl<A, B, C>(a, b, c);
    public static Tpl<A, B, C, D> t<A, B, C, D>(A a, B b, C c, D d) => new Tpl<A, B, C, D>(a, b, c, d);
    public static IRxRef<A> rxRef<A>(A value) => RxRef.a(value);
    public static Subject<A> subject<A>() => new Subject<A>();
  }

  public static partial class FunctionalExts {
    public static Option<A> some<A>(this A a) => new Option<A>(a);
    public static B mapVal<A, B>(this A a, Fn<A, B> f) => f(a);
    public static Option<A> flatten<A>(this Option<Option<A>> opt) => opt.isSome ? opt.get : Option<A>.None;
    public static Either<L, A> toRight<A, L>(this Option<A> opt, Fn<L> left) =>
      opt.isSome ? Either<L, A>.Right(opt.get) : Either<L, A>.Left(left());
    public static R ua<A, B, R>(this Tpl<A, B> t, Fn<A, B, R> f) => f(t._1, t._2);
    public static void ua<A, B>(this Tpl<A, B> t, Action<A, B> f) => f(t._1, t._2);
    public static R ua<A, B, C, R>(this Tpl<A, B, C> t, Func<A, B, C, R> f) => f(t._1, t._2, t._3);
  }
}
