/*
 * Builds the game's car and world models from the game data and purchase state, then applies
 * temporary unlocks and exposes a combined "anything purchased" flag. The constructor runs four
 * timed scopes in order: car models, car unlocks, world models, then the remaining setup. World
 * models receive the finished car models, so the cars must be built first. It also adds "Unlock
 * stuff" debug-console commands that permanently unlock the models it built.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars;
using Assets.Code.GameType;
using Assets.Code.Models;
using System.Collections.Generic;

using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code.Init {
  public class ModelsInitPart {
        /// <summary>
        /// Pairs the set of car types a world accepts with that world's car bindings; the second
        /// constructor copies both values from a WorldBinding.
        /// </summary>
        public struct WorldCarData
        {
            public readonly ImmutableHashSet<WorldCarType> carTypesCompatibleWithThisWorld;
            public readonly CarBinding[] worldCars;

            public WorldCarData(ImmutableHashSet<WorldCarType> carTypesCompatibleWithThisWorld, CarBinding[] worldCars)
            {
                this.carTypesCompatibleWithThisWorld = carTypesCompatibleWithThisWorld;
                this.worldCars = worldCars;
            }
            public WorldCarData(WorldBinding fromWorld)
            {
                this.carTypesCompatibleWithThisWorld = fromWorld.carTypesCompatibleWithThisWorld;
                this.worldCars = fromWorld.cars;
            }
        }
    /// <summary>
    /// Holds one model per distinct car binding collected from worlds, the promotion and car
    /// groups.
    /// </summary>
    public struct AllCars {
      public readonly ImmutableArray<CarsSkinModel> models;
      public AllCars(ImmutableArray<CarsSkinModel> models) { this.models = models; }
    }
    public readonly AllCars allCars;
    public readonly ImmutableArray<WorldModel> wModels;
    public readonly IRxVal<bool> somethingEverPurchased;
    public readonly global::Code.GamePrefs gamePrefs = new global::Code.GamePrefs();

    public ModelsInitPart(
      DataForGameType gameData, IAPStateProvider iab,
      IRxVal<bool> additionalSomethingEverPurchased,
      LORVARELAnalytics analytics, ITiming timing, Option<GreedyGamePromotion.Init> ggPromotion
    ) {
      timing.openScope("car models");
      // Flattens every car from every available car group into one list.
      var carGroupsList =
        gameData.availableCarGroups.SelectMany(a => a.cars).ToImmutableList();
      // World cars come first, then the promo car only when the promotion option has a value, then
      // the group cars; a car listed in several places becomes one model in carsSkinToModels.
      var cars =
        gameData.worlds
        .SelectMany(world => world.cars)
        .Concat(ggPromotion.map(a => a.promoCar))
        .Concat(carGroupsList);

        allCars = new AllCars(carsSkinToModels(cars, iab, timing));

      timing.closeScope();

      timing.openScope("unlock cars");
      {
        Act<CarBinding> unlock = (car) => CarsSkinModel.forBinding(iab, car).unlockTemporary();
        // Assumes at least one world; the first world drives both the default unlock and the
        // type-overlap check below.
        var firstWorld = gameData.worlds[0];
        if (gameData.defaultCarsType == DataForGameType.DefaultCarsType.FIRST_WORLD_AND_ADDITIONAL)
        {
          // Unlocks only the first unlockedCarCount cars, capped by the array length. For example,
          // 5 cars with unlockedCarCount 2 unlock cars 0 and 1.
          for (int i = 0; i < firstWorld.cars.Length; i++)
          {
            if (i < firstWorld.unlockedCarCount) unlock(firstWorld.cars[i]);
          }
        }
        foreach (var car in gameData.additionalDefaultCars) unlock(car);

        // A later world gets its own default cars unlocked only when none of its compatible types
        // appears among the types of the first world's default cars.
        foreach (var w in gameData.worlds.Skip(1)) {
            var carTypes = firstWorld.defaultCars.SelectMany(c => c.types);
          if (!w.carTypesCompatibleWithThisWorld.Overlaps(carTypes)) {
            foreach (var car in w.defaultCars) unlock(car);
          }
        }
      }
      timing.closeScope();

      timing.openScope("world models");
      wModels = createWorldModels(iab, gameData.worlds, allCars, analytics, timing);
      timing.closeScope();

      timing.openScope("rest");
      // The first world is always unlocked temporarily, whatever the flags below say.
      wModels[0].unlockTemporary();

      foreach (var w in wModels) {
        if (Defines.ALL_WORLDS_UNLOCKED || w.binding.alwaysUnlocked) {
          w.unlockTemporary();
        }
      }

      // True when any car or world is purchased, the no-ads product is purchased, or the
      // additional flag is true.
      somethingEverPurchased =
        RxVal.anyOf(
          allCars.models.Select(c => c.purchaseInfo.isPurchasedBool())
          .Concat(wModels.Select(w => w.purchaseInfo.isPurchasedBool()))
          .Concat(iab.isPurchased(gameData.gameIAPs.noAds))
          .Concat(additionalSomethingEverPurchased),
          true
        );

      // The handler runs each time the console is shown and registers the debug commands; "Unlock
      // all levels" sets each world's completed count to its total level count.
      DConsole.instance.onShow += dc => {
        var group = dc.registrarFor("Unlock stuff");

        group.register("Unlock all levels", () => {
            foreach (var world in wModels) world.levelsCompleted.value = world.binding.numberOfLevels;
        });
        group.register("Unlock all worlds", () => {
            foreach (var world in wModels) world.unlockPermanently();
        });
        group.register("Unlock all cars", () => {
            foreach (var car in allCars.models) car.unlockPermanently();
        });
      };
      timing.closeScope();
    }

    static ImmutableArray<WorldModel> createWorldModels(
      IAPStateProvider iab, IEnumerable<WorldBinding> bindings, AllCars cModels,
      LORVARELAnalytics analytics, ITiming timing
    ) {
      // ToImmutableArray enumerates right away, so every scopeIteration call happens inside the
      // scope the caller has open.
      return bindings.Select(w => {
        timing.scopeIteration();
        return new WorldModel(iab, w, cModels, analytics);
      }).ToImmutableArray();
    }

    static ImmutableArray<CarsSkinModel> carsSkinToModels(
      IEnumerable<CarBinding> bindings, IAPStateProvider iab, ITiming timing
    ) {
      // Distinct uses the bindings' default equality to drop repeated cars before models are
      // created.
      return bindings.Distinct().Select(c => {
        timing.scopeIteration();
        return CarsSkinModel.forBinding(iab, c);
      }).ToImmutableArray();
    }
  }
}
