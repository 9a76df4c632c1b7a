/*
 * Drives the game's Facebook session and social features, keeping a single instance alive across
 * scene loads. Awake starts the SDK. Once a user is logged in, AuthCallback loads the app's score
 * list, posts the player's score, switches MailManager to its logged-in view, looks for gift
 * requests and fetches profile fields for analytics. Score entries become friends' avatars on
 * LoadAsyncMap. Gift requests are kept for later deletion, and their senders' pictures go to
 * MailManager's first mail slot. Invites and gifts go out as app requests, and gifts carry the
 * data tag that GiftCallback matches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Facebook.Unity;
using GameAnalyticsSDK;

public class FacebookManager : MonoBehaviour
{
    LoadAsyncMap mapManager;
    /// <summary>
    /// Set in AuthCallback before GetScores, so GetScoreCallback can skip the player's own entry.
    /// </summary>
    string _curUserId;
    public MailManager mail;

    static FacebookManager Instance;

    /// <summary>
    /// Incoming gift request ids, filled by GiftCallback and removed on the server by
    /// DeleteRequests.
    /// </summary>
    public List<string> idGiftRequests;

    private bool login = false;

    #region Unity Method
    void Awake()
    {
        DontDestroyOnLoad(this);
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            // A duplicate removes its whole game object and returns before it can start the SDK or
            // run the login flow again.
            Destroy(gameObject);
            return;
        }
        idGiftRequests = new List<string>();
        mapManager = FindObjectOfType<LoadAsyncMap>();
        if (mail == null)
        {
            mail = FindObjectOfType<MailManager>();
        }

        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback, OnHideUnity);
            Debug.Log("FB.Init(InitCallback, OnHideUnity);");
        }
        else

        {
            // With the SDK already initialized, AuthCallback is called directly with a null
            // result, which it never reads. Unlike InitCallback, this path also reaches the
            // logged-out branch and calls mail.UnLogin.
            FB.ActivateApp();
            AuthCallback(null);
            Debug.Log("FB.ActivateApp(); AuthCallback (null);");
        }
    }


    public void LogIn()
    {
        login = true;
        List<string> permissions = new List<string>() { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(permissions, AuthCallback);

    }

    #endregion

    #region FB calbacks
    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            // Only an existing session continues; a logged-out user keeps whatever view
            // MailManager chose from its saved flag.
            if (FB.IsLoggedIn)
            {
                AuthCallback(null);
            }
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// Passed to FB.Init as the hide handler; it ignores the shown or hidden state.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
    }

    private void AuthCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            // AccessToken class will have session details

            AccessToken aToken = AccessToken.CurrentAccessToken;
            _curUserId = aToken.UserId;
            GetScores();
            PublishScore();
            // MailManager may not have existed in Awake, so it is looked up again before being
            // switched to the logged-in view.
            if (mail == null)
            {
                mail = FindObjectOfType<MailManager>();
            }
            mail.LogIn();
            checkForGift();
            GameAnalytics.SetFacebookId(AccessToken.CurrentAccessToken.UserId);
            // UserDatacallback uses only the gender field of this reply.
            FB.API("me?fields=name,email,gender,birthday", HttpMethod.GET, UserDatacallback);
        }
        else
        {
            mail.UnLogin();
            Debug.Log("User cancelled login");
        }
    }

    private void UserDatacallback(IResult result)
    {
        var dict = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;
        // Nothing is set if the reply is not a JSON object or has no gender.
        if (dict == null || !dict.ContainsKey("gender")) return;
        IronSource.Agent.setGender(dict["gender"].ToString());
        // Only male and female reach GameAnalytics; any other value goes to IronSource alone.
        if (dict["gender"].ToString() == "male")
            GameAnalytics.SetGender(GAGender.male);
        if (dict["gender"].ToString() == "female")
            GameAnalytics.SetGender(GAGender.female);
    }

    #endregion

    #region Request to Facebook

    public void PublishScore()
    {
        List<string> permissions = new List<string>() { "publish_actions" };

        // If the token already holds publish_actions, the score is posted at once. Otherwise the
        // user is asked for that permission, and AuthCallbackPublish posts after the dialog.
        foreach (string perm in AccessToken.CurrentAccessToken.Permissions)
            if (perm == "publish_actions")
            {
                AuthCallbackPublish(null);
                return;
            }
        FB.LogInWithPublishPermissions(permissions, AuthCallbackPublish);
    }

    private void AuthCallbackPublish(ILoginResult result)
    {
        // The login result is ignored; posting depends only on a session existing afterwards.
        if (FB.IsLoggedIn)
        {
            PublishScoreWithoutLogin();
        }
    }

    private void PublishScoreWithoutLogin()
    {
        // Posts the highest level from Constants as the score. The POST has no callback, so its
        // outcome is never seen.
        var points = Constants.Instance.maxLevel;
        var scoreData = new Dictionary<string, string>() { { "score", points.ToString() } };
        FB.API("/me/scores", HttpMethod.POST, null, scoreData);
    }

    public void GetScores()
    {
        Debug.Log(FB.IsLoggedIn + "FB.IsInitialized");
        if (FB.IsLoggedIn)
        {
            FB.API("/app/scores?fields=score,user.limit(30)", HttpMethod.GET, GetScoreCallback);
        }
    }

    private void GetScoreCallback(IResult result)
    {
        // Failed requests are dropped without any message.
        if (result.Error != null) return;
        var dict = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;
        var scoreList = (List<object>)dict["data"];
        var count = scoreList.Count;

        for (int i = 0; i < count; i++)
        {
            var dict2 = (Dictionary<string, object>)scoreList[i];
            var dict3 = (Dictionary<string, object>)dict2["user"];
            var id = (string)dict3["id"];
            if (id == _curUserId)
            {
                continue;
            }
            // Going through ToString lets int.Parse accept whatever boxed number type the JSON
            // parser produced.
            var score = int.Parse(dict2["score"].ToString());
            // One download runs per friend and they may finish in any order; each passes its own
            // score to SetAva.
            StartCoroutine(UserImage(id, score));

        }

    }
    #endregion

    void checkForGift()
    {
        FB.API("/me/apprequests", HttpMethod.GET, GiftCallback);
    }

    void GiftCallback(IResult result)
    {
        Debug.Log("GiftCallback " + result.RawResult + "  " + result.Error);
        if (result.Error == null)
        {
            var dict = Facebook.MiniJSON.Json.Deserialize(result.RawResult) as Dictionary<string, object>;
            var giftList = (List<object>)dict["data"];
            var count = giftList.Count;

            for (int i = 0; i < count; i++)
            {
                var dict2 = (Dictionary<string, object>)giftList[i];
                // An invite carries no data at all.
                var message = dict2.ContainsKey("data") ? (string)dict2["data"] : null;
                if (message == "gift")
                {
                    // The id is kept so that GetGift can delete the request once the reward is
                    // claimed.
                    idGiftRequests.Add((string)dict2["id"]);
                    var dict3 = (Dictionary<string, object>)dict2["from"];
                    var id = (string)dict3["id"];
                    // Every gift targets slot 0, so with several gifts that slot ends up with
                    // whichever sender's picture arrives last.
                    StartCoroutine(UserImageForGift(0, id));
                }
            }
        }
    }

    IEnumerator UserImage(string id, int score)
    {

        WWW url = new WWW("https://graph.facebook.com/" + id + "/picture?type=square");
        // This is a placeholder; LoadImageIntoTexture replaces its size and pixels with the
        // downloaded image.
        Texture2D texture = new Texture2D(128, 128, TextureFormat.RGBA32, false);
        yield return url;
        url.LoadImageIntoTexture(texture);
        url.Dispose();
        Debug.Log(texture + "textureFB");

        if (texture != null)
        {
            mapManager.SetAva(texture, score);
        }
    }

    IEnumerator UserImageForGift(int n, string id)
    {

        WWW url = new WWW("https://graph.facebook.com/" + id + "/picture?type=square");
        Texture2D texture = new Texture2D(128, 128, TextureFormat.RGBA32, false);
        yield return url;
        url.LoadImageIntoTexture(texture);
        url.Dispose();
        Debug.Log(texture + "textureFB");

        if (texture != null)
        {
            if (mail == null)
            {
                mail = FindObjectOfType<MailManager>();
            }
            mail.SetGiftWithFBUser(n, texture);

        }
    }

    #region share post

    FacebookDelegate<IAppRequestResult> SendCallback()
    {
        return delegate (IAppRequestResult response)
        {
            Debug.Log(response.RawResult);
        };
    }

    public void SendInvite()
    {
        FB.AppRequest("Come and play ButtonsUp! It is awesome!", callback: SendCallback());
    }

    public void SendGift()
    {
        string message = "Here is a free gift!";
        // The app_users filter offers only people who already use the app. The data tag gift is
        // what GiftCallback matches on the receiving side.
        List<object> filters = new List<object> { "app_users" };
        FB.AppRequest(message, filters: filters, data: "gift", callback: SendCallback());
    }
    #endregion

    public void DeleteRequests()
    {
        // Called from MailManager.GetGift; sends one DELETE per stored id, with no callback.
        foreach (var id in idGiftRequests)
        {
            FB.API("/" + id, HttpMethod.DELETE);
        }
    }

}
