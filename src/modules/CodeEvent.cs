using UnityEngine;

namespace Assets.modules.code_events.Events {
  /** A side effect set in the inspector. */
  public abstract class CodeEvent {
    public static readonly CodeEvent[] empty = new CodeEvent[0];
    public abstract void invoke();
  }

  /** Sets a game object active or inactive. */
  [System.Serializable]
  public class SetActiveCodeEvent : CodeEvent {
    [SerializeField] GameObject target;
    [SerializeField] bool active;
    public override void invoke() => target.SetActive(active);
  }

  public static class CodeEventExts {
    public static void invoke(this CodeEvent[] events) {
      foreach (var e in events) e.invoke();
    }
  }
}
