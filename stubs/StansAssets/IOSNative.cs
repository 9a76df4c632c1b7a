// Stand-in for Stan's Assets iOS Native: local notifications are kept in a list and logged; a message box
// is logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T s_Instance;
        public static T Instance
        {
            get
            {
                if (s_Instance == null) s_Instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
                return s_Instance;
            }
        }
    }
}

public class ISN_LocalNotification
{
    public readonly DateTime Date;
    public string Message { get; private set; }
    public string Data { get; private set; } = "";
    public bool UseSound { get; private set; }
    public int Badges { get; private set; }

    public ISN_LocalNotification(DateTime time, string message, bool useSound = true)
    {
        Date = time; Message = message; UseSound = useSound;
    }
    public void SetData(string data) { Data = data; }
    public void SetBadgesNumber(int value) { Badges = value; }
    public void Schedule() => SA.Common.Pattern.Singleton<ISN_LocalNotificationsController>.Instance.Schedule(this);
}

public class ISN_LocalNotificationsController : SA.Common.Pattern.Singleton<ISN_LocalNotificationsController>
{
    public readonly List<ISN_LocalNotification> Scheduled = new List<ISN_LocalNotification>();
    /// <summary>
    /// Always null in this stub, unlike iOS Native, where it gives the notification the app was
    /// launched from.
    /// </summary>
    public ISN_LocalNotification LaunchNotification => null;

    internal void Schedule(ISN_LocalNotification n)
    {
        Scheduled.Add(n);
        Debug.Log("iOS notification scheduled in " + Math.Round((n.Date - DateTime.Now).TotalSeconds) + " s: " + n.Message);
    }

    public void CancelAllLocalNotifications()
    {
        Debug.Log("iOS notifications cancelled: " + Scheduled.Count);
        Scheduled.Clear();
    }
}

public class IOSMessage
{
    /// <summary>
    /// Only logs; no alert is shown, unlike iOS Native.
    /// </summary>
    public static IOSMessage Create(string title, string message)
    {
        Debug.Log("IOSMessage " + title + ": " + message);
        return new IOSMessage();
    }
}
