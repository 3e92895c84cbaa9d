using System;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.MiniGames {
  /// <summary>
  /// Configuration file for the app's mini games feature, containing all the prefabs needed to instantiate it.
  /// The unity menu option creates a new asset file with this same type.
  /// </summary>
  [CreateAssetMenu(menuName = "Game/Mini Games Data")]
  public class MiniGamesData : ScriptableObject {
    /// <summary>
    /// Both prefabs must be assigned in the asset; the getters return them as they are, null if
    /// left empty.
    /// </summary>
    [SerializeField, NotNull] MiniGamesScreen _screenPrefab;
    [SerializeField, NotNull] UIClickForwarder _buttonPrefab;
    public MiniGamesScreen screenPrefab => _screenPrefab;
    public UIClickForwarder buttonPrefab => _buttonPrefab;
  }

  [Serializable] // Asset files need that
  public class UnityOptionMiniGames : UnityOption<MiniGamesData> { }
}
