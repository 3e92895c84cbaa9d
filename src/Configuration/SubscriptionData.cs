/*
 * Holds two subscription settings built by the caller: a countdown duration and a cross-promo
 * button config, both fixed after construction.
 */
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Data;

namespace Assets.Code.Configuration {
  public class SubscriptionData {
    public readonly Duration countdownTime;
    public readonly TLPXPromoStatefulConfig xPromoButton;

    public SubscriptionData(Duration countdownTime, TLPXPromoStatefulConfig xPromoButton) {
      this.countdownTime = countdownTime;
      this.xPromoButton = xPromoButton;
    }
  }
}
