// Stand-in for the UTNotifications device plug-in: keeps scheduled notifications and lets the host deliver one.
using System;
using System.Collections.Generic;

namespace UTNotifications {
  public class ReceivedNotification {
    public readonly int id;
    public readonly string title, text;
    public readonly IDictionary<string, string> userData;

    public ReceivedNotification(int id, string title, string text, IDictionary<string, string> userData) {
      this.id = id;
      this.title = title;
      this.text = text;
      this.userData = userData;
    }
  }

  public class Manager {
    public static readonly Manager Instance = new Manager();
    public readonly List<Scheduled> scheduled = new List<Scheduled>();
    public event Action<ReceivedNotification> OnNotificationReceived;

    public sealed record Scheduled(DateTime triggerAt, ReceivedNotification notification);

    /// <summary>
    /// This only stores the entry, and nothing here fires it at triggerAt, unlike the plug-in,
    /// where the device shows it at that time.
    /// </summary>
    public void ScheduleNotification(DateTime triggerAt, ReceivedNotification notification) =>
      scheduled.Add(new Scheduled(triggerAt, notification));

    public void CancelNotification(int id) => scheduled.RemoveAll(s => s.notification.id == id);
    public void CancelAllNotifications() => scheduled.Clear();

    /** The device delivers a notification that the user opened. */
    public void receive(ReceivedNotification notification) => OnNotificationReceived?.Invoke(notification);
  }
}
