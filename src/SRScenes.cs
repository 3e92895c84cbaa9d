using com.beltelor.LORVARELLib.Data.scenes;

/** The game's scene list. */
public static class SRScenes {
  public static readonly SceneName Empty = new SceneName("Empty");
}
