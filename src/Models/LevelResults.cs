/*
 * Holds the outcome of a finished level: whether it was won, the average FPS, the time taken and,
 * in advanced worlds, a perfect-run flag. checkAchievement passes only when the level was won and
 * its time is at or under the limit, so a win in 42.5 s against a 45 s limit passes and a loss
 * never does. The advanced result records, for the completion and each of the three stars, whether
 * it was earned earlier, just now or not at all. Finished levels are also reported as an analytics
 * event.
 */
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Models {
  public class LevelCompletedData {
    public struct Advanced {
      public readonly bool perfectRun;
      public Advanced(bool perfectRun) { this.perfectRun = perfectRun; }
    }

    public readonly bool won;
    public readonly float averageFPS, time;
    /** Some in an advanced world. */
    public readonly Option<Advanced> advanced;

    public LevelCompletedData(bool won, float averageFPS, float time, Option<Advanced> advanced) {
      this.won = won;
      this.averageFPS = averageFPS;
      this.time = time;
      this.advanced = advanced;
    }

    /** An achievement is won within its time limit. */
    public bool checkAchievement(float timeLimit) => won && time <= timeLimit;
  }

  public class AdvancedLevelResult {
    public enum StarState { NOT_GOT, GOT_BEFORE, GOT_NOW }

    /// <summary>
    /// A star earned earlier stays GOT_BEFORE even if it is earned again, so (true, true) gives
    /// GOT_BEFORE, (false, true) gives GOT_NOW and (false, false) gives NOT_GOT.
    /// </summary>
    public static StarState calcStarState(bool before, bool now) =>
      before ? StarState.GOT_BEFORE : now ? StarState.GOT_NOW : StarState.NOT_GOT;

    public readonly StarState completed, star1, star2, star3;
    /// <summary>
    /// True when this run set a new best time.
    /// </summary>
    public readonly bool newBestTime;

    public AdvancedLevelResult(
      StarState completed, StarState star1, StarState star2, StarState star3, bool newBestTime
    ) {
      this.completed = completed;
      this.star1 = star1;
      this.star2 = star2;
      this.star3 = star3;
      this.newBestTime = newBestTime;
    }
  }

  /** A component of a world binding told about its levels' loading. */
  public interface IOnLevelLoad { }
}

namespace Assets.Code.Models.Events {
  public class AE_LevelFinished : IAnalyticsEvent {
    public readonly string level;
    public readonly bool won;
    public readonly float averageFPS;
    /** Plays of the level, on its first win. */
    public readonly Option<int> timesPlayed;

    public AE_LevelFinished(string level, bool won, float averageFPS, Option<int> timesPlayed) {
      this.level = level;
      this.won = won;
      this.averageFPS = averageFPS;
      this.timesPlayed = timesPlayed;
    }

    /// <summary>
    /// An empty timesPlayed option is printed in whatever form the option type's ToString produces.
    /// </summary>
    public override string ToString() =>
      $"{nameof(AE_LevelFinished)}({level}, won: {won}, fps: {averageFPS}, played: {timesPlayed})";
  }
}
