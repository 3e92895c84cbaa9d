// Replacement for the LORVARELLib library: Extensions on collections, components and observables.
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Extensions {
  public static partial class Exts {
    public static string mkStringEnum<A>(this IEnumerable<A> enumerable) => $"[{string.Join(", ", enumerable)}]";

    public static IEnumerable<B> collect<A, B>(this IEnumerable<A> enumerable, Fn<A, Option<B>> f) =>
      enumerable.SelectMany(a => f(a));

    public static A clone<A>(
      this A component, Vector3? position = null, Quaternion? rotation = null, Transform parent = null
    ) where A : Component {
      var clone = parent ? UnityEngine.Object.Instantiate(component, parent) : UnityEngine.Object.Instantiate(component);
      if (position.HasValue) clone.transform.position = position.Value;
      return clone;
    }

    /** Subscribes while the game object lives. */
    public static IDisposable subscribeWhileAlive<A>(this Reactive.IObservable<A> o, GameObject go, Act<A> f) {
      IDisposable sub = null;
      sub = o.subscribe(a => {
        if (go) f(a);
        else sub?.Dispose();
      });
      return sub;
    }
  }
}
