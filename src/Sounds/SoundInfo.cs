/*
 * Holds a clip set in the inspector; playIfSet plays it at the origin and skips a null sound or an
 * unset clip.
 */
using System;
using UnityEngine;

namespace Assets.Code.Sounds {
  [Serializable]
  public class SoundInfo {
    [SerializeField] AudioClip _clip;
    public AudioClip clip => _clip;
  }

  public static class SoundInfoExts {
    public static void playIfSet(this SoundInfo sound) {
      if (sound != null && sound.clip) AudioSource.PlayClipAtPoint(sound.clip, Vector3.zero);
    }
  }
}
