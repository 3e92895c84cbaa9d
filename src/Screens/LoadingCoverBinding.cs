using System;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  /// <summary>
  /// Full-screen cover shown while any load is in progress, optionally with a progress bar.
  /// </summary>
  public class LoadingCoverBinding : MonoBehaviour {
    [NotNull] [SerializeField] private Image loadingText;
    [NotNull] [SerializeField, FormerlySerializedAs("slider")] private Slider progressBar;

    public class Init {
      private readonly LoadingCoverBinding backing;
      private readonly ILog log;
      /// <summary>
      /// Number of loads in progress. Every startedLoading must be paired with one finishedLoading,
      /// or the cover stays up.
      /// </summary>
      private readonly IRxRef<uint> count = RxRef.a(0u);

      /** Whether any load is currently in progress. */
      public readonly IRxVal<bool> isActive;

      /** Does this load have a progress bar? */
      private bool showLoadingBar;

      public Init(LoadingCoverBinding backing, Sprite loadingTextImage, ILog __log = null) {
        this.backing = backing;
        log = (__log ?? Log.d).withScope(nameof(LoadingCoverBinding));

        backing.loadingText.sprite = loadingTextImage;
        isActive = count.map(a => a != 0);
        // The cover object is shown exactly while isActive is true.
        isActive.subscribeWhileAlive(backing.gameObject, backing.gameObject.SetActive);
      }

      /**
         If progress is shown, a progress bar is displayed if this is called, otherwise progress is hidden for the whole
         duration of the load, regardless in this method is called or not.

         If progress is not shown, the progress bar is hidden once all loads have finished.
      **/
      public void startedLoading(bool showLoadingBar) {
        // A second load with a bar while one is active is only logged. The existing bar state is
        // kept, but count still rises. A leftover flag from a finished load does not block, since
        // isActive is then false.
        if (this.showLoadingBar && isActive.value) {
          log.error(new LogEntry(
            $"{nameof(startedLoading)}({showLoadingBar}) called while a load with progress already exists. " +
            "There should only be one thing loading with progress at the time.",
            ImmutableArray<Tpl<string, string>>.Empty,
            ImmutableArray.Create(F.t("count", count.ToString()))
          ));
        }
        else {
          this.showLoadingBar = showLoadingBar;
          backing.progressBar.gameObject.SetActive(showLoadingBar);
          // Reset to 0 because setProgress never moves the bar backwards.
          if (showLoadingBar) setProgressRaw(0);
        }
        
        count.value++;
      }

      public void finishedLoading() {
        // The guard keeps the unsigned count from wrapping past zero to uint.MaxValue.
        if (isActive.value) count.value--;
        else log.error($"{nameof(finishedLoading)} called when nothing is loading as far as we know");
      }

      public void setProgress(float percent) {
        // A bad state is only logged; the value below is still written.
        if (!isActive.value || !showLoadingBar) log.error(new LogEntry($"{nameof(setProgress)} called in a bad state!", 
          ImmutableArray<Tpl<string, string>>.Empty,
          ImmutableArray.Create(
            F.t("percent", percent.ToString(CultureInfo.InvariantCulture)), F.t("count", count.ToString()), 
            F.t("showLoadingBar", showLoadingBar.ToString())
          )
        ));

        // Progress only grows, e.g. with the bar at 0.6, setProgress(0.4) leaves it at 0.6.
        setProgressRaw(Math.Max(backing.progressBar.value, percent));
      }

      private void setProgressRaw(float percent) => backing.progressBar.value = percent;
    }
  }
}
