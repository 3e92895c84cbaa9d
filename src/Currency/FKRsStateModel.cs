/*
 * Groups the FKRs game's persistent state, which is coins, free boxes and the daily reward time,
 * with a settings flag and the FKRs config asset. Most values are player prefs wrapped as reactive
 * refs, so writing a ref's value also updates the stored pref and its subscribers.
 */
using System;
using Assets.Code.Daily;
using Assets.Code.Init.LocalNotification;
using Assets.Code.Models;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Currency {
  /** The FKRs game's state, kept in prefs. */
  public class FKRsStateModel {
    public readonly GameCoinsModel gameCoins = new GameCoinsModel();
    public readonly GameFreeBoxes gameFreeBoxes = new GameFreeBoxes();
    public readonly DailyRewardsModel dailyRewardsModel = new DailyRewardsModel();

    /// <summary>
    /// The three models are built by their field initializers; the constructor's arguments are not
    /// stored.
    /// </summary>
    public FKRsStateModel(IRxVal<bool> rewardedAdAvailable, LORVARELAnalytics analytics) { }
  }

  public class GameFreeBoxes {
    /// <summary>
    /// The count of free boxes is stored under "free-boxes" and is 0 when nothing has been stored
    /// yet.
    /// </summary>
    public readonly IRxRef<int> rxBoxes = PrefVal.player.integer("free-boxes", 0).toRxRef();
  }
}

namespace Assets.Code.Daily {
  public class DailyRewardsModel {
    /// <summary>
    /// The default is midnight at the start of tomorrow in local time, taken from DateTime.Today at
    /// the moment this model is constructed.
    /// </summary>
    readonly PrefVal<DateTime> _nextRewardAvailableAt =
      PrefVal.player.dateTime("next-daily-reward", DateTime.Today.AddDays(1));
    public DateTime nextRewardAvailableAt => _nextRewardAvailableAt.value;
  }

  public class DailyRewards : MonoBehaviour {
    [SerializeField, NotNull] LocalNotificationTexts _notificationTexts = new LocalNotificationTexts();
    public LocalNotificationTexts notificationTexts => _notificationTexts;
  }
}

namespace Assets.Code.Configuration {
  public static class Settings {
    /// <summary>
    /// This is a static field, so every reader shares one ref; it defaults to true, meaning
    /// notifications are on until the player turns them off.
    /// </summary>
    public static readonly IRxRef<bool> localNotificationsEnabled =
      PrefVal.player.boolean("local-notifications", true).toRxRef();
  }

  /// <summary>
  /// Editor-set FKRs config that holds the lottery box price and the way new cars get unlocked.
  /// </summary>
  public class FKRsGameConfig : ScriptableObject, IGameSpecificConfig {
    [Serializable] public class Lottery {
      [SerializeField] int _boxPrice;
      public int boxPrice => _boxPrice;
    }

    [Serializable] public class Coins {
      [SerializeField, NotNull] Lottery _lottery = new Lottery();
      public Lottery lottery => _lottery;
    }

    [Serializable] public class CarSelect {
      [SerializeField] NewCarUnlockingModel _newCarUnlockingModel;
      public NewCarUnlockingModel newCarUnlockingModel => _newCarUnlockingModel;
    }

    [SerializeField, NotNull] Coins _coins = new Coins();
    [SerializeField, NotNull] CarSelect _carSelectCfg = new CarSelect();
    public Coins coins => _coins;
    public CarSelect carSelectCfg => _carSelectCfg;
  }
}
