// Stand-in for the Android notification plug-in (Area730.Notifications) and the phone's
// notification service: a scheduled notification is recorded in AndroidNotifications.scheduled
// and printed with its delay; a new one with the same id replaces the old one.
using System;
using System.Collections.Generic;

namespace Area730.Notifications {
    public class Notification {
        internal int id;
        internal string title;
        internal string body;
        /// <summary>Milliseconds from scheduling to showing.</summary>
        internal long delay;
    }

    public class NotificationBuilder {
        private readonly Notification notification = new Notification();

        public NotificationBuilder(int id, string title, string body) {
            notification.id = id;
            notification.title = title;
            notification.body = body;
        }

        public NotificationBuilder setTicker(string ticker) {
            return this;
        }

        public NotificationBuilder setAlertOnlyOnce(bool alertOnlyOnce) {
            return this;
        }

        public NotificationBuilder setDelay(long delayMs) {
            notification.delay = delayMs;
            return this;
        }

        public NotificationBuilder setLargeIcon(string icon) {
            return this;
        }

        public NotificationBuilder setSmallIcon(string icon) {
            return this;
        }

        public NotificationBuilder setAutoCancel(bool autoCancel) {
            return this;
        }

        public Notification build() {
            return notification;
        }
    }

    public static class AndroidNotifications {
        /// <summary>The pending notifications, oldest first.</summary>
        private static readonly List<Notification> scheduled = new List<Notification>();

        public static void scheduleNotification(Notification notification) {
            scheduled.RemoveAll(n => n.id == notification.id);
            scheduled.Add(notification);
            Console.WriteLine("notification scheduled in " + notification.delay / 1000 + " s: "
                              + notification.title + " - " + notification.body);
        }

        public static void cancelAll() {
            scheduled.Clear();
        }

        public static void clearAll() {
            scheduled.Clear();
        }
    }
}
