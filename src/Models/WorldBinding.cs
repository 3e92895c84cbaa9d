using System;
using UnityEngine;

namespace Assets.Code.Models {
  public class WorldBinding : MonoBehaviour {
    [Serializable] public class PlayerHp { }
  }
}
