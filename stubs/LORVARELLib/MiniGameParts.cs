// Replacement for the LORVARELLib library: Data, Collection, validations, dispose - ranges, random numbers, scene refs with a component, non-empty lists, coroutines.
using System;
using System.Collections;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace com.beltelor.LORVARELLib.Data {
  /** Inclusive range. */
  [Serializable]
  public struct URange {
    [SerializeField] uint from, to;
    public URange(uint from, uint to) { this.from = from; this.to = to; }

    public uint random {
      get {
        var rng = Rng.now;
        return from + (uint) (rng.next(out rng) % ((ulong) to - from + 1));
      }
    }
  }

  public readonly struct FRange {
    public readonly float from, to;
    public FRange(float from, float to) { this.from = from; this.to = to; }
  }

  /** Immutable random number generator (SplitMix64): each draw gives the next state. */
  public readonly struct Rng {
    readonly ulong state;
    Rng(ulong state) { this.state = state; }
    public static Rng now => new Rng((ulong) DateTime.Now.Ticks);

    internal ulong next(out Rng newState) {
      var z = state + 0x9E3779B97F4A7C15;
      newState = new Rng(z);
      z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9;
      z = (z ^ (z >> 27)) * 0x94D049BB133111EB;
      return z ^ (z >> 31);
    }

    public float nextFloatInRange(FRange range, ref Rng newState) =>
      range.from + (range.to - range.from) * (next(out newState) >> 40) / (1 << 24);
  }

  [Serializable]
  public class RuntimeSceneRefWithComponent<A> : RuntimeSceneRef where A : Component {
    /** Loads the scene and finds its A next frame. */
    public Future<A> load(LoadSceneMode mode = LoadSceneMode.Single) {
      SceneManager.LoadScene(scenePath, mode);
      var scene = SceneManager.GetSceneAt(SceneManager.sceneCount - 1);
      var future = Future.async<A>(out var promise);
      ASync.EveryFrame(() =>
        !promise.tryComplete(scene.GetRootGameObjects().SelectMany(go => go.GetComponentsInChildren<A>(true)).First())
      );
      return future;
    }
  }
}

namespace com.beltelor.LORVARELLib.Data.animator {
  public abstract class TwoStateToggleable : MonoBehaviour { }
}

namespace com.beltelor.LORVARELLib.unity_serialization {
  [Serializable]
  public class UnityEither<A, B> {
    [SerializeField] bool isRight;
    [SerializeField] A left;
    [SerializeField] B right;
    public Either<A, B> value => isRight ? Either<A, B>.Right(right) : Either<A, B>.Left(left);
  }
}

namespace com.beltelor.LORVARELLib.Collection {
  public readonly struct NonEmpty<A> {
    public readonly A a;
    internal NonEmpty(A a) { this.a = a; }
  }

  public static class NonEmptyExts {
    public static Option<NonEmpty<ImmutableList<A>>> toNonEmpty<A>(this ImmutableList<A> list) =>
      list.IsEmpty ? Option<NonEmpty<ImmutableList<A>>>.None : F.some(new NonEmpty<ImmutableList<A>>(list));

    public static A random<A>(this NonEmpty<ImmutableList<A>> list, ref Rng rng) =>
      list.a[(int) (rng.next(out rng) % (ulong) list.a.Count)];
  }
}

namespace com.beltelor.LORVARELLib.Extensions {
  public static class ArrayExts {
    public static B[] map<A, B>(this A[] arr, Fn<A, B> f) => Array.ConvertAll(arr, a => f(a));
    public static bool anyGCFree<A>(this A[] arr, Fn<A, bool> predicate) => Array.Exists(arr, a => predicate(a));
    public static int toIntClamped(this uint a) => (int) Math.Min(a, int.MaxValue);
  }
}

namespace com.beltelor.LORVARELLib.Concurrent {
  /** A coroutine that starts at once on its behaviour. */
  public class UnityCoroutine {
    readonly MonoBehaviour behaviour;
    readonly Coroutine coroutine;

    public UnityCoroutine(MonoBehaviour behaviour, IEnumerator enumerator) {
      this.behaviour = behaviour;
      coroutine = behaviour.StartCoroutine(enumerator);
    }

    public void stop() => behaviour.StopCoroutine(coroutine);
  }
}

namespace com.beltelor.LORVARELLib.dispose {
  /** Disposes what is tracked into it; nothing here tracks into it yet. */
  public sealed class DisposableTracker : IDisposable {
    public void Dispose() { }
  }
}
