/*
 * Binds coin and box screens to reactive values. GameCoinsView writes each coin count into its
 * text and shows the buy button only while canBuyLater is true, passing that button's clicks on as
 * buyClicked. BuyBoxButton.Init combines coins and free boxes into one availability flag, which
 * switches the available object on and off, and exposes the button's clicks. The BuyCoins, BuyBox
 * and Lottery screens only bind their prefab to a screen type.
 */
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Coins {
  public class GameCoinsView : MonoBehaviour {
    [SerializeField, NotNull] Text coinsText;
    [SerializeField, NotNull] UIClickForwarder buyButton;
    public IObservable<Unit> buyClicked => buyButton.onClick;

    /** Shows the coins, and the buy button while the player can buy coins later. */
    public GameCoinsView init(IRxVal<int> coins, IRxVal<bool> canBuyLater) {
      coins.subscribeWhileAlive(gameObject, c => coinsText.text = c.ToString());
      canBuyLater.subscribeWhileAlive(gameObject, buyButton.gameObject.SetActive);
      return this;
    }
  }
}

namespace Assets.Code.Screens.Coins {
  public class BuyCoinsScreen : ScreenBehaviour {
    public class Init : ScreenInit<BuyCoinsScreen> {
      public Init(BuyCoinsScreen backing) : base(backing, ScreensEnum.BuyCoins) { }
    }
  }
}

namespace Assets.Code.Screens.Lottery {
  public class BuyBoxScreen : ScreenBehaviour {
    public class Init : ScreenInit<BuyBoxScreen> {
      public Init(BuyBoxScreen backing) : base(backing, ScreensEnum.BuyBox) { }
    }
  }

  public class LotteryScreen : ScreenBehaviour {
    public class Init : ScreenInit<LotteryScreen> {
      public Init(LotteryScreen backing) : base(backing, ScreensEnum.Lottery) { }
    }
  }

  public class BuyBoxButton : MonoBehaviour {
    [SerializeField, NotNull] GameObject available;
    [SerializeField, NotNull] UIClickForwarder button;

    public class Init {
      /** Available when the coins reach the box price or a free box is there. */
      public readonly IRxVal<bool> available;
      public readonly IObservable<Unit> onClick;

      public Init(BuyBoxButton backing, IRxVal<int> coins, int boxPrice, IRxVal<int> freeBoxes) {
        // t._1 is the coin count and t._2 the number of free boxes. With coins 40, price 50 and no
        // free box the flag is false; one free box makes it true at any coin count.
        available = coins.zip(freeBoxes).map(t => t._1 >= boxPrice || t._2 > 0);
        available.subscribeWhileAlive(backing.gameObject, backing.available.SetActive);
        onClick = backing.button.onClick;
      }
    }
  }
}
