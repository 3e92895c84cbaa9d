using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars {
  /** A kind of car that a world accepts. */
  public class WorldCarType : ScriptableObject { }

  public class CarBinding : MonoBehaviour {
    [SerializeField, NotNull] WorldCarType[] _types;
    /** Billing product that buys this car. */
    [SerializeField, NotNull] string _iapData = "";
    public WorldCarType[] types => _types;
    public string iapData => _iapData;
  }

  /** A car of an advanced world, unlocked by the stars got there. */
  public class AdvancedCarBinding : CarBinding {
    [SerializeField] int _unlockStars;
    public int unlockStars => _unlockStars;
  }
}
