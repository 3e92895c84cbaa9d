using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars {
  /** A kind of car that a world accepts. */
  public class WorldCarType : ScriptableObject { }

  public class CarBinding : MonoBehaviour {
    [SerializeField, NotNull] WorldCarType[] _types;
    public WorldCarType[] types => _types;
  }
}
