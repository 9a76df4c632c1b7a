/*
 * Keeps one persistent PushNotifications object across scene loads. On Start it schedules two iOS
 * local notifications, cancels all local notifications, and then shows an alert with the message
 * and data of any notification that launched the app.
 */
using SA.Common.Pattern;
using UnityEngine;


public class PushNotifications : MonoBehaviour
{
   
   public float secondsToGetTravelQuest;
   public float secondsToGetNextEnergy;
   public float secondsToGetNextQuest;
   public float secondsToHideOffer;
   public float secondsToGetGift;
    
    
    private bool _inited;
    private static PushNotifications _instance;

    public static PushNotifications Instance
    {
        get
        {
            // Falls back to a scene search when Instance is read before any Awake has run.
            if (_instance == null)
            {
                _instance = FindObjectOfType<PushNotifications>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad (this);
        // The first instance to wake becomes the singleton; any later copy destroys its own
        // GameObject.
        if (_instance == null)
        {
            
            _instance = this;
        }
        else if (_instance != this)
        {
            DestroyObject(gameObject);
        }
    }


    public void Init()
    {
        if (_inited)
            return;

    }

      
      
      
    // Use this for initialization
    void Start () 
    {
  
        ISN_LocalNotification notification = new ISN_LocalNotification(System.DateTime.Now.AddSeconds(5), "Your Notification Text No Sound", false);
        notification.Schedule();
        // Both notifications fire five seconds from now; this second one plays sound, carries data
        // and sets the badge to 1.
        notification = new ISN_LocalNotification(System.DateTime.Now.AddSeconds(5), "Your Notification Text", true);
        notification.SetData("some_test_data");
        notification.SetBadgesNumber(1);
        notification.Schedule();

        Singleton<ISN_LocalNotificationsController>.Instance.CancelAllLocalNotifications();

        if(Singleton<ISN_LocalNotificationsController>.Instance.LaunchNotification != null) {
            ISN_LocalNotification note = Singleton<ISN_LocalNotificationsController>.Instance.LaunchNotification;
            // Message and data appear on two lines in the alert body.
            IOSMessage.Create("Launch Notification", "Messgae: " + note.Message + "\nNotification Data: " + note.Data);
        }
    }
}
