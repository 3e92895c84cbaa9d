/*
 * Keeps one unlock model per car binding, cached in a static dictionary so every caller of
 * forBinding gets the same instance for as long as the process runs. A car counts as unlocked when
 * any of three sources is true: a flag for the current run only, a flag stored in player prefs, or
 * the purchase state of the car's billing product.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELGame.Models;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Cars {
  public class CarsSkinModel {
    static readonly Dictionary<CarBinding, CarsSkinModel> models = new Dictionary<CarBinding, CarsSkinModel>();

    /** The one model of this binding. */
    public static CarsSkinModel forBinding(IAPStateProvider iab, CarBinding binding) {
      // The first call builds the model from the given IAP provider; later calls for the same
      // binding return the cached model and ignore the provider passed in.
      if (!models.TryGetValue(binding, out var model)) models[binding] = model = new CarsSkinModel(iab, binding);
      return model;
    }

    public readonly CarBinding binding;
    public readonly IAPState purchaseInfo;
    /// <summary>
    /// unlockedForRun starts false in each new model and is not written to prefs, so it lasts only
    /// while the cached model lives.
    /// </summary>
    readonly RxRef<bool> unlockedForRun = new RxRef<bool>(false), permanentlyUnlocked;
    /** Unlocked for this run, for good or bought. */
    public readonly IRxVal<bool> isUnlocked;

    CarsSkinModel(IAPStateProvider iab, CarBinding binding) {
      this.binding = binding;
      purchaseInfo = iab.getState(binding.iapData);
      permanentlyUnlocked =
        PrefVal.player.boolean("car-permanent|" + binding.gameObject.name, false).toRxRef();
      isUnlocked = RxVal.anyOf(
        new[] { unlockedForRun, permanentlyUnlocked, purchaseInfo.isPurchasedBool() }, true
      );
    }

    public WorldCarType[] types => binding.types;
    public void unlockTemporary() { unlockedForRun.value = true; }
    public void unlockPermanently() { permanentlyUnlocked.value = true; }
  }
}
