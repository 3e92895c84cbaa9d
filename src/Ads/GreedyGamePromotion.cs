using Assets.Code.Cars;

namespace Assets.Code.Ads.GreedyGame {
  public static class GreedyGamePromotion {
    public class Init {
      /** The car that the promotion brings. */
      public readonly CarBinding promoCar;
      public Init(CarBinding promoCar) { this.promoCar = promoCar; }
    }
  }
}
