/*
 * Tracks player statistics and level progress and unlocks achievements from them, keeping both in
 * PlayerPrefs. Start loads the saved counters and flags. OnNotification updates counters from game
 * events and then runs SetAchievments, which grants at most one achievement per call. A grant
 * reports full progress through Unity's Social API and, when a matching story asset exists, fills
 * and shows the story panel; Share then sends that panel's image and title to another app through
 * an Android send intent. Story flags are written as soon as they are granted, while counters and
 * tier flags go through SaveStat, which also runs from OnDisable once loading has finished.
 */
using System;
using System.IO;
using Facebook.Unity;
using thelab.mvc;
using UnityEngine;
using UnityEngine.UI;

public class Achievments : Controller<TeldefenApp>
{
    /// <summary>
    /// Level numbers, set in the Inspector, at which each story achievement unlocks. SetAchievments
    /// compares them with the model's current level using &gt;=, so a value left at 0 is met by any
    /// level of 0 or more.
    /// </summary>
    public int storyFirst35;
    public int storyBomb;
    public int storyLaser;
    public int storyFreeze;
    public int storySuper;
    public int storyReflector;
    public int storySpeed;
    public int storyMagnet;
    public int storyBatman;
    public int storyGhost;
    public int storyLaserBuilder;
    /// <summary>
    /// Running counters. _lost and _pass10Levels count consecutive results, because a win clears
    /// _lost and a loss clears _pass10Levels. _pass10Levels is never read from or written to
    /// PlayerPrefs, so it starts at 0 each time the component is created.
    /// </summary>
    private int _lost;
    private int _bombDead;
    private int _laserDead;
    private int _jumps;
    private int _pay;
    private int _pass10Levels;

    /// <summary>
    /// Tier flags are 0 until granted and 1 after. Within each ladder, SetAchievments tests only
    /// the lowest tier still at 0, so the tiers of a ladder unlock in order.
    /// </summary>
    [HideInInspector]
    public int dead1;

    [HideInInspector]
    public int dead2;

    [HideInInspector]
    public int dead3;

    [HideInInspector]
    public int bombdead1;

    [HideInInspector]
    public int bombdead2;

    [HideInInspector]
    public int bombdead3;

    [HideInInspector]
    public int bombdead4;

    [HideInInspector]
    public int laserdead1;

    [HideInInspector]
    public int laserdead2;

    [HideInInspector]
    public int laserdead3;

    [HideInInspector]
    public int laserdead4;

    /// <summary>
    /// Flag for the achievement of ten wins without a loss. It is stored under _passLevelsString
    /// rather than under an enum name.
    /// </summary>
    [HideInInspector]
    public int passLevels;

    [HideInInspector]
    public int jumps1;

    [HideInInspector]
    public int jumps2;

    [HideInInspector]
    public int jumps3;

    [HideInInspector]
    public int jumps4;

    /// <summary>
    /// Saved story flags, each 0 or 1, kept apart from the public threshold fields with similar
    /// names. Each one is set and written to PlayerPrefs the moment its story is granted.
    /// </summary>
    [HideInInspector]
    public int _storyBomb;

    [HideInInspector]
    public int _storyLaser;

    [HideInInspector]
    public int _storyFreeze;

    [HideInInspector]
    public int _storySuper;

    [HideInInspector]
    public int _storySpeed;

    [HideInInspector]
    public int _storyMagnet;

    [HideInInspector]
    public int _storyReflector;

    [HideInInspector]
    public int _storyLaserBuilder;

    [HideInInspector]
    public int _storyBatman;

    [HideInInspector]
    public int _storyGhost;

    [HideInInspector]
    public int _storyFirst35;

    /// <summary>
    /// PlayerPrefs keys for the counters and for the passLevels flag. Tier and story flags use
    /// their enum names as keys instead.
    /// </summary>
    public const string _lostString = "achievemnts1";
    public const string _bombDeadString = "achievemnts2";
    public const string _laserDeadString = "achievemnts3";
    public const string _jumpsString = "achievemnts4";
    public const string _payString = "achievemnts5";
    public const string _passLevelsString = "achievemnts6";

    /// <summary>
    /// Story panel widgets that ShowAchievment fills from the loaded story. Share reads the image's
    /// texture and the title text back from them.
    /// </summary>
    [Header("UI")]
    public Image img;

    public Text name;
    public Text hashtags;
    public Animator storyPanel;

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a missing key, so a first run starts with every loaded
    /// counter at zero and nothing granted. _loaded is set last so that OnDisable knows the fields
    /// now hold saved data.
    /// </summary>
    void Start()
    {
        _lost = PlayerPrefs.GetInt(_lostString);
        _bombDead = PlayerPrefs.GetInt(_bombDeadString);
        _laserDead = PlayerPrefs.GetInt(_laserDeadString);
        _jumps = PlayerPrefs.GetInt(_jumpsString);
        _pay = PlayerPrefs.GetInt(_payString);
        passLevels = PlayerPrefs.GetInt(_passLevelsString);
        dead1 = PlayerPrefs.GetInt(AchievmentEnum.dead1.ToString());
        dead2 = PlayerPrefs.GetInt(AchievmentEnum.dead2.ToString());
        dead3 = PlayerPrefs.GetInt(AchievmentEnum.dead3.ToString());
        bombdead1 = PlayerPrefs.GetInt(AchievmentEnum.bombdead1.ToString());
        bombdead2 = PlayerPrefs.GetInt(AchievmentEnum.bombdead2.ToString());
        bombdead3 = PlayerPrefs.GetInt(AchievmentEnum.bombdead3.ToString());
        bombdead4 = PlayerPrefs.GetInt(AchievmentEnum.bombdead4.ToString());
        laserdead1 = PlayerPrefs.GetInt(AchievmentEnum.laserdead1.ToString());
        laserdead2 = PlayerPrefs.GetInt(AchievmentEnum.laserdead2.ToString());
        laserdead3 = PlayerPrefs.GetInt(AchievmentEnum.laserdead3.ToString());
        laserdead4 = PlayerPrefs.GetInt(AchievmentEnum.laserdead4.ToString());
        jumps1 = PlayerPrefs.GetInt(AchievmentEnum.jumps1.ToString());
        jumps2 = PlayerPrefs.GetInt(AchievmentEnum.jumps2.ToString());
        jumps3 = PlayerPrefs.GetInt(AchievmentEnum.jumps3.ToString());
        jumps4 = PlayerPrefs.GetInt(AchievmentEnum.jumps4.ToString());
        _storyBomb = PlayerPrefs.GetInt(AchievmentEnum.storyBomb.ToString());
        _storyLaser = PlayerPrefs.GetInt(AchievmentEnum.storyLaser.ToString());
        _storyFreeze = PlayerPrefs.GetInt(AchievmentEnum.storyFreeze.ToString());
        _storySuper = PlayerPrefs.GetInt(AchievmentEnum.storySuper.ToString());
        _storySpeed = PlayerPrefs.GetInt(AchievmentEnum.storySpeed.ToString());
        _storyMagnet = PlayerPrefs.GetInt(AchievmentEnum.storyMagnet.ToString());
        _storyReflector = PlayerPrefs.GetInt(AchievmentEnum.storyReflector.ToString());
        _storyLaserBuilder = PlayerPrefs.GetInt(AchievmentEnum.storyLaserBuilder.ToString());
        _storyBatman = PlayerPrefs.GetInt(AchievmentEnum.storyBatman.ToString());
        _storyGhost = PlayerPrefs.GetInt(AchievmentEnum.storyGhost.ToString());
        _storyFirst35 = PlayerPrefs.GetInt(AchievmentEnum.storyFirst35.ToString());
        _loaded = true;
    }

    /// <summary>Set once Start has read the saved counters and flags, so only those are written back.</summary>
    bool _loaded;

    /// <summary>
    /// Turns game events into counter changes. Every handled event ends in exactly one
    /// SetAchievments call, and unknown events are ignored.
    /// </summary>
    public override void OnNotification(string p_event, UnityEngine.Object p_target, params object[] p_data)
    {
        switch (p_event)
        {
            // Starting a level changes no counter, but it runs the checks so that story thresholds
            // tied to the new level number can fire.
            case "start_new_level":
                SetAchievments();
                break;

            // A loss resets the win streak and extends the loss streak. For example, three losses
            // after a win leave _lost at 3 and _pass10Levels at 0.
            case "lost":
                _pass10Levels = 0;
                _lost += 1;
                SetAchievments();
                break;

            case "win":
                _pass10Levels += 1;
                _lost = 0;
                SetAchievments();
                break;

            case "hitenemy":
                // The first data item must be a string. Any value other than "lasers" or "bombs"
                // adds to neither counter but still runs the checks.
                var data = (string) p_data[0];
                if (data == "lasers")
                    _laserDead += 1;
                else if (data == "bombs")
                    _bombDead += 1;
                SetAchievments();

                break;

            case "jump":
                _jumps += 1;
                SetAchievments();

                break;
        }
    }

    /// <summary>
    /// Checks achievements in a fixed order: story levels first, then the loss, laser, bomb, jump
    /// and win-streak ladders. It returns after the first grant, so when one event meets several
    /// conditions the rest are granted on later calls, one per call. For example, reaching a level
    /// past both the bomb and laser thresholds shows the bomb story now and the laser story on the
    /// next event.
    /// </summary>
    private void SetAchievments()
    {
        // The level is read from the shared model on every call, so thresholds are always compared
        // against the current level number.
        var lvl = app.model.currrentNumberOfLevel;
        // Each story block writes its own flag to PlayerPrefs immediately, so that story is not
        // shown again in a later session.
        if (_storyBomb == 0 && lvl >= storyBomb)
        {
            _storyBomb = 1;
            PlayerPrefs.SetInt(AchievmentEnum.storyBomb.ToString(), 1);
            ShowAchievment(AchievmentEnum.storyBomb);
            return;
        }

        if (_storyLaser == 0 && lvl >= storyLaser)
        {
            _storyLaser = 1;
            PlayerPrefs.SetInt(AchievmentEnum.storyLaser.ToString(), 1);
            ShowAchievment(AchievmentEnum.storyLaser);
            return;
        }

        if (_storyFreeze == 0 && lvl >= storyFreeze)
        {
            _storyFreeze = 1;
            PlayerPrefs.SetInt(AchievmentEnum.storyFreeze.ToString(), 1);
            ShowAchievment(AchievmentEnum.storyFreeze);
            return;
        }

        if (_storySuper == 0 && lvl >= storySuper)
        {
            _storySuper = 1;
            PlayerPrefs.SetInt(AchievmentEnum.storySuper.ToString(), 1);
            ShowAchievment(AchievmentEnum.storySuper);
            return;
        }

        if (_storySpeed == 0 && lvl >= storySpeed)
        {
            _storySpeed = 1;
            PlayerPrefs.SetInt(AchievmentEnum.storySpeed.ToString(), 1);
            ShowAchievment(AchievmentEnum.storySpeed);
            return;
        }

        if (_storyMagnet == 0 && lvl >= storyMagnet)
        {
            _storyMagnet = 1;
            PlayerPrefs.SetInt(AchievmentEnum.storyMagnet.ToString(), 1);
            ShowAchievment(AchievmentEnum.storyMagnet);
            return;
        }

        if (_storyReflector == 0 && lvl >= storyReflector)
        {
            _storyReflector = 1;
            PlayerPrefs.SetInt(AchievmentEnum.storyReflector.ToString(), 1);
            ShowAchievment(AchievmentEnum.storyReflector);
            return;
        }

        if (_storyLaserBuilder == 0 && lvl >= storyLaserBuilder)
        {
            _storyLaserBuilder = 1;
            PlayerPrefs.SetInt(AchievmentEnum.storyLaserBuilder.ToString(), 1);
            ShowAchievment(AchievmentEnum.storyLaserBuilder);
            return;
        }

        if (_storyBatman == 0 && lvl >= storyBatman)
        {
            _storyBatman = 1;
            PlayerPrefs.SetInt(AchievmentEnum.storyBatman.ToString(), 1);
            ShowAchievment(AchievmentEnum.storyBatman);
            return;
        }

        if (_storyGhost == 0 && lvl >= storyGhost)
        {
            _storyGhost = 1;
            PlayerPrefs.SetInt(AchievmentEnum.storyGhost.ToString(), 1);
            ShowAchievment(AchievmentEnum.storyGhost);
            return;
        }

        if (_storyFirst35 == 0 && lvl >= storyFirst35)
        {
            _storyFirst35 = 1;
            PlayerPrefs.SetInt(AchievmentEnum.storyFirst35.ToString(), 1);
            ShowAchievment(AchievmentEnum.storyFirst35);
            return;
        }
        // Because of the else-if chain, only the lowest unearned tier is tested. With _lost at
        // 1200 and no tier earned, this call grants dead1 and the next call grants dead2.
        if (dead1 == 0)
        {
            if (_lost >= 500)
            {
                dead1 = 1;
                ShowAchievment(AchievmentEnum.dead1);
                return;
            }
        }
        else if (dead2 == 0)
        {
            if (_lost >= 1000)
            {
                dead2 = 1;
                ShowAchievment(AchievmentEnum.dead2);
                return;
            }
        }
        else if (dead3 == 0)
        {
            if (_lost >= 2000)
            {
                ShowAchievment(AchievmentEnum.dead3);
                dead3 = 1;
                return;
            }
        }


        // Laser tiers need 100, 300, 500 and then 1000 counted laser hits, and step up one tier
        // per call like the loss ladder.
        if (laserdead1 == 0)
        {
            if (_laserDead >= 100)
            {
                ShowAchievment(AchievmentEnum.laserdead1);
                laserdead1 = 1;
                return;
            }
        }
        else if (laserdead2 == 0)
        {
            if (_laserDead >= 300)
            {
                ShowAchievment(AchievmentEnum.laserdead2);
                laserdead2 = 1;
                return;
            }
        }
        else if (laserdead3 == 0)
        {
            if (_laserDead >= 500)
            {
                ShowAchievment(AchievmentEnum.laserdead3);
                laserdead3 = 1;
                return;
            }
        }
        else if (laserdead4 == 0)
        {
            if (_laserDead >= 1000)
            {
                ShowAchievment(AchievmentEnum.laserdead4);
                laserdead4 = 1;
                return;
            }
        }
        
        // Bomb tiers need 100 and then 1000 counted bomb hits, tested one tier at a time.
        if (bombdead1 == 0)
        {
            if (_bombDead >= 100)
            {
                bombdead1 = 1;
                ShowAchievment(AchievmentEnum.bombdead1);
                return;
            }
        }
        else if (bombdead2 == 0)
        {
            if (_bombDead >= 1000)
            {
                bombdead2 = 1;
                ShowAchievment(AchievmentEnum.bombdead2);
                return;
            }
        }
        // Jump tiers compare with >, so exactly 5000 jumps is not enough; the 5001st jump grants
        // jumps1.
        if (jumps1 == 0)
        {
            if (_jumps > 5000)
            {
                jumps1 = 1;
                ShowAchievment(AchievmentEnum.jumps1);
                return;
            }
        }
        else if (jumps2 == 0)
        {
            if (_jumps > 10000)
            {
                jumps2 = 1;
                ShowAchievment(AchievmentEnum.jumps2);
                return;
            }
        }
        else if (jumps3 == 0)
        {
            if (_jumps > 20000)
            {
                jumps3 = 1;
                ShowAchievment(AchievmentEnum.jumps3);
                return;
            }
        }
        else if (jumps4 == 0)
        {
            if (_jumps > 40000)
            {
                jumps4 = 1;
                ShowAchievment(AchievmentEnum.jumps4);
                return;
            }
        }

        // _pass10Levels reaches 10 on the tenth win in a row. The grant is reported under the
        // pass10Levels enum name, while the flag lives in the passLevels field.
        if (passLevels == 0)
        {
            if (_pass10Levels >= 10)
            {
                passLevels = 1;
                ShowAchievment(AchievmentEnum.pass10Levels);
                return;
            }
        }
        // Counters and tier flags are saved when this call granted nothing. A flag set above is
        // written on a later call that grants nothing, or when the level closes.
        SaveStat();
    }

    /// <summary>
    /// The _loaded check stops a component that is disabled before Start runs from writing zeros
    /// over saved progress.
    /// </summary>
    void OnDisable()
    {
        if (_loaded)
            SaveStat();
    }

    /// <summary>
    /// Progress is reported at 100 percent with no callback, so the result is not checked. The
    /// story asset is loaded from Resources at "Stories/" plus the enum name. When no such asset
    /// exists, the achievement is still reported but no panel opens.
    /// </summary>
    public void ShowAchievment(AchievmentEnum type)
    {
        Social.ReportProgress(type.ToString(), 100d, null);
        var storyData = Resources.Load("Stories/" + TypeToString(type)) as StoryData;
        if (storyData != null)
        {
            img.sprite = storyData.Story.Photo;
            name.text = storyData.Story.NameOfStory;
            hashtags.text = storyData.Story.HashTags;
            app.controller.ui.ShowPanel(storyPanel);
        }
    }

    /// <summary>
    /// Returns the enum name used as the story asset's file name. The same name serves as the
    /// achievement id and PlayerPrefs key elsewhere in the class.
    /// </summary>
    public static string TypeToString(AchievmentEnum type)
    {
        return type.ToString();
    }

    /// <summary>
    /// Writes the counters and tier flags. Story flags are not written here because each one is
    /// saved at the moment it is granted.
    /// </summary>
    void SaveStat()
    {
        PlayerPrefs.SetInt(_lostString, _lost);
        PlayerPrefs.SetInt(_bombDeadString, _bombDead);
        PlayerPrefs.SetInt(_laserDeadString, _laserDead);
        PlayerPrefs.SetInt(_jumpsString, _jumps);
        PlayerPrefs.SetInt(_payString, _pay);
        PlayerPrefs.SetInt(_passLevelsString, passLevels);
        PlayerPrefs.SetInt(AchievmentEnum.dead1.ToString(), dead1);
        PlayerPrefs.SetInt(AchievmentEnum.dead2.ToString(), dead2);
        PlayerPrefs.SetInt(AchievmentEnum.dead3.ToString(), dead3);
        PlayerPrefs.SetInt(AchievmentEnum.bombdead1.ToString(), bombdead1);
        PlayerPrefs.SetInt(AchievmentEnum.bombdead2.ToString(), bombdead2);
        PlayerPrefs.SetInt(AchievmentEnum.bombdead3.ToString(), bombdead3);
        PlayerPrefs.SetInt(AchievmentEnum.bombdead4.ToString(), bombdead4);
        PlayerPrefs.SetInt(AchievmentEnum.laserdead1.ToString(), laserdead1);
        PlayerPrefs.SetInt(AchievmentEnum.laserdead2.ToString(), laserdead2);
        PlayerPrefs.SetInt(AchievmentEnum.laserdead3.ToString(), laserdead3);
        PlayerPrefs.SetInt(AchievmentEnum.laserdead4.ToString(), laserdead4);
        PlayerPrefs.SetInt(AchievmentEnum.jumps1.ToString(), jumps1);
        PlayerPrefs.SetInt(AchievmentEnum.jumps2.ToString(), jumps2);
        PlayerPrefs.SetInt(AchievmentEnum.jumps3.ToString(), jumps3);
        PlayerPrefs.SetInt(AchievmentEnum.jumps4.ToString(), jumps4);
    }

    /// <summary>
    /// Always forwards to the Android share path.
    /// </summary>
    public void Share()
    {
        ShareAndroid();
    }

    /// <summary>
    /// Saves the story image as a PNG and hands it, along with a line of text naming the
    /// achievement, to whatever app the user picks through an ACTION_SEND intent. EncodeToPNG needs
    /// a readable texture. The file name is the local time to the second, so two shares within one
    /// second write to the same file.
    /// </summary>
    void ShareAndroid()
    {
        Texture2D tex = img.sprite.texture;
        byte[] dataToSave = tex.EncodeToPNG();
        string destination = Path.Combine(Application.persistentDataPath, DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
        File.WriteAllBytes(destination, dataToSave);

        AndroidJavaClass intentClassA = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClassA.GetStatic<string>("ACTION_SEND"));

        AndroidJavaClass uriClassA = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClassA.CallStatic<AndroidJavaObject>("parse", "file://" + destination);

        intentObject.Call<AndroidJavaObject>("putExtra", intentClassA.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClassA.GetStatic<string>("EXTRA_TEXT"),
            "I got an achievment «" + name.text + "» in ButtonsUp! Play with me! https://play.google.com/store/apps/details?id=com.talrodor.buttonsup");
        intentObject.Call<AndroidJavaObject>("setType", "image/png");

        // The intent is started from Unity's current activity.
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject curActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        curActivity.Call("startActivity", intentObject);
    }
}
