/** The game's physics layers. */
public enum SRLayers {
  Terrain = 8
}
