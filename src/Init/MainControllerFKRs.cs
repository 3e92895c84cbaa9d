/*
 * Builds the game-specific startup for this game type and hands it to the shared init routine. It
 * first creates the state model, currency views and screens, notification handling and car-unlock
 * controller. The unlock state of the world models drives the notification schedule, and the
 * user's notification setting switches that schedule on or off. Whether buying coins is offered
 * depends on billing support, on whether the buy-coins screen is open and on whether everything is
 * unlocked. The open-screen flag's promise goes to the screens part to complete, and the purchases
 * part is created from the finished screens part.
 */
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.Daily;
using Assets.Code.GameType;
using Assets.Code.Init.LocalNotification;
using Assets.Code.Models;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Lottery;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Code.Screens.Forwarded;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Init
{
  public class MainControllerFKRs : MainController<AdsInitPartFKRs, ScreensInitPartFKR, PurchasesInitPartFKRs>
  {
    public static IEnumerator init(
      MainControllerInitArgs args, FKRsGameConfig gameConfig, DataForGameTypeFKR gameData
    ) {
      var notifications = new LocalNotifications();
      
      // Every received notification is logged when debug logging is on, but analytics are reported
      // only when its user data is recognised as a local notification.
      void receivedNotification(UTNotifications.ReceivedNotification notification) {
        if (Log.d.isDebug()) 
          Log.d.debug($"Notification received: {notification.asString()}");

        if (LocalNotificationScheduler.checkUserDataIsLocalNotification(notification.userData)) {
          args.analytics.report(new AE_LocalNotificationOpened(
            new LocalNotificationId(notification.id), DateTime.Now, notification.userData
          ));
        }
      }
      notifications.receivedNotifications.subscribe(receivedNotification);

      var gameState = new FKRsStateModel(
        args.ads.future.map<IRxVal<bool>>(ads => ads.rewardedAdAvailable).toRxVal(false),
        args.analytics
      );
         
      // Online here means billing support has resolved to a nested Some; an unresolved or None
      // value gives false.
      var isOnline = args.iab.billingSupported.toRxVal().map(opt => opt.flatten().isSome);
      
      // The flag reads false until the promise is completed; the promise is passed to the screens
      // part below.
      var inBuyCoinsScreen = Future<IRxVal<bool>>.async(out var inBuyCoinsScreenPromise).toRxVal(false);

      // Coins can be bought only when online, the buy-coins screen is not open and not everything
      // is unlocked; for example, online true with the screen open gives false.
      var canBuyCoinsLater = isOnline.zip(inBuyCoinsScreen, args.unlockedAll)
        .map(t => t.ua((bs, ibcs, unlockedAll) => bs && !ibcs && !unlockedAll));

      var gameCoinsView = gameData.currencyModule.gameCoinsView.clone(
        default, default, args.additionalButtonsPanel
      ).init(gameState.gameCoins.rx, canBuyCoinsLater);
      
      var buyCoinsScreen = gameData.currencyModule.buyCoinsScreen.clone();
      var buyBoxScreen = gameData.currencyModule.buyBoxScreen.clone();

      var buyBoxButtonPrefab = gameData.currencyModule.lotteryButton.clone(
        default, default, args.additionalButtonsPanel
      );
      // The button is fed the live coin balance, the configured box price and the free-box count.
      var buyBoxButton = new BuyBoxButton.Init(
        buyBoxButtonPrefab, gameState.gameCoins.rx, gameConfig.coins.lottery.boxPrice, gameState.gameFreeBoxes.rxBoxes
      );

      var dailyRewardsModel = gameState.dailyRewardsModel;
      var dailyRewards = gameData.currencyModule.dailyRewards.clone(default, default, args.screens.transform);

      var lotteryScreen = gameData.currencyModule.lotteryScreen.clone();

      var wModels = args.commonArgs.modelsInitPart.wModels;
      // Runs before the notification setup below, which reads these same world models to schedule
      // unlock reminders.
      WorldUnlocker.unlockWorldIfNeeded(wModels);

      void setupNotifications(bool on) {
        if (on) {
          // Notifications are set up from time to time.
          // If they are cancelled each time notifications are set up, only last set notification will be displayed
          // So we need to cancel only when user enabled notifications.
          notifications.cancelNotification(LocalNotificationId.DAILY_REWARD);
          notifications.cancelNotification(LocalNotificationId.WORLD_UNLOCK);

          void scheduleNotification(DateTime unlockTime, WorldModel unlockWorld) {
            LocalNotificationScheduler.scheduleUnlockWorldNotification(
              notifications, unlockTime, unlockWorld.binding.notificationTexts, Log.@default, args.analytics
            );
          }
          // Each world that needs a reminder yields an unlock time and world pair, unpacked into
          // scheduleNotification.
          foreach (var t in WorldUnlocker.needNotification(wModels)) t.ua(scheduleNotification);

          // The daily reward reminder is timed from the model's next-available moment.
          LocalNotificationScheduler.scheduleDailyRewardNotification(
            notifications, dailyRewardsModel.nextRewardAvailableAt, dailyRewards.notificationTexts, Log.@default, args.analytics
          );
        }
        else notifications.cancelAll();
      }

      // Disabling the setting cancels all pending notifications, not only the two ids cleared on
      // enable.
      Settings.localNotificationsEnabled.subscribe(setupNotifications);

      var coinIAPs = gameData.currencyModule.buyCoins;

      // Evaluated on each call, so the controller sees the current unlock state of every car skin
      // in every world.
      Func<bool> hasLockedCars = () => wModels.Any(world => world.carsSkinModels.Any(car => car.isUnlocked.value == false));
      
      var carUnlocksController = new CarUnlocksController(gameConfig.carSelectCfg.newCarUnlockingModel, hasLockedCars, notifications, args.analytics);

      // The screens factory receives the selected world and the built ads part, and the purchases
      // factory receives the screens part, using its buy-coins screen rather than the local clone.
      return init(
        args.commonArgs,
        () => new AdsInitPartFKRs(
          new AdsInitPartArgs(args.offerwall, args.ads, args.analytics, args.gameConfigCommon, args.ggPromotion),
          wModels,
          gameConfig
        ),
        (selectedWorld, ads) => new ScreensInitPartFKR(
          new ScreensInitPartArgs(
            args, gameData, selectedWorld, ads, gameConfig, carUnlocksController.some(),
            true, true, args.commonArgs.mainCamera, args.commonArgs.modelsInitPart.allCars
          ),
          gameData,
          gameConfig,
          gameState,
          gameCoinsView,
          lotteryScreen,
          buyCoinsScreen,
          buyBoxScreen,
          dailyRewards,
          inBuyCoinsScreenPromise,
          buyBoxButton,
          args.noAdsDisabled
        ),
        screensPart => new PurchasesInitPartFKRs(
          new PurchasesInitPartArgs(
            args, gameData.gameIAPs, screensPart
          ),
          gameConfig,
          gameState.gameCoins,
          gameCoinsView,
          screensPart.buyCoinsScreen,
          coinIAPs
        )
      );
    }
  }
}
