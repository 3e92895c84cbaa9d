using System;
using UnityEngine;

namespace Assets.Code.MiniGames {
  /// <summary>
  /// Defines a shape and its corresponding slot that goes with it.
  /// </summary>
  [Serializable]
  public sealed class HoleAndShape {
    [SerializeField] Shape _shape;
    [SerializeField] Hole _hole;

    public HoleAndShape() {}
    public HoleAndShape(Shape shape, Hole hole) {
      _shape = shape;
      _hole = hole;
    }

    public Shape shape => _shape;
    public Hole hole => _hole;

    /// <summary>
    /// Strict comparison, so a distance equal to tolerance is not near. Example: tolerance 0.5,
    /// distance 0.5 gives false.
    /// </summary>
    public bool isNear(Vector3 currentPosition, float tolerance) {
      var distance = (currentPosition - hole.transform.position).magnitude;
      return distance < tolerance;
    }
  }
}
