/*
 * Runtime model of one world. It persists per-world and per-level progress in player prefs, tracks
 * unlock state and keeps a running star total. levelStarted is expected before levelCompleted for
 * each play, because the analytics report reads the play count that levelStarted raised. Each win
 * pushes anyLevelCompletedObs, which recomputes totalStars, and that total decides which cars
 * count as unlocked.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.Specialized;
using System.Linq;
using Assets.Code.Cars;
using Assets.Code.Init;
using Assets.Code.Models.Events;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Models;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Data.scenes;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Models {
  public class WorldModel {
    public readonly WorldBinding binding;

    public readonly ImmutableArray<CarsSkinModel> carsSkinModels;
    /// <summary>
    /// Skins built from this world's own car bindings. carsSkinModels is different: it is filtered
    /// from every known car by compatible type.
    /// </summary>
    public readonly ImmutableArray<CarsSkinModel> currentWorldCarsSkinModels;

    /** This is an amount of completed levels. */
    public readonly RxRef<int> levelsCompleted;
    
    /** Permanently unlocked */
    private readonly RxRef<bool> permanentlyUnlocked;
    /// <summary>
    /// After construction this is only ever set to true, by a purchase, a permanent unlock or a
    /// direct unlockTemporary call.
    /// </summary>
    public bool isUnlocked { get; private set; }
    /** Unlocked with timer. */
    private readonly PrefVal<DateTime> unlockedEndDate;
    public bool isUnlockedTimed => tempUnlockTime >= UnityEngine.Time.time;
    public double tempUnlockTime { get; private set; }

    public readonly IAPState purchaseInfo;
    public string name => binding.prefix;
    public readonly bool isAdvanced;
    public readonly IOnLevelLoad[] onLoadCallbacks;
    public readonly LORVARELAnalytics analytics;

    public override string ToString() => $"World[{name}]";

    /// <summary>
    /// Per-level pref lists indexed by LevelId value, each filled with numberOfLevels entries.
    /// Achievements stays empty unless the world is advanced.
    /// </summary>
    readonly List<PrefVal<int>> timesPlayed = new List<PrefVal<int>>();
    readonly List<PrefVal<float>> bestTimes = new List<PrefVal<float>>();
    public readonly Subject<Unit> anyLevelCompletedObs = new Subject<Unit>();
    readonly List<PrefVal<int>> achievements = new List<PrefVal<int>>();
    
    public readonly RxRef<int> totalStars = new RxRef<int>(0);

    public WorldModel(
      IAPStateProvider iab, WorldBinding binding, ModelsInitPart.AllCars allCars,
      LORVARELAnalytics analytics
    ) {
      this.binding = binding;
      binding.init();
      this.analytics = analytics;
      carsSkinModels = allCars.models.Where(
        c => binding.carTypesCompatibleWithThisWorld.Overlaps(c.types)
      ).ToImmutableArray();
      currentWorldCarsSkinModels =
        binding.cars.Select(car => CarsSkinModel.forBinding(iab, car)).ToImmutableArray();
      onLoadCallbacks = binding.GetComponents<IOnLevelLoad>();
      isAdvanced = binding.advancedMode;

      // World prefs are keyed by the binding prefix and level prefs by the level label, so no two
      // worlds or levels share a value.
      levelsCompleted = PrefVal.player.integer("completed|" + binding.prefix, 0).toRxRef();
      permanentlyUnlocked = PrefVal.player.boolean("permanent|" + binding.prefix, false).toRxRef();
      unlockedEndDate = PrefVal.player.dateTime(
        "time|" + binding.prefix, new DateTime(2000, 1, 1)
      );
      for (var i = 0; i < binding.numberOfLevels; i++) {
        var levelLabel = getLevelLabel(new LevelId(i));
        timesPlayed.Add(PrefVal.player.integer("times|" + levelLabel, 0));
        bestTimes.Add(PrefVal.player.flt("best-time|" + levelLabel, -1));
        if (isAdvanced) {
          achievements.Add(
            PrefVal.player.integer("achievments|" + levelLabel, 0)
          );
        }
      }

      isUnlocked = false;
      purchaseInfo = iab.getState(binding.iapData);
      // A purchase state holding a value unlocks the world for the session. A permanentlyUnlocked
      // value of true does the same.
      purchaseInfo.isPurchased.subscribe(
        purchased => { if (purchased.isSome) unlockTemporary(); }
      );
      permanentlyUnlocked.subscribe(unlocked => { if (unlocked) unlockTemporary(); });

      refreshTimed();
      refreshStars();

      anyLevelCompletedObs.subscribe(_ => refreshStars());
    }

    static int one(bool val) => val ? 1 : 0;

    void refreshStars() {
      // Each level adds up to four stars: one for being completed and one for each stored
      // achievement bit. Example: a completed level with only achievement 1 gives 1 + 1 + 0 + 0 =
      // 2.
      var total = 0;

      for (var i = 0; i < binding.numberOfLevels; i++) {
        total += getCompletedAchievements(new LevelId(i)).mapVal(
          t => one(t._1) + one(t._2) + one(t._3) + one(t._4)
        );
      }

      totalStars.value = total;
    }

    public void unlockTemporary() { isUnlocked = true; }
    public void unlockPermanently() { permanentlyUnlocked.value = true; }

    public void levelStarted(LevelId level) {
      timesPlayed[level.value].value += 1;
      if (isAdvanced) {
        var achievements = binding.getAchievements(level);
        if (Log.d.isDebug()) Log.d.debug(
          $"Achievements for level {level}: {achievements}"
        );
      }
    }

    public Option<AdvancedLevelResult> levelCompleted(
      LevelNumber levelNumber, LevelCompletedData data
    ) {
      // Win means a win beyond saved progress. Example: with levelsCompleted at 3, winning level
      // number 4 sets it to 4. Replaying and winning level 2 leaves it at 3 and reports no play
      // count.
      var win = data.won && levelNumber.value > levelsCompleted.value;
      analytics.report(
        new AE_LevelFinished(
          getLevelLabel(levelNumber), data.won, data.averageFPS,
          // times played was already + 1 by `levelStarted` method
          win ? timesPlayed[levelNumber.value - 1].value.some() : Option<int>.None
        )
      );
      var res = F.none<AdvancedLevelResult>();
      if (data.won) {
        if (win) levelsCompleted.value = levelNumber.value;

        LevelId levelId = levelNumber;
        var bestTimePrefs = bestTimes[levelId.value];
        var currentRecord = bestTimePrefs.value;
        var timeWasMax = false;
        // A negative stored time is the no-record value set in the constructor, so the first win
        // always stores its time.
        if (currentRecord < 0 || data.time < currentRecord) {
          bestTimePrefs.value = data.time;
          timeWasMax = true;
        }

        if (isAdvanced) {
          var achPrefs = achievements[levelId.value];
          var levelAchievements = binding.getAchievements(levelId);

          // Achievements are packed as bit masks 1, 2 and 4 in one int. Example: a stored 5 means
          // achievement 1 and the perfect run are earned, but achievement 2 is not.
          var currentAchvs = new BitVector32(achPrefs.value);
          var ach1before = currentAchvs[1];
          var ach2before = currentAchvs[2];
          var ach3before = currentAchvs[4];

          var ach1now = data.checkAchievement(levelAchievements.achievement1);
          var ach2now = data.checkAchievement(levelAchievements.achievement2);
          var ach3now = data.advanced.get.perfectRun;

          // New results are ORed into the stored ones, so an earned achievement is never cleared
          // by a later, weaker run.
          var ach1after = ach1before || ach1now;
          var ach2after = ach2before || ach2now;
          var ach3after = ach3before || ach3now;

          currentAchvs[1] = ach1after;
          currentAchvs[2] = ach2after;
          currentAchvs[4] = ach3after;
          achPrefs.value = currentAchvs.Data;

          var star1 = AdvancedLevelResult.calcStarState(ach1before, ach1now);
          var star2 = AdvancedLevelResult.calcStarState(ach2before, ach2now);
          var star3 = AdvancedLevelResult.calcStarState(ach3before, ach3now);
          res = new AdvancedLevelResult(
            AdvancedLevelResult.StarState.GOT_NOW, star1, star2, star3, timeWasMax
          ).some();
        }

        // Pushed on every win, replays included, and this recomputes totalStars.
        anyLevelCompletedObs.push(F.unit);
      }

      return res;
    }

    public Tpl<bool, bool, bool, bool> getCompletedAchievements(LevelId levelId) {
      // Level id n counts as completed once levelsCompleted reaches n + 1. Example: with
      // levelsCompleted at 2, ids 0 and 1 are completed.
      var completed = levelId.value + 1 <= levelsCompleted.value;
      var ach1Completed = false;
      var ach2Completed = false;
      var perfectRunCompleted = false;
      if (isAdvanced) {
        var achvRef = achievements[levelId.value];
        var achvBits = new BitVector32(achvRef.value);
        ach1Completed = achvBits[1];
        ach2Completed = achvBits[2];
        perfectRunCompleted = achvBits[4];
      }

      return F.t(completed, ach1Completed, ach2Completed, perfectRunCompleted);
    }

    /// <summary>
    /// The level after the completed ones is playable too: with levelsCompleted at 2, ids 0, 1 and
    /// 2 pass.
    /// </summary>
    public bool canPlayLevel(LevelId levelId) => levelId.value <= levelsCompleted.value;
    public string getLevelLabel(LevelNumber levelNumber) => binding.getLevelLabel(levelNumber);

    public class BlockLevelData {
      public readonly string worldDataScenePath;
      public readonly BlockLevelPart[] levelData;

      public BlockLevelData(
        string worldDataScenePath, BlockLevelPart[] levelData
      ) {
        this.worldDataScenePath = worldDataScenePath;
        this.levelData = levelData;
      }

      public struct BlockLevelPart {
        /** Scene path of a scene containing this block level. */
        public readonly string scenePath;
        public readonly UnityEngine.Vector2 offset;

        public BlockLevelPart(string scenePath, UnityEngine.Vector2 offset) {
          this.scenePath = scenePath;
          this.offset = offset;
        }
      }
    }

    /// <summary>
    /// When the binding has block-level data, this returns Right with the world data scene plus the
    /// chosen level's block scenes and offsets. Otherwise it returns Left with a scene named by the
    /// level label.
    /// </summary>
    public Either<SceneName, BlockLevelData> getLevelLoadData(LevelId levelId) =>
      binding.levelsFromBlocks.value.map(
        levels => new BlockLevelData(
          levels.worldDataScene.scenePath,
          levels.levels[levelId.value].blocks.Select(
            block => new BlockLevelData.BlockLevelPart(block.scene.scenePath, block.offset)
          ).ToArray()
        )
      ).toRight(() => new SceneName(binding.getLevelLabel(levelId)));

    public ImmutableArray<CarsSkinModel> getSortedCarsSkinModels() {
      // False sorts before true, so unlocked skins come first. OrderBy is stable, so each group
      // keeps its original order.
      return carsSkinModels.OrderBy(c => !c.isUnlocked.value).ToImmutableArray();
    }

    /// <summary>
    /// This only extends the deadline: a shorter or negative duration leaves a later tempUnlockTime
    /// unchanged.
    /// </summary>
    public void unlockTimed(double seconds) {
      // We want to handle extending a duration ourselves.
      tempUnlockTime = Math.Max(tempUnlockTime, UnityEngine.Time.time + seconds);
    }

    public void unlockTimed(DateTime date) {
      var current = unlockedEndDate.value;
      // The persisted end date only ever moves later, and the session deadline is then recomputed
      // from it.
      if (current < date) unlockedEndDate.value = date;
      refreshTimed();
    }

    void refreshTimed() {
      // A past end date gives negative seconds, which Math.Max discards unless the current
      // deadline is even lower.
      unlockTimed(unlockedEndDate.value.Subtract(DateTime.Now).TotalSeconds);
    }

    public bool isCarUnlocked(AdvancedCarBinding car) => totalStars.value >= car.unlockStars;

    /// <summary>
    /// Returns -1 for a level that has never been won.
    /// </summary>
    public float bestTime(LevelId levelId) => bestTimes[levelId.value].value;
  }
}
