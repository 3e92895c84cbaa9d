/*
 * Turns an optional ad provider into a live flag: false while no provider is present, otherwise
 * the provider's rewarded-ad availability, switching whenever the option changes.
 */
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELGame.AdNetworks;

namespace Assets.Code.Screens {
  public static class IncentivizedScreenHelper {
    public static IRxVal<bool> hasIncentivized(IRxVal<Option<LORVARELAds>> adsRx) =>
      adsRx.flatMap(adsOpt => adsOpt.fold(
        RxVal.cached(false),
        ads => ads.rewardedAdAvailable
      ));
  }
}
