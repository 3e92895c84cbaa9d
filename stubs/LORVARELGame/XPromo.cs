// Stand-in for the maker's game services (LORVARELGame): the cross-promotion config.
using com.beltelor.LORVARELLib.Data;

namespace com.beltelor.LORVARELGame.Configuration {
  public record TLPXPromoStatefulConfig(TLPXPromoStatefulConfig.Shared shared, TLPXPromoStatefulConfig.App[] apps) {
    public record Shared(Url baseUrl);
    public record App(GridButtonSettings gridButtonSettings);
    public record GridButtonSettings(string iconUrl);
  }
}
