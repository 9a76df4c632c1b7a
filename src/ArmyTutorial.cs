/*
 * Runs two guided tutorials on the army screen, choosing between them from PlayerPrefs keys and
 * Constants.Instance.maxLevel. Init starts the first tutorial itself, but for the second it only
 * sets flags, so SecondTutorial has to be started as a coroutine by other code. Each dialogue step
 * shows a text and waits until ClickNext is called. The second tutorial then follows the
 * QuestManager's current QuestItem through its _shown, _curQuantity and _waitingForClosing fields,
 * and finally waits for NewLevelAnimationEnded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArmyTutorial : MonoBehaviour
{
    [HideInInspector]public bool firstTutorial;
    [HideInInspector]public bool secondTutorial;
    [HideInInspector] public bool secondTutorialQuestPhase;
    
    /// <summary>
    /// PlayerPrefs keys for completion. The first tutorial counts as done once its key exists; the
    /// second counts as done once its key holds a non-zero value.
    /// </summary>
    public const string PP_FirstTutor = "ppFirstTutorial";
    public const string PP_SecTutor = "ppSecondTutorial";
    
    public SwypeCamera swypeCamera;
    /// <summary>
    /// Camera x the first tutorial snaps to before it swypes over to swypeXSpoody.
    /// </summary>
    public float posOfX1;
    public float swypeXSpoody;
    public GameObject mamkaBubbleSmall;
    public GameObject mamkaBubble;
    public GameObject spoodyBubble;
    public GameObject spoodyButton;
    public GameObject fingerOnMap;
    public GameObject mapButton;
    public GameObject sliderExp;
    public GameObject spoodyBubbleForQuest;
    public Text mamkaBubbleText;
    public Text spoodyBubbleText;
    
    /// <summary>
    /// Indices 0 to 5 are read, so the array needs at least six entries.
    /// </summary>
    public string[] armyTexts;

    private bool _waitingForClick;

    [HideInInspector]
    public bool questsAvailable = true;
    
    [Header("SecondTutorial")]
    public QuestManager questManager;    
    public GameObject handForButtons;
    public GameObject handForMapHelper;
    public Transform buttonWithQuest;
    public Transform buttonToFeed;
    
    [Header("Push PopUp")]
    public Transform parentOfPushPanel;
    public string pathToPushPanel;

    private bool newLevel;
    
    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a missing key, so a player with no PP_SecTutor key and
    /// maxLevel of 12 or more gets the second tutorial. The first-tutorial branch does not check
    /// the level.
    /// </summary>
    public void Init()
    {
        if (!PlayerPrefs.HasKey(PP_FirstTutor))
        {
            firstTutorial = true;
            questsAvailable = false;
            spoodyBubbleForQuest.SetActive(false);
            StartCoroutine(FirstTutorial());
        }
        else if (PlayerPrefs.GetInt(PP_SecTutor) == 0 && Constants.Instance.maxLevel >= 12)
        {
            spoodyBubbleForQuest.SetActive(false);
            secondTutorial = true;
            questsAvailable = true;
        }
        // Runs after either branch, so below level 12 quests end up unavailable even though the
        // flag defaults to true.
        if(Constants.Instance.maxLevel < 12)
        {
            questsAvailable = false;
        }
    }
    
    private IEnumerator FirstTutorial()
    {
        mamkaBubbleSmall.SetActive(false);
        mapButton.SetActive(false);
        sliderExp.SetActive(false);
        
        Vector3 pos;
        pos = swypeCamera.transform.position;
        pos.x = posOfX1;
        // Snapping the camera first makes the swype always start from the same x.
        swypeCamera.transform.position = pos;
        swypeCamera.SwypeToX(swypeXSpoody,6);
        while (swypeCamera.swyping)
        {
            yield return null;
        }

        mamkaBubble.SetActive(true);
        yield return StartCoroutine(SetTextAndWait(mamkaBubbleText, armyTexts[0]));
        mamkaBubble.SetActive(false);
        spoodyBubble.SetActive(true);
        yield return StartCoroutine(SetTextAndWait(spoodyBubbleText, armyTexts[1]));
        // The button hides only after the player clicks through the second text.
        spoodyButton.SetActive(false);

        // The tutorial is saved as done before its last text. That text stays on screen without
        // waiting for a click, and the finger points the player at the map.
        PlayerPrefs.SetInt(PP_FirstTutor,1);
        
        spoodyBubbleText.text = armyTexts[2];
        mapButton.SetActive(true);
        fingerOnMap.SetActive(true);
    }

    public IEnumerator SecondTutorial()
    {
        mapButton.SetActive(false);
        sliderExp.SetActive(false);
        
        Vector3 pos;
        pos = swypeCamera.transform.position;
        pos.x = swypeXSpoody;
        swypeCamera.transform.position = pos;
        
        spoodyBubble.SetActive(true);
        // Three texts in a row; each one needs its own ClickNext.
        yield return StartCoroutine(SetTextAndWait(spoodyBubbleText, armyTexts[3]));
        yield return StartCoroutine(SetTextAndWait(spoodyBubbleText, armyTexts[4]));
        yield return StartCoroutine(SetTextAndWait(spoodyBubbleText, armyTexts[5]));
        spoodyBubble.SetActive(false);
        
        secondTutorialQuestPhase = true;
        
        questManager.InitFirstQuestForTutorial();
        sliderExp.SetActive(true);
        
        QuestItem curQ = questManager.curQuest;
        // Marked dontMove so the button the hand points at stays in place while the camera swypes
        // to its x.
        curQ.ButtonInArmy.GetComponent<ButtonInArmy>().dontMove = true;
        swypeCamera.SwypeToX(curQ.ButtonInArmy.position.x,2);
        handForButtons.SetActive(true);
        handForButtons.transform.position = curQ.ButtonInArmy.position;
        // Translate with no Space argument works in the hand's local space, so the hand sits 0.3
        // right and 0.3 down of the button.
        handForButtons.transform.Translate(new Vector3(0.3f,-0.3f));
        while (!curQ._shown)
        {
            yield return null;
        }
        handForButtons.SetActive(false);

        int curQuantityInTutor = curQ._curQuantity;
        float timer = 0;

        // Gives the player up to 3 seconds to finish the quest unaided. At 60 fps that is about
        // 180 frames, and the loop ends early if the quantity reaches 0.
        while (timer < 3 && curQ._curQuantity > 0)
        {
            timer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        
        if(curQ._curQuantity>0)
        {
            // One clone of the hand per quest button. Index i in hands matches curQ.buttons[i],
            // and the loop below relies on that.
            List<GameObject> hands = new List<GameObject>();
            foreach (var button in curQ.buttons)
            {
                GameObject go = Instantiate(handForButtons, handForButtons.transform.parent);
                go.SetActive(true);
                go.transform.position = button.transform.position;
                go.transform.Translate(new Vector3(0.3f,-0.3f));
                hands.Add(go);
            }

            while (curQ._curQuantity > 0)
            {
                // The buttons are rechecked only when the quantity changes, and the hand is
                // removed from each one that is no longer hungry.
                if (curQuantityInTutor != curQ._curQuantity)
                {
                    curQuantityInTutor = curQ._curQuantity;
                    for (int i = 0; i < curQ.buttons.Count; i++)
                    {
                        if (!curQ.buttons[i].isHungry)
                        {
                            Destroy(hands[i]);
                        }
                    }
                }
                yield return null;
            }
            
            foreach (var hand in hands)
            {
                // Hands destroyed in the loop above compare equal to null, so only the remaining
                // ones are destroyed here.
                if (hand != null)
                {
                    Destroy(hand);
                }
            }
        }
        
        List<ButtonInArmy> hungryButtons = new List<ButtonInArmy>();
        foreach (var button in curQ.buttons)
        {
            hungryButtons.Add(button);
        }
        
        // Stays visible until the quest stops waiting to close, unless DisableHandForHelper hides
        // it sooner.
        handForMapHelper.SetActive(true);

        while (curQ._waitingForClosing)
        {
            yield return null;
        }

        handForMapHelper.SetActive(false);

        // Reset here so that only a NewLevelAnimationEnded call made after this point ends the
        // wait.
        newLevel = false;
        while (!newLevel)
        {
            yield return null;
        }

        ShowAskForPushPopUp();
        
        PlayerPrefs.SetInt(PP_SecTutor,1);
        PlayerPrefs.SetInt("showShopTutor",1);
        
        // secondTutorial is cleared before questManager.Init is called, and
        // secondTutorialQuestPhase only after it.
        secondTutorial = false;

        questManager.Init();

        secondTutorialQuestPhase = false;

        spoodyBubbleForQuest.SetActive(true);
        mapButton.SetActive(true);
    }

    public void DisableHandForHelper()
    {
        handForMapHelper.SetActive(false);
    }

    /// <summary>
    /// Turns literal backslash-n pairs from the texts into real line breaks. The flag is reset
    /// after the 0.05 s delay, so any click that arrives before or during the delay is discarded
    /// rather than skipping the new text.
    /// </summary>
    private IEnumerator SetTextAndWait(Text text, string s)
    {
        s = s.Replace("\\n","\n");
        text.text = s;
        yield return new WaitForSeconds(0.05f);
        _waitingForClick = false;
        while (!_waitingForClick)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Matters only while SetTextAndWait is waiting; otherwise the flag is reset before the next
    /// wait starts.
    /// </summary>
    public void ClickNext()
    {
        if (!_waitingForClick)
        {
            _waitingForClick = true;
        }
    }

    public void NewLevelAnimationEnded()
    {
        newLevel = true;
    }

    /// <summary>
    /// Loads the prefab from Resources by path and opens it through its Animator bool "Open".
    /// PushButton closes a panel by setting that same bool to false.
    /// </summary>
    private void ShowAskForPushPopUp()
    {
        GameObject pushPopUp = Resources.Load(pathToPushPanel) as GameObject;
        GameObject go = Instantiate(pushPopUp, parentOfPushPanel);
        go.GetComponent<Animator>().SetBool("Open",true);
    }
    
}
