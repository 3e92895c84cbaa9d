// Replacement for the LORVARELLib library: a position on the screen, in pixels.
using UnityEngine;

namespace com.beltelor.LORVARELLib.Data {
  public readonly record struct ScreenPosition(Vector2 value);
}
