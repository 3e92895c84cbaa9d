/*
 * Schedules, cancels and receives local notifications through the UTNotifications Manager
 * singleton. Each notification is tagged with an id. The scheduler adds a marker entry to the user
 * data, so a received notification can be recognised as one of these. Received notifications are
 * forwarded into a reactive subject that callers subscribe to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UTNotifications;

namespace Assets.Code.Init.LocalNotification {
  public struct LocalNotificationId {
    /// <summary>
    /// These numbers are passed to the platform as notification ids, so cancelling by DAILY_REWARD
    /// (1) or WORLD_UNLOCK (2) affects only that kind.
    /// </summary>
    public static readonly LocalNotificationId DAILY_REWARD = new LocalNotificationId(1), WORLD_UNLOCK = new LocalNotificationId(2);

    public readonly int id;
    public LocalNotificationId(int id) { this.id = id; }
    public override string ToString() => $"{nameof(LocalNotificationId)}({id})";
  }

  [Serializable]
  public class LocalNotificationTexts {
    [SerializeField] string _title, _text;
    public string title => _title;
    public string text => _text;
  }

  public class LocalNotifications {
    readonly Subject<ReceivedNotification> _receivedNotifications = new Subject<ReceivedNotification>();
    public com.beltelor.LORVARELLib.Reactive.IObservable<ReceivedNotification> receivedNotifications => _receivedNotifications;

    public LocalNotifications() {
      // Each instance adds its own handler to the singleton manager, so with two instances every
      // received notification is pushed to both subjects.
      Manager.Instance.OnNotificationReceived += _receivedNotifications.push;
    }

    /// <summary>
    /// The title and text are copied from the texts asset when the notification is built, so later
    /// changes to the asset do not affect notifications already scheduled.
    /// </summary>
    public void schedule(
      LocalNotificationId id, DateTime at, LocalNotificationTexts texts, IDictionary<string, string> userData
    ) => Manager.Instance.ScheduleNotification(at, new ReceivedNotification(id.id, texts.title, texts.text, userData));

    public void cancelNotification(LocalNotificationId id) => Manager.Instance.CancelNotification(id.id);
    public void cancelAll() => Manager.Instance.CancelAllNotifications();
  }

  public static class LocalNotificationScheduler {
    /// <summary>
    /// Key that marks user data as coming from this scheduler; its value is the id number as a
    /// string.
    /// </summary>
    const string MARKER = "local-notification";

    /// <summary>
    /// Null user data or user data without the marker returns false.
    /// </summary>
    public static bool checkUserDataIsLocalNotification(IDictionary<string, string> userData) =>
      userData != null && userData.ContainsKey(MARKER);

    public static void scheduleUnlockWorldNotification(
      LocalNotifications notifications, DateTime unlockTime, LocalNotificationTexts texts, ILog log,
      LORVARELAnalytics analytics
    ) => schedule(notifications, LocalNotificationId.WORLD_UNLOCK, unlockTime, texts, log);

    public static void scheduleDailyRewardNotification(
      LocalNotifications notifications, DateTime rewardTime, LocalNotificationTexts texts, ILog log,
      LORVARELAnalytics analytics
    ) => schedule(notifications, LocalNotificationId.DAILY_REWARD, rewardTime, texts, log);

    static void schedule(
      LocalNotifications notifications, LocalNotificationId id, DateTime at, LocalNotificationTexts texts, ILog log
    ) {
      // Checking isDebug first means the message string is only built when debug logging is on.
      if (log.isDebug()) log.debug($"Scheduling {id} at {at}");
      // For example, WORLD_UNLOCK gives user data { "local-notification" = "2" }.
      notifications.schedule(id, at, texts, new Dictionary<string, string> { [MARKER] = id.id.ToString() });
    }

    /// <summary>
    /// Null user data prints as empty, so the result is "ReceivedNotification(id=1, title=T,
    /// text=X, userData=)"; otherwise each pair is printed as key=value, with pairs separated by
    /// commas.
    /// </summary>
    public static string asString(this ReceivedNotification n) =>
      $"{nameof(ReceivedNotification)}(id={n.id}, title={n.title}, text={n.text}, " +
      $"userData={string.Join(", ", (n.userData ?? new Dictionary<string, string>()).Select(kv => $"{kv.Key}={kv.Value}"))})";
  }

  public class AE_LocalNotificationOpened : IAnalyticsEvent {
    public readonly LocalNotificationId id;
    public readonly DateTime openedAt;
    public readonly IDictionary<string, string> userData;

    public AE_LocalNotificationOpened(LocalNotificationId id, DateTime openedAt, IDictionary<string, string> userData) {
      this.id = id;
      this.openedAt = openedAt;
      this.userData = userData;
    }

    public override string ToString() => $"{nameof(AE_LocalNotificationOpened)}({id}, {openedAt})";
  }
}
