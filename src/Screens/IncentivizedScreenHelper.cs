using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPGame.AdNetworks;

namespace Assets.Code.Screens {
  public static class IncentivizedScreenHelper {
    public static IRxVal<bool> hasIncentivized(IRxVal<Option<TLPAds>> adsRx) =>
      adsRx.flatMap(adsOpt => adsOpt.fold(
        RxVal.cached(false),
        ads => ads.rewardedAdAvailable
      ));
  }
}
