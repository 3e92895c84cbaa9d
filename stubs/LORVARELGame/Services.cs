// Stand-in for the maker's game services (LORVARELGame): analytics, ads, billing and controller input.
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using InControl;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Analytics {
  public interface IAnalyticsEvent { }

  /** Records and logs the reported events. */
  public class LORVARELAnalytics {
    public readonly List<IAnalyticsEvent> reported = new List<IAnalyticsEvent>();

    public void report(IAnalyticsEvent e) {
      reported.Add(e);
      Console.Out.WriteLine($"[analytics] {e}");
    }
  }
}

namespace com.beltelor.LORVARELGame.AdNetworks {
  /** Offers nothing. */
  public class Offerwall { }

  /** No rewarded ad is available unless the host says so. */
  public partial class LORVARELAds {
    readonly IRxRef<bool> _rewardedAdAvailable = RxRef.a(false);
    public IRxVal<bool> rewardedAdAvailable => _rewardedAdAvailable;
    public void setRewardedAdAvailable(bool available) => _rewardedAdAvailable.value = available;
  }
}

namespace com.beltelor.LORVARELGame.tlpiab {
  public partial interface ITLPIAB {
    Future<Option<ITLPIAB>> billingSupported { get; }
    void restorePurchases();
    /** Asks to buy the product; completes when billing answers. */
    Future<Unit> purchase(string product);
  }

  /** Billing on a device that answers unpaid; it restores nothing. */
  public partial class TLPIAB : ITLPIAB {
    public int restoreRequests { get; private set; }
    public Future<Option<ITLPIAB>> billingSupported { get; }
    public TLPIAB(bool supported) { billingSupported = Future.successful(supported ? F.some<ITLPIAB>(this) : F.none<ITLPIAB>()); }
    public void restorePurchases() => restoreRequests++;

    /** Nothing is bought: the request ends after a frame. */
    public Future<Unit> purchase(string product) {
      var answer = Future.async<Unit>(out var promise);
      ASync.EveryFrame(() => { promise.complete(F.unit); return false; });
      return answer;
    }
  }
}

namespace com.beltelor.LORVARELGame.Components.Controller {
  public partial class PlayerActions {
    public readonly PlayerAction b = new PlayerAction(KeyCode.JoystickButton1);
    public readonly PlayerAction y = new PlayerAction(KeyCode.JoystickButton3);
  }

  public static class InputController {
    public static readonly PlayerActions playerActions = new PlayerActions();
  }
}
