using System;
using Assets.Code.Configuration;
using Assets.Code.Init.LocalNotification;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Models {
  /** The player's coins, kept in prefs. */
  public class GameCoinsModel {
    public readonly IRxRef<int> rx = PrefVal.player.integer("coins", 0).toRxRef();
  }

  /** Unlocks new cars on the car select screen. */
  public class CarUnlocksController {
    public CarUnlocksController(
      NewCarUnlockingModel model, Func<bool> hasLockedCars, LocalNotifications notifications, LORVARELAnalytics analytics
    ) { }
  }
}

namespace Assets.Code.Configuration {
  public enum NewCarUnlockingModel { Coins, Lottery }
}
