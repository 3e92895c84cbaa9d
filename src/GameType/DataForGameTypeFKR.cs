/*
 * Extends the game type data with FKR-only parts: a currency module of scene references and an
 * optional set of mini games. The currency module holds the coins view, the coin, box and lottery
 * screens, the daily rewards component, and the product ids of the coin packs. The init code
 * passes these references on to the purchase and screen set-up.
 */
using System;
using Assets.Code.Daily;
using Assets.Code.MiniGames;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Lottery;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.GameType {
  public class DataForGameTypeFKR : DataForGameType {
    [Serializable] public class CurrencyModule {
      [SerializeField, NotNull] GameCoinsView _gameCoinsView;
      [SerializeField, NotNull] BuyCoinsScreen _buyCoinsScreen;
      [SerializeField, NotNull] BuyBoxScreen _buyBoxScreen;
      [SerializeField, NotNull] BuyBoxButton _lotteryButton;
      [SerializeField, NotNull] DailyRewards _dailyRewards;
      [SerializeField, NotNull] LotteryScreen _lotteryScreen;
      /// <summary>
      /// One entry per coin pack; the list is empty when none are set.
      /// </summary>
      [SerializeField, NotNull] string[] _buyCoins = { };

      public GameCoinsView gameCoinsView => _gameCoinsView;
      public BuyCoinsScreen buyCoinsScreen => _buyCoinsScreen;
      public BuyBoxScreen buyBoxScreen => _buyBoxScreen;
      public BuyBoxButton lotteryButton => _lotteryButton;
      public DailyRewards dailyRewards => _dailyRewards;
      public LotteryScreen lotteryScreen => _lotteryScreen;
      /** Product ids of the coin packs. */
      public string[] buyCoins => _buyCoins;
    }

    [SerializeField, NotNull] CurrencyModule _currencyModule = new CurrencyModule();
    /// <summary>
    /// The mini games are wrapped in an option type, so a game type can omit them.
    /// </summary>
    [SerializeField] UnityOptionMiniGames _miniGames = new UnityOptionMiniGames();

    public CurrencyModule currencyModule => _currencyModule;
    public UnityOptionMiniGames miniGames => _miniGames;
  }
}
