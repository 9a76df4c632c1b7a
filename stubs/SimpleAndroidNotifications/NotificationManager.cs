// Stand-in for Simple Android Notifications: a scheduled notification is kept in a list and logged with
// its id, delay and text; Cancel removes it. NotificationParams itself is in src/ (the game's assembly,
// which this one cannot name), so its fields are read by name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Bell, Clock, Event, Heart, Message, Star }

    public static class NotificationManager
    {
        public class Scheduled
        {
            public int Id;
            public TimeSpan Delay;
            public string Title, Message;
        }

        public static readonly List<Scheduled> Pending = new List<Scheduled>();

        public static int SendCustom(object notificationParams)
        {
            object Field(string n) => notificationParams.GetType().GetField(n).GetValue(notificationParams);
            var s = new Scheduled { Id = (int)Field("Id"), Delay = (TimeSpan)Field("Delay"), Title = (string)Field("Title"), Message = (string)Field("Message") };
            Pending.Add(s);
            Debug.Log("notification " + s.Id + " in " + (int)s.Delay.TotalSeconds + " s: " + s.Title + " / " + s.Message);
            return s.Id;
        }

        public static void Cancel(int id)
        {
            if (Pending.RemoveAll(p => p.Id == id) > 0) Debug.Log("notification " + id + " cancelled");
        }
    }
}
