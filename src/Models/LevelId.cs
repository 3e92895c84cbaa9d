/*
 * Converts between 0-based level indexes and 1-based level numbers in both directions without
 * bounds checks.
 */
namespace Assets.Code.Models {
  /** 0-based index of a level. */
  public struct LevelId {
    public readonly int value;
    public LevelId(int value) { this.value = value; }
    /// <summary>
    /// For example, LevelId(0) becomes LevelNumber(1), and LevelId(4) becomes LevelNumber(5).
    /// </summary>
    public static implicit operator LevelNumber(LevelId id) => new LevelNumber(id.value + 1);
    public override string ToString() => $"{nameof(LevelId)}({value})";
  }

  /** 1-based number of a level. */
  public struct LevelNumber {
    public readonly int value;
    public LevelNumber(int value) { this.value = value; }
    /// <summary>
    /// For example, LevelNumber(1) becomes LevelId(0), and LevelNumber(0) becomes LevelId(-1)
    /// because the value is not checked.
    /// </summary>
    public static implicit operator LevelId(LevelNumber number) => new LevelId(number.value - 1);
    public override string ToString() => $"{nameof(LevelNumber)}({value})";
  }
}
