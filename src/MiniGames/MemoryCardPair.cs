/*
 * Serializable pairing of two memory cards that count as a match. The parameterless constructor
 * lets serialization create it, and the other sets both cards in code.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.MiniGames {
  /// <summary>
  /// Defines a pair of matching memory cards.
  /// </summary>
  [Serializable]
  public sealed class MemoryCardPair {
    [SerializeField, NotNull] MemoryCard _firstPart;
    [SerializeField, NotNull] MemoryCard _secondPart;

    public MemoryCard firstPart => _firstPart;

    public MemoryCard secondPart => _secondPart;

    public MemoryCardPair() { }

    public MemoryCardPair(MemoryCard firstPart, MemoryCard secondPart) {
      _firstPart = firstPart;
      _secondPart = secondPart;
    }
  }
}
