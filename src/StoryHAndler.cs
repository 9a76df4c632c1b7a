/*
 * Fills in the profile totals and runs a sideways strip of achievement stories built from four
 * pooled items. SortAchievments orders the achievements, Start fills the pool from the front of
 * that list, and after a finger lifts, the Check coroutine calls SpawNewStory. SpawNewStory
 * recycles the item at one end of the strip for the next or previous achievement and shifts the
 * content by WIDTH. currentMaxAchievment holds the index of the newest achievement in the pool,
 * and minItem and maxItem mark the pooled items at each end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Lean;
using UnityEngine.Events;
using I2.Loc;

public class StoryHAndler : MonoBehaviour
{
    [Header("Profile")]
    public Text totalTime;
    public Text totalJumps;

    [Header("Stories")]
    public RectTransform _rect;
    public GameObject storyPrefab;
    private const float WIDTH = 1000;
    private float totalDraggedPos;

    private int currentItem;
    private int maxItem;
    private int minItem;

    int sizeOfPool = 4;
    int currentMaxAchievment;

    private List<GameObject> stories;
    
    private List<AchievmentEnum> achievments;

    float time;
    bool swiping = false;
    public float deltaToNext;
    
    public NotificatorsManager notif;

    private bool fingerUp = false;

    void Start ()
    {
        TimeSpan ts = TimeSpan.FromSeconds(Constants.Instance.totalTimeInGame);
        // For 93784 seconds this reads "1d 02h 03m".
        totalTime.text = string.Format("{0:D1}d {1:D2}h {2:D2}m", ts.Days, ts.Hours, ts.Minutes);

        totalJumps.text = PlayerPrefs.GetInt(Achievments._jumpsString).ToString();

        achievments = new List<AchievmentEnum>();
        SortAchievments();
        stories = new List<GameObject>();

        for (int i = 0; i < sizeOfPool; i++)
        {
            GameObject g = Instantiate(storyPrefab, transform);
            g.transform.localScale = Vector3.one;
            stories.Add(g);
            // An achievement without a story is skipped for the next one.
            while (!SetStory(g, currentMaxAchievment++) && currentMaxAchievment < achievments.Count) { }
        }

        maxItem = sizeOfPool - 1;
        currentItem = 0;
        minItem = 0;
        // After the loop currentMaxAchievment is one past the last filled achievement (4 when none
        // was skipped); it is set back to that index.
        currentMaxAchievment--;
    }

    /// <summary>
    /// Unlocked achievements (pref 1) come first, then locked ones (pref 0, also what a missing key
    /// reads as), each group in enum order.
    /// </summary>
    private void SortAchievments()
    {
        foreach (AchievmentEnum a in Enum.GetValues(typeof(AchievmentEnum)))
        {
            if(PlayerPrefs.GetInt(a.ToString()) == 1)
            {
                achievments.Add(a);
            }
        }

        foreach (AchievmentEnum a in Enum.GetValues(typeof(AchievmentEnum)))
        {
            if (PlayerPrefs.GetInt(a.ToString()) == 0)
            {
                achievments.Add(a);
            }
        }
    }
    
    private bool SetStory(GameObject g, int index)
    {
        AchievmentEnum a = achievments[index];
            
        // Looks up the story by name under Resources/Stories; if there is none it returns false
        // and callers skip that achievement.
        StoryData d = Resources.Load("Stories/" + Achievments.TypeToString(a)) as StoryData;
        if (d == null)
            return false;

        bool unlocked = false;
        if(PlayerPrefs.GetInt(a.ToString()) == 1)
        {
            unlocked = true;
        }
        g.GetComponent<StoryItem>().Init(d , unlocked, d.Story.NameOfStory);
        return true;
    }

    IEnumerator Check()
    {
        float time = 0;
        while (fingerUp || time >= 7)
        {
            time += 0.05f;
            SpawNewStory();
            yield return new WaitForSeconds(0.05f);
        }

    }

    public void SpawNewStory()
    {
        // Gets the index of the item in view from the content offset: x = -2700 gives -(-2124 /
        // 1000), truncated to 2.
        currentItem = -(int)((_rect.anchoredPosition.x + 576) / WIDTH);

        // Near the end of the pool with achievements left, the oldest item moves to the end and
        // the content shifts back by one WIDTH so the view stays put; that item then gets the next
        // achievement that has a story.
        if (currentItem >= sizeOfPool - 1 && currentMaxAchievment < achievments.Count - 1)
        {
            Vector2 newPos = _rect.anchoredPosition;
            newPos.x += WIDTH;
            _rect.anchoredPosition = newPos;

            
            stories[minItem].transform.SetAsLastSibling();

            maxItem = minItem;
            minItem = (minItem + 1) % sizeOfPool;

            currentMaxAchievment++;
            while (!SetStory(stories[maxItem], currentMaxAchievment))
            {
                currentMaxAchievment++;
                if (currentMaxAchievment >= achievments.Count)
                    return;
            }
        }
        else if(currentItem < sizeOfPool - 2 && currentMaxAchievment - sizeOfPool >= 0)
        {

            Vector2 newPos = _rect.anchoredPosition;
            newPos.x -= WIDTH;
            _rect.anchoredPosition = newPos;

            
            stories[maxItem].transform.SetSiblingIndex(2);

            minItem = maxItem;
            // C# % keeps the sign, so minItem 0 gives -1, which is corrected to 3.
            maxItem = (minItem - 1) % sizeOfPool;

            if (maxItem < 0)
                maxItem = sizeOfPool - 1;

            while (!SetStory(stories[minItem], currentMaxAchievment - sizeOfPool))
            {
                currentMaxAchievment--;
                if (currentMaxAchievment - sizeOfPool < 0)
                    return;
            }

            currentMaxAchievment--;

        }
    }

    /// <summary>
    /// Started by name so that OnFingerDown can stop it by name.
    /// </summary>
    public void OnFingerUp(LeanFinger finger)
    {
        fingerUp = true;
        StartCoroutine("Check");
    }

    public void OnFingerDown(LeanFinger finger)
    {
        StopCoroutine("Check");
        fingerUp = false;
    }

    protected virtual void OnEnable()
    {
        LeanTouch.OnFingerUp += OnFingerUp;
        LeanTouch.OnFingerDown += OnFingerDown;
        fingerUp = false;
    }

    protected virtual void OnDisable()
    {
        LeanTouch.OnFingerUp -= OnFingerUp;
        LeanTouch.OnFingerDown -= OnFingerDown;
        fingerUp = false;
    }

    public void ShowVideoIntro()
    {
        Handheld.PlayFullScreenMovie("plus.mp4", Color.black, FullScreenMovieControlMode.Minimal);
    }
}
