using UnityEngine;

namespace Assets.Code.MiniGames {
  /** A piece that goes into its hole. */
  public class Shape : MonoBehaviour { }
}
