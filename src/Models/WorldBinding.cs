/*
 * Editor-set description of one world: its label prefix and product id, the car types and cars it
 * accepts, its achievement time limits, an optional build from scene blocks, its unlock delay and
 * its screen prefabs. The unlock delay exists only when the hours value is above zero, so 1.5
 * gives 90 minutes and 0 gives none. Most values are read-only properties over serialized fields;
 * only numberOfLevels is computed, and it is set by init().
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars;
using Assets.Code.Init.LocalNotification;
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Models {
  public class WorldBinding : MonoBehaviour {
    /// <summary>
    /// An empty serializable class with no fields.
    /// </summary>
    [Serializable] public class PlayerHp { }

    /** Time limits (seconds) of a level's two achievements. */
    [Serializable] public class Achievements {
      [SerializeField] float _achievement1, _achievement2;
      public float achievement1 => _achievement1;
      public float achievement2 => _achievement2;
    }

    /// <summary>
    /// A scene together with the offset at which it is placed in a level.
    /// </summary>
    [Serializable] public class Block {
      [SerializeField, NotNull] RuntimeSceneRef _scene;
      [SerializeField] Vector2 _offset;
      public RuntimeSceneRef scene => _scene;
      public Vector2 offset => _offset;
    }

    [Serializable] public class BlockLevel {
      [SerializeField, NotNull] Block[] _blocks;
      public Block[] blocks => _blocks;
    }

    [Serializable] public class BlockLevels {
      [SerializeField, NotNull] RuntimeSceneRef _worldDataScene;
      [SerializeField, NotNull] BlockLevel[] _levels;
      public RuntimeSceneRef worldDataScene => _worldDataScene;
      public BlockLevel[] levels => _levels;
    }

    [Serializable] public class UnityOptionBlockLevels : UnityOption<BlockLevels> { }

    [SerializeField, NotNull] string _prefix = "", _iapData = "";
    [SerializeField, NotNull] WorldCarType[] _carTypes;
    [SerializeField, NotNull] CarBinding[] _cars;
    [SerializeField] int _unlockedCarCount, _numberOfLevels;
    [SerializeField] bool _alwaysUnlocked, _advancedMode;
    [SerializeField, NotNull] Achievements[] _achievements;
    [SerializeField] UnityOptionBlockLevels _levelsFromBlocks = new UnityOptionBlockLevels();
    [SerializeField] float _unlockDelayHours;
    [SerializeField, NotNull] LocalNotificationTexts _notificationTexts = new LocalNotificationTexts();
    [SerializeField, NotNull] CarSelectScreenBase _carSelectScreenPrefab;
    [SerializeField, NotNull] LevelSelectScreen _levelSelectScreenPrefab;
    [SerializeField, NotNull] LevelFinishedScreenBase _finishScreenPrefab;

    public string prefix => _prefix;
    public string iapData => _iapData;
    /// <summary>
    /// Each read builds a new immutable set from the array, so repeated lookups in a loop should
    /// keep one copy.
    /// </summary>
    public ImmutableHashSet<WorldCarType> carTypesCompatibleWithThisWorld => _carTypes.ToImmutableHashSet();
    public CarBinding[] cars => _cars;
    public int unlockedCarCount => _unlockedCarCount;
    /** Cars unlocked from the start. */
    public IEnumerable<CarBinding> defaultCars => _cars.Take(_unlockedCarCount);
    public bool alwaysUnlocked => _alwaysUnlocked;
    public bool advancedMode => _advancedMode;
    public UnityOption<BlockLevels> levelsFromBlocks => _levelsFromBlocks;
    /** Unlocks for good this long after the first start, when set. */
    public Option<TimeSpan> unlockDelay =>
      _unlockDelayHours > 0 ? F.some(TimeSpan.FromHours(_unlockDelayHours)) : F.none<TimeSpan>();
    public LocalNotificationTexts notificationTexts => _notificationTexts;
    public CarSelectScreenBase carSelectScreenPrefab => _carSelectScreenPrefab;
    public LevelSelectScreen levelSelectScreenPrefab => _levelSelectScreenPrefab;
    public LevelFinishedScreenBase finishScreenPrefab => _finishScreenPrefab;
    /** Known after init(): a world made of blocks has as many levels as its block levels. */
    public int numberOfLevels { get; private set; }

    public void init() {
      // With no block levels the value set in the editor is used; with them the count of block
      // levels is used, so 3 block levels give 3 whatever the editor value is.
      numberOfLevels = levelsFromBlocks.value.fold(_numberOfLevels, l => l.levels.Length);
    }

    /// <summary>
    /// The array is indexed by the 0-based level id, so a level with no matching entry throws
    /// IndexOutOfRangeException.
    /// </summary>
    public Achievements getAchievements(LevelId level) => _achievements[level.value];
    /// <summary>
    /// The 1-based number is appended directly, so a prefix "W" and LevelNumber(3) give "W3".
    /// </summary>
    public string getLevelLabel(LevelNumber level) => prefix + level.value;
  }
}
