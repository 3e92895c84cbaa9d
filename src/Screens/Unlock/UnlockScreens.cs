/*
 * Item unlock screens offer a button that buys the whole game. WorldUnlockScreen hides the base
 * Init with its own, which takes ads, analytics and the current world and always reaches the
 * protected base constructor with the WorldUnlock type.
 */
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Traits;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Screens.Unlock {
  public class ItemUnlockScreen : ScreenBehaviour {
    public class Init : ScreenInit<ItemUnlockScreen>, IHasBuyWholeGameButton {
      protected Init(ItemUnlockScreen backing, ScreensEnum type) : base(backing, type) { }
    }
  }

  /** Unlocks the current world. */
  public class WorldUnlockScreen : ItemUnlockScreen {
    public new class Init : ItemUnlockScreen.Init {
      public Init(
        WorldUnlockScreen backing, Future<LORVARELAds> ads, LORVARELAnalytics analytics, IRxVal<WorldModel> currentWorld
      ) : base(backing, ScreensEnum.WorldUnlock) { }
    }
  }
}
