/*
 * Drives the in-level tutorial. It reacts to game notifications (level start, attempt start, loss,
 * landing, win and boost use) by showing hint bubbles and arrows, and it unlocks the rewind, slow
 * and eraser boosts one at a time. Unlock and reward flags are read from PlayerPrefs on the first
 * level start and kept in fields. Each boost tutorial is a ShowBoostText coroutine: it pauses the
 * game, pages through texts on bubble clicks, then waits until a boost-use notification sets
 * boostClicked. A polling coroutine, CheckFirstTutors, runs while levelPlaying is true and picks
 * hints from the level number, the loss count and the dot's turns. Arrow hints are tracked by a
 * showArrow code, which lets the start and lost handlers replay or hide the same arrow.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Object = UnityEngine.Object;

/// <summary>
/// Receives all of its input through OnNotification and reads the current level, circle and item
/// container from app.model.
/// </summary>
public class TutorialNorm : thelab.mvc.Controller<TeldefenApp>
{

    public string rewIconPath;

    public string slowIconPath;

    public string erasIconPath;

    public Animator boostReward;
    public Image boostIcon;

    //--Locked
    public Image BlockPanel,
        BlockEnergy,
        BlockSettings,
        BlockRewind,
        BlockSlow,
        BlockEraser;

    public Sprite RewIcon;
    public Sprite SlowIcon;
    public Sprite EraserIcon;
    public GameObject FadeLockBg;
    /// <summary>
    /// Lock overlays on the boost buttons; shown at level start while a boost is locked and removed
    /// by ShowBoostText.
    /// </summary>
    public GameObject lockRewind, lockSlow, lockEraser;
    /// <summary>
    /// Boost button bubbles; hidden while their boost is locked and at the start of a boost
    /// tutorial.
    /// </summary>
    public GameObject bubbleR, bubbleS, bubbleE;
    public Text textTutorial;
    /// <summary>
    /// Text sets for the hints. The jump and stars sets are read only at index 0. The boost sets
    /// are paged by ShowBoostText, which passes every entry but the last through
    /// ScriptLocalization.
    /// </summary>
    public string[] tutorJump,
        tutorJumpOnButton,
        tutorStars,
        tutorBoostRewind,
        tutorBoostFrost,
        tutorBoostEraser;

    /// <summary>
    /// Arrow hints whose children are faded in by AnimateArrow and out by HideArrow. The number in
    /// a name does not always match the level it is shown on, e.g. arrowLevel19 appears on level 7.
    /// </summary>
    public GameObject
        arrowLevel1,
        arrowLevel2,
        arrowLevel3,
        arrowLevel11,
        arrowLevel12,
        arrowLevel13,
        arrowLevel14,
        arrowLevel15,
        arrowLevel19,
        arrowLevel25;


    public Image ArrowBoost;

    /// <summary>
    /// Losses on the current level; start_new_level resets it to 0.
    /// </summary>
    private int _numberOfLost;
    private int levelN;
    private bool _wasClicked;
    private bool _textShow;

    /// <summary>
    /// In-memory copies of the PlayerPrefs flags. An unlock flag becomes true only when its boost
    /// tutorial finishes, while its PlayerPrefs key is written as the tutorial starts.
    /// </summary>
    private bool _rewindUnlocked;
    private bool _rewindReward;
    private bool _slowUnlocked;
    private bool _slowReward;
    private bool _eraserUnlocked;
    private bool _eraserReward;


    /// <summary>
    /// PlayerPrefs keys; a stored value of 1 means the flag is set.
    /// </summary>
    private const string REWINDUNLOCKED = "rewindUnlocked";
    private const string REWINDREWARD = "rewindReward";
    private const string SLOWUNLOCKED = "slowUnlocked";
    private const string SLOWREWARD = "slowReward";
    private const string ERASERUNLOCKED = "eraserUnlocked";
    private const string ERASERREWARD = "eraserReward";

    private bool _groundOnExactCircle;
    /// <summary>
    /// Landings counted during the current attempt while rewind is locked; reset on each start.
    /// </summary>
    private int _groundCounter;

    /// <summary>
    /// Set by the boost-use handlers to end the final wait in ShowBoostText; cleared when that
    /// tutorial begins.
    /// </summary>
    private bool boostClicked;
    /// <summary>
    /// Keeps CheckFirstTutors looping; cleared on a win and on levels above 25.
    /// </summary>
    private bool levelPlaying;
    /// <summary>
    /// Which text CheckFirstTutors last showed: 1 jump, 2 jump on button, 3 stars, 0 after a win.
    /// </summary>
    private int showText;
    /// <summary>
    /// Arrow code set by ShowTutorText and read by the start and lost handlers; 0 means no arrow is
    /// replayed.
    /// </summary>
    private int showArrow;

    public UIController uiController;
    /// <summary>
    /// Paused when a boost tutorial opens and resumed at its end, except after the eraser tutorial.
    /// </summary>
    public ControllerTeldefen controllerTeldefen;
    public Blur blurForObjects;
    public GameObject fadeBg;
    /// <summary>
    /// Pointer hands over the rewind, slow and eraser buttons, shown while their boost is being
    /// taught.
    /// </summary>
    public GameObject handR, handS, handE;
    public GameObject ButtonNext;
    /// <summary>
    /// Hint bubble placed by SetBubble next to the circle named Bubble.
    /// </summary>
    public RectTransform bubble;


    //Bubbles text
    public RectTransform bubbleBoost;
    public Text bubbleText;
    public Text bubbleTextBoost;

    /// <summary>
    /// Loads the flags from PlayerPrefs. A missing key reads as 0, so everything starts locked. A
    /// reward flag is read only when its unlock flag is 1. Once all three rewards have been given,
    /// the component disables itself.
    /// </summary>
    private void Init()
    {
        if (PlayerPrefs.GetInt(REWINDUNLOCKED) == 1)
        {
            _rewindUnlocked = true;
            if (PlayerPrefs.GetInt(REWINDREWARD) == 1)
                _rewindReward = true;
        }

        if (PlayerPrefs.GetInt(SLOWUNLOCKED) == 1)
        {
            _slowUnlocked = true;
            if (PlayerPrefs.GetInt(SLOWREWARD) == 1)
                _slowReward = true;
        }

        if (PlayerPrefs.GetInt(ERASERUNLOCKED) == 1)
        {
            _eraserUnlocked = true;
            if (PlayerPrefs.GetInt(ERASERREWARD) == 1)
                _eraserReward = true;
        }

        if (_rewindReward && _slowReward && _eraserReward)
            enabled = false;
    }

    /// <summary>
    /// Shown while ShowBoostText pages through its texts and hidden once the last text is up.
    /// </summary>
    public GameObject bubbleNextButton;
    public GameObject BubbleGotItButton;


    //--------Army--------

    [Header("ArmyTutorial")]
    public GameObject FadeBgArmy;

    [Header("ArmyTutorial")]
    public GameObject HandArmy;

    /// <summary>
    /// Made non-interactable by ArmyTutorial.
    /// </summary>
    public Button NextButton;
    public GameObject ArmyButton;
    public GameObject ArmyTutorButton;
    /// <summary>
    /// Guards Init so the PlayerPrefs flags are read only once.
    /// </summary>
    private bool _init;

    //--------Army--------

    public override void OnNotification(string p_event, Object p_target, params object[] p_data)
    {
        switch (p_event)
        {

            // Runs on each level load. It resets per-level state, puts lock overlays on boosts
            // that are still locked, grants at most one pending reward and starts hint polling.
            case "start_new_level":
                bubble.gameObject.SetActive(false);


                // Later starts reuse the in-memory flags, which the tutorials and rewards update
                // together with PlayerPrefs.
                if (!_init)
                {
                    _init = true;
                    Init();
                }

                // handS can still be active from the landing handler on level SLOW_TUTOR_SHOW
                // (11).
                if (Constants.Instance.currentLevel == 12)
                {
                    handS.SetActive(false);
                }

                ArmyButton.SetActive(true);
                ArmyTutorButton.SetActive(false);

                levelN = app.model.currrentNumberOfLevel;
                _numberOfLost = 0;
                // All three bubbles are shown first, then each locked boost gets its lock overlay
                // and loses its bubble.
                bubbleE.SetActive(true);
                bubbleR.SetActive(true);
                bubbleS.SetActive(true);
                if (!_rewindUnlocked)
                {
                    lockRewind.SetActive(true);
                    bubbleR.SetActive(false);
                }

                if (!_slowUnlocked)
                {
                    lockSlow.SetActive(true);
                    bubbleS.SetActive(false);
                }

                if (!_eraserUnlocked)
                {
                    lockEraser.SetActive(true);
                    bubbleE.SetActive(false);
                }

                // The else-if chain grants at most one reward per level start. The rewind reward
                // fires on the first start after rewind is unlocked, on any level. The slow and
                // eraser rewards wait for levels 12 and 17. Each flag is stored before ShowReward,
                // so the reward is not granted twice.
                if (_rewindUnlocked && !_rewindReward)
                {
                    _rewindReward = true;
                    PlayerPrefs.SetInt(REWINDREWARD, 1);
                    ShowReward(0);
                }
                else if (levelN == 12 && !_slowReward)
                {
                    _slowReward = true;
                    PlayerPrefs.SetInt(SLOWREWARD, 1);
                    ShowReward(1);
                }
                else if (levelN == 17 && !_eraserReward)
                {
                    _eraserReward = true;
                    PlayerPrefs.SetInt(ERASERREWARD, 1);
                    ShowReward(2);
                }

                // Polling runs only on levels up to 25. Beyond that, levelPlaying stays false,
                // which stops any CheckFirstTutors loop.
                if (levelN <= 25)
                {
                    if (!levelPlaying)
                        levelPlaying = true;
                    StartCoroutine(CheckFirstTutors());
                }
                else
                {
                    levelPlaying = false;
                }

                break;


            // On each new attempt, the arrow for the current tutorial is replayed. The keys are
            // showArrow codes set by ShowTutorText, not level numbers. For example, 15 means
            // arrowLevel11, 7 means arrowLevel19 and 24 means arrowLevel25.
            case "start":
                // Code 16 is matched through ERASER_TUTOR_SHOW; ShowTutorText(15) sets it, so it
                // replays arrowLevel15.
                if (showArrow == 1)
                {
                    StartCoroutine("AnimateArrow", arrowLevel1);
                }
                else if (showArrow == 2)
                {
                    StartCoroutine("AnimateArrow", arrowLevel2);
                }
                else if (showArrow == 3)
                {
                    StartCoroutine("AnimateArrow", arrowLevel3);
                }
                else if (showArrow == 7)
                {
                    StartCoroutine("AnimateArrow", arrowLevel19);
                }
                else if (showArrow == 15)
                {
                    StartCoroutine("AnimateArrow", arrowLevel11);
                }
                else if (showArrow == ERASER_TUTOR_SHOW)
                {
                    StartCoroutine("AnimateArrow", arrowLevel15);
                }
                else if (showArrow == 24)
                {
                    StartCoroutine("AnimateArrow", arrowLevel25);
                }

                // The rewind tutorial triggers here only after at least one loss. It uses the
                // landings from the previous attempt, because _groundCounter is reset only after
                // this check. Levels 4, 5 and 13 need two or more landings; levels 7, 17 and 19
                // need three or more. E.g. on level 7, three landings and then a loss trigger it
                // on the next start.
                if (!_rewindUnlocked && _numberOfLost > 0)
                {
                    if (levelN >= REWIND_TUTOR_SHOW && levelN < 6)
                    {
                        if (_groundCounter > 1)
                        {
                            // Renaming the current circle lets SetBubbleBoost find it by name and
                            // anchor the boost bubble to it.
                            app.model.currentCircle.name = "Bubble";
                            StartCoroutine(ShowBoostText(tutorBoostRewind, 1));
                            PlayerPrefs.SetInt(REWINDUNLOCKED, 1);
                        }
                    }
                    else if (levelN == 7)
                    {
                        if (_groundCounter > 2)
                        {
                            app.model.currentCircle.name = "Bubble";
                            StartCoroutine(ShowBoostText(tutorBoostRewind, 1));
                            PlayerPrefs.SetInt(REWINDUNLOCKED, 1);
                        }
                    } 
                    else if (levelN == 13)
                    {
                        if (_groundCounter > 1)
                        {
                            app.model.currentCircle.name = "Bubble";
                            StartCoroutine(ShowBoostText(tutorBoostRewind, 1));
                            PlayerPrefs.SetInt(REWINDUNLOCKED, 1);
                        }
                    }
                    else if (levelN == 17)
                    {
                        if (_groundCounter > 2)
                        {
                            app.model.currentCircle.name = "Bubble";
                            StartCoroutine(ShowBoostText(tutorBoostRewind, 1));
                            PlayerPrefs.SetInt(REWINDUNLOCKED, 1);
                        }
                    }
                    else if (levelN == 19)
                    {
                        if (_groundCounter > 2)
                        {
                            app.model.currentCircle.name = "Bubble";
                            StartCoroutine(ShowBoostText(tutorBoostRewind, 1));
                            PlayerPrefs.SetInt(REWINDUNLOCKED, 1);
                        }
                    }
                }

                // Cleared on every attempt start so that each attempt counts its own landings.
                _groundCounter = 0;
                break;


            case "lost":
                _numberOfLost++;
                // On levels 1 and 2 the tutorial text becomes invisible at once, then fades back
                // in after 0.6 s over 0.35 s.
                if (levelN <= 2)
                {
                    DOTween.Sequence()
                        .Append(textTutorial.DOFade(0, 0))
                        .AppendInterval(0.6f)
                        .Append(textTutorial.DOFade(1, 0.35f));
                }

                // Hides the arrow for the current code but keeps the code, so the next start
                // replays the arrow.
                if (showArrow == 1)
                {
                    StartCoroutine(HideArrow(arrowLevel1));
                }
                else if (showArrow == 2)
                {
                    StartCoroutine(HideArrow(arrowLevel2));
                }
                else if (showArrow == 3)
                {
                    StartCoroutine(HideArrow(arrowLevel3));
                }
                else if (showArrow == 7)
                {
                    StartCoroutine(HideArrow(arrowLevel19));
                }
                else if (showArrow == 15)
                {
                    StartCoroutine(HideArrow(arrowLevel11));
                }
                else if (showArrow == ERASER_TUTOR_SHOW)
                {
                    StartCoroutine(HideArrow(arrowLevel15));
                }
                else if (showArrow == 24)
                {
                    StartCoroutine(HideArrow(arrowLevel25));
                }

                break;


            case "ground":
                // Landings are counted only while rewind is locked and from level
                // REWIND_TUTOR_SHOW (4) on. On level 21 the rewind tutorial starts during the
                // attempt at the sixth landing, with no loss needed.
                if (!_rewindUnlocked)
                {
                    if (levelN >= REWIND_TUTOR_SHOW)
                    {
                        _groundCounter++;
                        if(levelN == 21)
                        {
                            if(_groundCounter >= 6)
                            {
                                app.model.currentCircle.name = "Bubble";
                                StartCoroutine(ShowBoostText(tutorBoostRewind, 1));
                                PlayerPrefs.SetInt(REWINDUNLOCKED, 1);
                            }
                        }
                    }
                }

                // On level SLOW_TUTOR_SHOW (11) the frost tutorial starts when the landed-on
                // object, passed as p_data[0], is named Bubble. The cast requires that argument to
                // be a GameObject.
                if (levelN == SLOW_TUTOR_SHOW)
                {


                    if (!_slowUnlocked)
                    {
                        string s = ((GameObject)p_data[0]).name;
                        if (s == "Bubble")
                        {
                            StartCoroutine(ShowBoostText(tutorBoostFrost, 2));
                            PlayerPrefs.SetInt(SLOWUNLOCKED, 1);
                        }
                    }

                    // With only one circle left in the level, the slow-boost hand is shown.
                    if (app.controller._numberOfCirclesInLevel == 1)

                        handS.SetActive(true);
                }
                else if (levelN == ERASER_TUTOR_SHOW && !_eraserUnlocked &&
                         app.controller._numberOfCirclesInLevel == 1)
                {
                    // On level ERASER_TUTOR_SHOW (16) the eraser tutorial starts once one circle
                    // remains. The rename lets SetBubbleBoost anchor to that circle.
                    app.model.currentCircle.name = "Bubble";

                    StartCoroutine(ShowBoostText(tutorBoostEraser, 3));
                    PlayerPrefs.SetInt(ERASERUNLOCKED, 1);


                }


                break;


            case "win":
                // A win stops polling through levelPlaying and clears showText so the next level
                // shows its texts again. Arrows here are chosen by level number, not by showArrow
                // code: level 7 hides arrowLevel19, level 15 hides arrowLevel11, level 16 hides
                // arrowLevel15 and level 24 hides arrowLevel25. For those levels showArrow returns
                // to 0, so start no longer replays the arrow.
                bubble.gameObject.SetActive(false);
                textTutorial.gameObject.SetActive(false);
                showText = 0;
                levelPlaying = false;
                if (levelN == 1)
                {
                    StartCoroutine(HideArrow(arrowLevel1));
                    showArrow = 0;
                }
                else if (levelN == 2)
                {
                    StartCoroutine(HideArrow(arrowLevel2));
                    showArrow = 0;
                }
                else if (levelN == 3)
                {
                    StartCoroutine(HideArrow(arrowLevel3));
                    showArrow = 0;
                }
                else if (levelN == 7)
                {
                    StartCoroutine(HideArrow(arrowLevel19));
                    showArrow = 0;
                }
                else if (levelN == 15)
                {
                    StartCoroutine(HideArrow(arrowLevel11));
                    showArrow = 0;
                }
                else if (levelN == ERASER_TUTOR_SHOW)
                {
                    StartCoroutine(HideArrow(arrowLevel15));
                    showArrow = 0;
                }
                else if (levelN == 24)
                {
                    StartCoroutine(HideArrow(arrowLevel25));
                    showArrow = 0;
                }

                // Winning level 12 opens the army tutorial.
                if (levelN == 12)
                {
                    StartCoroutine(ArmyTutorial());
                }

                break;

            case "rewindStart":
                // While rewind is locked, using it grants one charge and sets boostClicked, which
                // ends the final wait in ShowBoostText.
                if (!_rewindUnlocked)
                {
                    Constants.Instance.ChangeRewindBoost(1);
                    boostClicked = true;
                }

                break;
            case "slowStart":
                // Same as the rewind case, for the slow boost.
                if (!_slowUnlocked)
                {
                    Constants.Instance.ChangeSlowBoost(1);
                    boostClicked = true;
                }

                break;

            case "EraserBoostButtonClicked":
                // Only releases the wait; the eraser's charge is granted inside ShowBoostText
                // before that wait.
                if (!_eraserUnlocked)
                    boostClicked = true;
                break;

        }
    }

    public void OnClick()
    {
        // A click is recorded only while _textShow is set, which ShowBoostText turns on.
        if (_textShow)
        {
            _wasClicked = true;
        }
    }

    private void ResetText()
    {
        // The alpha goes to 0 before the text is activated, so it appears from transparent and
        // then fades in over 1 s.
        textTutorial.DOFade(0f, 0f);
        textTutorial.gameObject.SetActive(true);
        textTutorial.DOFade(1f, 1f);
    }

    /// <summary>
    /// Set by either boost bubble button; ShowBoostText clears it before each page and waits for
    /// it.
    /// </summary>
    private bool _wasClickedBoost;

    /// <summary>
    /// Both bubble buttons set the same flag, which advances ShowBoostText to its next page.
    /// </summary>
    public void BoostBubbleClicked()
    {
        _wasClickedBoost = true;
    }

    public void BoostBubbleNextClicked()
    {
        _wasClickedBoost = true;
    }

    /// <summary>
    /// Runs one boost tutorial: type 1 is rewind, 2 slow, 3 eraser. It pauses the game and blocks
    /// the boost, settings and energy buttons, then pages through texts. Next it unblocks the
    /// taught boost and waits for that boost to be used before restoring the UI. texts needs at
    /// least one entry, because the last one is read at index Length - 1.
    /// </summary>
    private IEnumerator ShowBoostText(string[] texts, int type)
    {
        bubbleS.SetActive(false);
        bubbleR.SetActive(false);
        bubbleE.SetActive(false);
        BlockRewind.gameObject.SetActive(true);
        BlockSlow.gameObject.SetActive(true);
        BlockEraser.gameObject.SetActive(true);
        BlockSettings.gameObject.SetActive(true);
        BlockEnergy.gameObject.SetActive(true);
        fadeBg.SetActive(true);
        controllerTeldefen.Pause();
        _textShow = true;

        bubbleNextButton.SetActive(true);
        SetBubbleBoost(type);

        ResetText();
        boostClicked = false;

        // Each entry but the last is localized and shown until a bubble click sets
        // _wasClickedBoost. With three entries, two clicks come before the third appears.
        for (int i = 0; i < texts.Length - 1; i++)
        {
            bubbleTextBoost.text = I2.Loc.ScriptLocalization.Get(texts[i]);

            _wasClickedBoost = false;
            while (!_wasClickedBoost)
            {
                yield return null;
            }
        }

        // The last entry is assigned as it is, without ScriptLocalization.
        bubbleTextBoost.text = texts[texts.Length - 1];


        // Only the taught boost loses its block and lock, so it is the one boost button the player
        // can press.
        if (type == 1)
        {
            BlockRewind.gameObject.SetActive(false);
            lockRewind.SetActive(false);
        }
        else if (type == 2)
        {
            BlockSlow.gameObject.SetActive(false);
            lockSlow.SetActive(false);
        }

        else if (type == 3)
        {
            BlockEraser.gameObject.SetActive(false);
            lockEraser.SetActive(false);
            // The eraser's only charge is granted here, because the EraserBoostButtonClicked
            // handler grants none.
            Constants.Instance.ChangeEraserBoost(1);
        }


        if (type == 1)
            handR.SetActive(true);
        else if (type == 2)
            handS.SetActive(true);
        else if (type == 3)
            handE.SetActive(true);

        ButtonNext.SetActive(false);
        bubbleNextButton.SetActive(false);


        // boostClicked is set by the rewindStart, slowStart or EraserBoostButtonClicked handlers,
        // and only while the in-memory unlocked flag is false. That is why the flag is set after
        // this loop; setting it earlier would leave this wait with no way out.
        while (!boostClicked)
        {
            yield return null;
        }

        bubbleBoost.gameObject.SetActive(false);
        textTutorial.gameObject.SetActive(false);


        if (type == 1)
        {
            // Rewind gets a second charge here, on top of the one the rewindStart handler granted.
            Constants.Instance.ChangeRewindBoost(1);
            handR.SetActive(false);
            bubbleS.SetActive(true);
            bubbleE.SetActive(true);
        }
        else if (type == 2)
        {
            handS.SetActive(false);
        }
        else if (type == 3)
        {
            bubbleS.SetActive(true);
            handE.SetActive(false);
        }


        if (type == 1)
            _rewindUnlocked = true;
        else if (type == 2)
            _slowUnlocked = true;
        else if (type == 3)
            _eraserUnlocked = true;

        BlockSlow.gameObject.SetActive(false);
        BlockRewind.gameObject.SetActive(false);
        BlockEraser.gameObject.SetActive(false);
        BlockSettings.gameObject.SetActive(false);
        BlockEnergy.gameObject.SetActive(false);
        fadeBg.SetActive(false);

        // The game stays paused after the eraser tutorial; the other two resume it.
        if (type != 3)
            controllerTeldefen.UnPause();
    }

    /// <summary>
    /// Polls every 0.1 s while levelPlaying is true, choosing hints from levelN, the loss count and
    /// the dot's full turns. showText records which text is up, so each text is shown once per
    /// state rather than on every tick.
    /// </summary>
    private IEnumerator CheckFirstTutors()
    {
        int rotates = 0;
        while (levelPlaying)
        {
            // The cast binds before the division, so this counts whole turns: an angle of 719.5
            // gives 719 / 360 = 1.
            rotates = (int) app.model.TotalAngleOfDot / 360;

            switch (levelN)
            {
                case 1:
                    {
                        // Level 1 shows the jump hint right away, since rotates >= 0 holds for any
                        // angle above -360. After the first loss it switches to the button hint.
                        if (_numberOfLost < 1)
                        {
                            if (rotates >= 0)
                            {
                                if (showText != 1)
                                {
                                    showText = 1;
                                    ShowTutorText(1);
                                    ShowTutorText(5);
                                }
                            }
                        }
                        else if (_numberOfLost > 0 || rotates >= 1)
                        {
                            if (showText != 2)
                            {
                                showText = 2;
                                ShowTutorText(2);
                                ShowTutorText(5);
                            }
                        }

                        break;
                    }
                case 2:
                    {
                        // Level 2 shows the jump hint after one full turn with at most one loss.
                        // It shows the button hint after a second loss.
                        if (_numberOfLost <= 1)
                        {
                            if (rotates >= 1)
                            {
                                if (showText != 1)
                                {
                                    showText = 1;
                                    ShowTutorText(1);
                                    ShowTutorText(6);
                                }
                            }
                        }
                        else if (_numberOfLost > 1 || rotates >= 1)
                        {
                            if (showText != 2)
                            {
                                showText = 2;
                                ShowTutorText(2);
                                ShowTutorText(6);
                            }
                        }

                        break;
                    }
                case 3:
                    {
                        if (_numberOfLost > 0 && showText != 4)
                        {
                            ShowTutorText(7);
                        }

                        break;
                    }
                case 7:
                {
                    if(_numberOfLost > 5)
                    {
                        ShowTutorText(19);
                    }
                    break;
                }
                // SLOW_TUTOR_SHOW (11) is used here as a ShowTutorText type, which shows
                // arrowLevel11 and sets showArrow to 15.
                case 15:
                    {
                        if (_numberOfLost > 5)
                        {
                            ShowTutorText(SLOW_TUTOR_SHOW);
                        }

                        break;
                    }
                case 16:
                    {
                        if (_numberOfLost > 7)
                        {
                            ShowTutorText(15);
                        }

                        break;
                    }
                case 24:
                    {
                        if (_numberOfLost > 7)
                        {
                            ShowTutorText(25);
                        }

                        break;
                    }
            }

            // Above level 3 the stars text is shown once per level, after the level's own case on
            // the same tick.
            if (levelN > 3 && showText != 3)
            {
                ShowTutorText(3);
                showText = 3;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Places the boost bubble next to the last child of the level item container named Bubble, or
    /// next to this object if there is none. The bubble is parented to that circle to set its
    /// anchored y to 12, then moved to the container. SetParent keeps the world position by
    /// default, so the placement relative to the circle survives the move. For the eraser and on
    /// level 20, the first child is hidden and the bubble is placed at (1, 5) in container space.
    /// </summary>
    private void SetBubbleBoost(int type)
    {
        bubbleBoost.gameObject.SetActive(true);
        var circleBubble = transform;

        for (int i = 0, count = app.model.currentLevelItemsObject.transform.childCount; i < count; i++)
        {
            if (app.model.currentLevelItemsObject.transform.GetChild(i).name == "Bubble")
            {
                circleBubble = app.model.currentLevelItemsObject.transform.GetChild(i).transform;
            }
        }

        bubbleBoost.transform.SetParent(circleBubble);
        bubbleBoost.anchoredPosition = new Vector2(bubbleBoost.anchoredPosition.x, 12f);

        bubbleBoost.transform.SetParent(app.model.currentLevelItemsObject.transform);
        if (type == 3 || levelN == 20)
        {
            bubbleBoost.GetChild(0).gameObject.SetActive(false);
            bubbleBoost.anchoredPosition = new Vector2(1f, 5f);
        }
        else
        {
            bubbleBoost.GetChild(0).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Uses the same anchoring as SetBubbleBoost, with offset (3.65, 8.5), plus a pop-in. The first
    /// child is shrunk to zero, then after 0.5 s it grows to 1.2 times its former scale over 0.8 s
    /// and settles back over 0.4 s.
    /// </summary>
    private void SetBubble()
    {
        bubble.gameObject.SetActive(true);
        var scale = bubble.GetChild(0).localScale;
        bubble.GetChild(0).localScale = Vector3.zero;

        DOTween.Sequence()
                .AppendInterval(0.5f)
                .Append(bubble.GetChild(0).DOScale(scale * 1.2f, 0.8f))
                .Append(bubble.GetChild(0).DOScale(scale, 0.4f))
            ;

        var circleBubble = transform;

        for (int i = 0, count = app.model.currentLevelItemsObject.transform.childCount; i < count; i++)
        {
            if (app.model.currentLevelItemsObject.transform.GetChild(i).name == "Bubble")
            {
                circleBubble = app.model.currentLevelItemsObject.transform.GetChild(i).transform;
            }
        }

        bubble.transform.SetParent(circleBubble);
        bubble.anchoredPosition = new Vector2(3.65f, 8.5f);
        bubble.transform.SetParent(app.model.currentLevelItemsObject.transform);
    }

    /// <summary>
    /// Maps a hint type to a text or an arrow. Types 1 and 2 place the bubble and set its text;
    /// type 3 only swaps the text. Arrow types set showArrow to a separate code: 5 gives 1, 6 gives
    /// 2, 7 gives 3, 11 gives 15, 15 gives 16, 19 gives 7 and 25 gives 24. Arrow types 7 and up
    /// also hide the bubble, and unlisted types do nothing.
    /// </summary>
    private void ShowTutorText(int type)
    {
        float textIntervalTime = 0.8f;
        switch (type)
        {

            case 1:
                SetBubble();

                bubbleText.DOFade(1f, textIntervalTime);
                bubbleText.text = tutorJump[0];

                break;


            case 2:
                SetBubble();
                bubbleText.DOFade(1f, textIntervalTime);
                bubbleText.text = tutorJumpOnButton[0];

                break;

            case 3:
                bubbleText.DOFade(1f, textIntervalTime);
                bubbleText.text = tutorStars[0];

                break;


            case 5:

                arrowLevel1.SetActive(true);
                StartCoroutine("AnimateArrow", arrowLevel1);
                showArrow = 1;

                break;

            case 6:
                arrowLevel2.SetActive(true);
                StartCoroutine("AnimateArrow", arrowLevel2);
                showArrow = 2;
                break;

            case 7:
                bubble.gameObject.SetActive(false);
                arrowLevel3.SetActive(true);
                StartCoroutine("AnimateArrow", arrowLevel3);
                showArrow = 3;
                break;

            case 11:
                bubble.gameObject.SetActive(false);
                arrowLevel11.SetActive(true);
                StartCoroutine("AnimateArrow", arrowLevel11);
                showArrow = 15;
                break;

            case 15:
                bubble.gameObject.SetActive(false);
                arrowLevel15.SetActive(true);
                StartCoroutine("AnimateArrow", arrowLevel15);
                showArrow = 16;
                break;

            case 19:
                bubble.gameObject.SetActive(false);
                arrowLevel19.SetActive(true);
                StartCoroutine("AnimateArrow", arrowLevel19);
                showArrow = 7;
                break;

            case 25:
                bubble.gameObject.SetActive(false);
                arrowLevel25.SetActive(true);
                StartCoroutine("AnimateArrow", arrowLevel25);
                showArrow = 24;
                break;

        }

    }

    /// <summary>
    /// Level numbers for the slow and eraser tutorials and the first level where landings count
    /// toward rewind. 11 is also used as a ShowTutorText type, and 16 as a showArrow code.
    /// </summary>
    public const int SLOW_TUTOR_SHOW = 11;
    public const int ERASER_TUTOR_SHOW = 16;
    public const int REWIND_TUTOR_SHOW = 4;

    /// <summary>
    /// Reveals the arrow's children one by one, 0.15 s apart after a 0.6 s delay, setting each
    /// SpriteRenderer's alpha to 1 at once. Every child needs a SpriteRenderer. Callers start this
    /// coroutine by name so HideArrow can stop it with StopCoroutine(string), which only stops
    /// coroutines started that way.
    /// </summary>
    private IEnumerator AnimateArrow(GameObject arrow)
    {

        yield return new WaitForSeconds(0.6f);

        for (int i = 0; i < arrow.transform.childCount; i++)
        {

            arrow.transform.GetChild(i).GetComponent<SpriteRenderer>().DOFade(1, 0);
            yield return new WaitForSeconds(0.15f);
        }
    }

    private IEnumerator HideArrow(GameObject arrow)
    {
        // Stops every running AnimateArrow on this object, even one animating a different arrow.
        // Each child's alpha is then set to 0 at once, and the arrow object stays active.
        StopCoroutine("AnimateArrow");
        for (int i = 0; i < arrow.transform.childCount; i++)
        {
            arrow.transform.GetChild(i).GetComponent<SpriteRenderer>().DOFade(0, 0);
        }

        yield return null;
    }

    /// <summary>
    /// Passes the boost's Change method the negative of its current count, e.g. -3 when three
    /// charges are held, then calls the reward controller with two fixed arguments. Type 0 is
    /// rewind, 1 slow, 2 eraser; other values do nothing.
    /// </summary>
    private void ShowReward(int type)
    {
        switch (type)
        {
            case 0:
                Constants.Instance.ChangeRewindBoost(-Constants.Instance.rewindBoost);
                rewardController.ShowRewardForTutorial(2, 2);
                break;
            case 1:
                Constants.Instance.ChangeSlowBoost(-Constants.Instance.slowBoost);
                rewardController.ShowRewardForTutorial(1, 3);
                break;
            case 2:
                Constants.Instance.ChangeEraserBoost(-Constants.Instance.eraserBoost);
                rewardController.ShowRewardForTutorial(3, 1);
                break;
            default:
                break;
        }
    }

    public DailyReward rewardController;

    /// <summary>
    /// Fades in the army background; after 3.7 s it shows the army button and hand and makes
    /// NextButton non-interactable.
    /// </summary>
    private IEnumerator ArmyTutorial()
    {
        FadeBgArmy.SetActive(true);
        yield return new WaitForSeconds(3.7f);

        ArmyButton.SetActive(true);

        HandArmy.SetActive(true);
        NextButton.interactable = false;
    }

    public GridLayoutGroup recruitsContainer;

    public void ShowComix()
    {
    }
}
