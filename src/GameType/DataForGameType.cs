/*
 * Editor asset describing one game type. It lists the car groups on offer, the worlds, how default
 * cars are chosen, the extra default cars, and the product ids for no-ads and the subscription.
 * Every array defaults to empty and every string to "", so an asset left unset yields empty
 * collections rather than nulls.
 */
using System;
using Assets.Code.Cars;
using Assets.Code.Models;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.GameType {
  public class DataForGameType : ScriptableObject {
    /// <summary>
    /// There are two modes: one uses the first world's cars together with the additional cars, the
    /// other uses the additional cars only.
    /// </summary>
    public enum DefaultCarsType { FIRST_WORLD_AND_ADDITIONAL, ONLY_ADDITIONAL }

    [Serializable] public class CarGroup {
      [SerializeField, NotNull] CarBinding[] _cars = { };
      public CarBinding[] cars => _cars;
    }

    [SerializeField, NotNull] CarGroup[] _availableCarGroups = { };
    [SerializeField, NotNull] WorldBinding[] _worlds = { };
    [SerializeField] DefaultCarsType _defaultCarsType;
    [SerializeField, NotNull] CarBinding[] _additionalDefaultCars = { };
    [SerializeField, NotNull] GameIAPs _gameIAPs = new GameIAPs();

    public CarGroup[] availableCarGroups => _availableCarGroups;
    public WorldBinding[] worlds => _worlds;
    public DefaultCarsType defaultCarsType => _defaultCarsType;
    public CarBinding[] additionalDefaultCars => _additionalDefaultCars;
    public GameIAPs gameIAPs => _gameIAPs;
  }

  /// <summary>
  /// Billing product ids for the no-ads purchase and the subscription, both empty until they are
  /// set in the editor.
  /// </summary>
  [Serializable] public class GameIAPs {
    [SerializeField, NotNull] string _noAds = "", _subscription = "";
    public string noAds => _noAds;
    public string subscription => _subscription;
  }
}
