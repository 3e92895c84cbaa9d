// Replacement for the LORVARELLib library: UI parts - pointer down/up forwarding, swipes, durations, urls, image downloads, validations.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.LORVARELLib.Components {
  /** Forwards pointer downs (and clicks) that Unity's event system delivers to this object. */
  public class UIDownUpForwarder : UIClickForwarder, IPointerDownHandler {
    readonly Subject<Unit> _onDown = new Subject<Unit>();
    public Reactive.IObservable<Unit> onDown => _onDown;
    public void OnPointerDown(PointerEventData eventData) => _onDown.push(F.unit);
  }
}

namespace com.beltelor.LORVARELLib.Components.Swiping {
  public class SwipeMonoBehaviour : MonoBehaviour { }
}

namespace com.beltelor.LORVARELLib.Data {
  public readonly struct Duration {
    public readonly float seconds;
    public Duration(float seconds) { this.seconds = seconds; }
  }

  public readonly struct Url {
    public readonly string url;
    public Url(string url) { this.url = url; }
    public static Url operator /(Url a, string path) => new Url(a.url.TrimEnd('/') + "/" + path.TrimStart('/'));
  }
}

namespace com.beltelor.LORVARELLib.Net {
  public sealed class Disposable<A> : IDisposable {
    public readonly A value;
    readonly Act<A> dispose;

    public Disposable(A value, Act<A> dispose) {
      this.value = value;
      this.dispose = dispose;
    }

    public void Dispose() => dispose(value);
  }

  /** Reads the bytes of a file: url; completes on the frame loop, a failed read as a Left. */
  public class ImageDownloader {
    public static readonly ImageDownloader instance = new ImageDownloader();

    public Future<Either<string, Disposable<Texture2D>>> loadImage(Url url, bool neverCache = false) {
      var task = System.Threading.Tasks.Task.Run(() => File.ReadAllBytes(new Uri(url.url).LocalPath));
      var future = Future.async<Either<string, Disposable<Texture2D>>>(out var promise);
      ASync.EveryFrame(() => {
        if (!task.IsCompleted) return true;
        promise.complete(task.IsCompletedSuccessfully
          ? Either<string, Disposable<Texture2D>>.Right(new Disposable<Texture2D>(new Texture2D(task.Result), t => t.destroyed = true))
          : Either<string, Disposable<Texture2D>>.Left($"{url.url}: {task.Exception?.InnerException?.Message}"));
        return false;
      });
      return future;
    }
  }
}

namespace com.beltelor.LORVARELLib.validations {
  [AttributeUsage(AttributeTargets.Field)] public class NonEmptyAttribute : Attribute { }
}

namespace com.beltelor.LORVARELLib.Extensions {
  public static partial class Exts {
    public static Sprite toSprite(this Texture2D texture) => new Sprite { texture = texture };
    public static Color withAlpha(this Color c, float alpha) => new Color(c.r, c.g, c.b, alpha);
    public static Vector3 addX(this Vector3 v, float x) => new Vector3(v.x + x, v.y, v.z);
    public static IEnumerable<Tpl<A, B>> zip<A, B>(this IEnumerable<A> a, IEnumerable<B> b) => a.Zip(b, F.t);
  }
}
