/*
 * Shows one story card from StoryData and hides its details behind a blur while the achievement is
 * locked. Its share button sends an analytics event, saves the story photo as a PNG in the
 * persistent data folder and hands it, with a line of text, to other Android apps through an
 * ACTION_SEND intent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StoryItem : MonoBehaviour
{
    public Text NameOfStory;
    public Text HashTags;
    public Image Photo;
    public Image ava1;
    public Image ava2;

    public Text firstCommentTitle;
    public Text firstComment;

    public Text secondCommentTitle;
    public Text secondComment;

    public Button shareButton;

    [Header("Lock")]
    public GameObject blur;
    public GameObject button;
    public GameObject CommentPanelLocked;
    public GameObject CommentPanel;

    void Start ()
    {
        // The share handler is attached once, when the item starts.
        shareButton.onClick.AddListener(delegate ()
        {
            Share();
        });
    }
    
    /// <summary>
    /// Locked cards show the blur and locked panel and set only the title; photo, avatars and
    /// comments keep whatever the reused item showed last.
    /// </summary>
    public void Init(StoryData data , bool unlocked = true, string nameOfAchievment = "")
    {
        if (unlocked == false)
        {
            blur.SetActive(true);
            CommentPanelLocked.SetActive(true);
            button.SetActive(false);
            CommentPanel.SetActive(false);
            HashTags.gameObject.SetActive(false);
            NameOfStory.text = I2.Loc.ScriptLocalization.Get(data.Story.NameOfStory);
        }
        else
        {
            blur.SetActive(false);
            CommentPanelLocked.SetActive(false);
            button.SetActive(true);
            CommentPanel.SetActive(true);
            HashTags.gameObject.SetActive(true);
            NameOfStory.text = I2.Loc.ScriptLocalization.Get(data.Story.NameOfStory);
            HashTags.text = data.Story.HashTags;
            Photo.sprite = data.Story.Photo;
            ava1.sprite = data.Story.ava1;
            ava2.sprite = data.Story.ava2;
            firstCommentTitle.text = data.Story.firstCommentTitle;
            firstComment.text = data.Story.firstComment;
            secondCommentTitle.text = data.Story.secondCommentTitle;
            secondComment.text = data.Story.secondComment;
        }
    }

    private void Share()
    {
        // Reports the share with the furthest level reached.
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("shareButtonClicked:onMap", Constants.Instance.maxLevel);
        ShareAndroid();
    }

    private void ShareAndroid()
    {
        Texture2D tex2d = Photo.sprite.texture;
        byte[] bytes = tex2d.EncodeToPNG();
        // Names the file by the current time to the second, so two shares in the same second write
        // the same file.
        string path = System.IO.Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
        System.IO.File.WriteAllBytes(path, bytes);

        // Builds a send intent carrying the PNG as a file URI stream and a share text with the
        // story title, typed image/png, and starts it from Unity's current activity.
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");

        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + path);
        
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "I got an achievment «" + NameOfStory.text + "» in ButtonsUp! Play with me! https://play.google.com/store/apps/details?id=com.example.buttonsup");
        intentObject.Call<AndroidJavaObject>("setType", "image/png");

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

        currentActivity.Call("startActivity", intentObject);
    }
}
