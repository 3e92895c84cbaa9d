/*
 * An empty class that has no members and holds no state.
 */
namespace Code {
  public class GamePrefs { }
}
