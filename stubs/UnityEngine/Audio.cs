// Stand-in for the Unity engine (not rebuilt): audio clips and one-shot playback, recorded for the host.
using System.Collections.Generic;

namespace UnityEngine {
  public class AudioClip : Object { }

  public class AudioSource : Behaviour {
    public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1) => StandIn.played.Add(clip);
  }

  public static partial class StandIn {
    /** The clips played so far. */
    public static readonly List<AudioClip> played = new List<AudioClip>();
  }
}
