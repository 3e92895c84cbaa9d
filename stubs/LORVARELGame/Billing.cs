// Stand-in for the maker's game services (LORVARELGame): billing state of products - unpaid unless a test marks one bought.
using System.Collections.Generic;
using com.beltelor.LORVARELGame.Models;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.Models {
  public class IAPState {
    /** Some once the product is bought. */
    public readonly IRxVal<Option<Unit>> isPurchased;
    public IAPState(IRxVal<Option<Unit>> isPurchased) { this.isPurchased = isPurchased; }
    public IRxVal<bool> isPurchasedBool() => isPurchased.map(o => o.isSome);
  }
}

namespace com.beltelor.LORVARELGame.tlpiab {
  /** Every product answers unpaid; only markBought, a test's own call, buys one. */
  public class IAPStateProvider {
    readonly Dictionary<string, RxRef<Option<Unit>>> states = new Dictionary<string, RxRef<Option<Unit>>>();

    RxRef<Option<Unit>> state(string product) {
      if (!states.TryGetValue(product, out var s)) states[product] = s = new RxRef<Option<Unit>>(F.none<Unit>());
      return s;
    }

    public IAPState getState(string product) => new IAPState(state(product));
    public IRxVal<bool> isPurchased(string product) => getState(product).isPurchasedBool();
    public void markBought(string product) => state(product).value = F.some(F.unit);
  }
}
