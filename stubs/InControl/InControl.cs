// Stand-in for the InControl input library: an action is pressed when its bound key goes down this frame.
using UnityEngine;

namespace InControl {
  public class PlayerAction {
    readonly KeyCode key;
    public PlayerAction(KeyCode key) { this.key = key; }
    public bool WasPressed => Input.GetKeyDown(key);
  }
}
