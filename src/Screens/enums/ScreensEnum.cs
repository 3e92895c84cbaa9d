/*
 * Lists the screen types, mini-games among them, and the screen tags, of which Popup is the only
 * one.
 */
namespace Assets.Code.Screens.enums {
  public enum ScreensEnum {
    Loading, Start, WorldSelect, WorldUnlock, NoAds, Play, ParentalGate, Settings, About, CarSelect, LevelSelect,
    LevelFinished, BuyCoins, BuyBox, Lottery, MiniGames, MiniGameBalloonPopping, MiniGameColoringBook,
    MiniGameColoring
  }

  public enum ScreenTag { Popup }
}
