/*
 * Drives a horizontally scrolling parallax level map. Start builds enough LevelLine rows for every
 * level resource, jumps to the row of the last entered level, then animates to the current one.
 * LeanTouch drags move four background layers and the Levels container by one delta times
 * per-layer multipliers, clamped at the left edge; on release the map coasts on with DOTween while
 * cloth and lamp decorations swing. currentGlobalPos keeps the total offset so a second map
 * section loaded mid-scroll lines up with the rest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Lean;
using DG.Tweening;

public class Map : MonoBehaviour {
    /// <summary>
    /// Once layer4's first rect scrolls left of this x, the Map2 section is loaded.
    /// </summary>
    public float map2Pos;
    public GameObject mapContainer;
    /// <summary>
    /// Sum of every scaled delta applied so far, before per-layer multipliers.
    /// </summary>
    public float currentGlobalPos = 0;

    private bool wasInstant = false;
    public RectTransform MapBG;
    public RectTransform Levels;
    private bool swiping = false;
    private float StartPosOfMap;
    private UIMapScript mapScript;
   

    /// <summary>
    /// Drags faster than this per frame make BlockButtons catch taps, so a swipe cannot press a
    /// level button.
    /// </summary>
    public float MaxSwipDeltaToDisableButtons;
    public float SwipingSpeed;
    public float AnimatingSpeed;


    /// <summary>
    /// Parallax multipliers: each layer moves by the scroll delta times its own factor.
    /// </summary>
    public float layer1M;
    public float layer2M;
    public float layer3M;
    public float layer4M;

    public float LevelsM;

    public List<RectTransform> layer1;
    public List<RectTransform> layer2;
    public List<RectTransform> layer3;
    public List<RectTransform> layer4;

    public GameObject levelContainer;
    public GameObject levelLinePrefab;
    public GameObject levelLinePrefab2;
    public GameObject levelLinePrefab3;

    public RectTransform Cloth1;
    public RectTransform Cloth2;
    public RectTransform Cloth3;
    public RectTransform Cloth4;

    public RectTransform Lamp;

    public Image loadingScreen;
    public Image BlockButtons;    

    /// <summary>
    /// Last drag delta, reused by FingerUp as the coasting distance.
    /// </summary>
    private float blendDelta;

    private bool isSwiping;

    // Use this for initialization
    void Start () {
        mapScript = FindObjectOfType<UIMapScript>();
        //load lvls

        StartPosOfMap = MapBG.anchoredPosition.x;

        // Rows needed is the level count divided by circles per row, rounded up: 23 levels at 5
        // per row gives 4 rows plus one for the remaining 3.
        int countOfLvl = Resources.LoadAll ("NewLevels").Length;
		int mapLinesCount = countOfLvl / levelLinePrefab.transform.GetChild(1).childCount;
		if (countOfLvl % (levelLinePrefab.transform.GetChild(1).childCount) > 0)
			mapLinesCount += 1;

		// Each row picks a prefab at random.
		for (int i = 0; i < mapLinesCount; ++i) {
			int PrefabN = UnityEngine.Random.Range (0, 2);
			GameObject g = levelLinePrefab;
			switch (PrefabN) {
				case 1:
					g = levelLinePrefab2;
					break;
				case 2:
					g = levelLinePrefab3;
					break;
			}
			GameObject lvlline = Instantiate(g, levelContainer.transform);
			lvlline.transform.localScale = Vector3.one;
		}

        // Requires Constants.MapCurrentLvlPos to be set already by a LvlCircle; a null value
        // throws here.
        Transform transformOfMapLastLevel = Constants.Instance.MapCurrentLvlPos.parent;
        Transform transformOfMapLastLevelOpened = null;
        if (Constants.Instance.MapLastLvlPos != null)
        {
            transformOfMapLastLevelOpened = Constants.Instance.MapLastLvlPos.parent;
        }

        layer1 = new List<RectTransform>();
        layer2 = new List<RectTransform>();
        layer3 = new List<RectTransform>();
        layer4 = new List<RectTransform>();
        layer1.Add(mapContainer.transform.GetChild(0).GetChild(3).GetComponent<RectTransform>());
        layer2.Add(mapContainer.transform.GetChild(0).GetChild(2).GetComponent<RectTransform>());
        layer3.Add(mapContainer.transform.GetChild(0).GetChild(1).GetComponent<RectTransform>());
        layer4.Add(mapContainer.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>());

        currentGlobalPos = 0;
        if (transformOfMapLastLevelOpened != null)
        {
            float delta = -2048 * (Constants.Instance.MapLastLvlPos.GetComponent<LvlCircle>().numberOfLine - 1);
            currentGlobalPos = delta;

            MoveRectWithX(layer1, delta * layer1M);
            MoveRectWithX(layer2, delta * layer2M);
            MoveRectWithX(layer3, delta * layer3M);
            MoveRectWithX(layer4, delta * layer4M);

            Vector3 pos = Levels.anchoredPosition;
            pos.x += delta * LevelsM;
            Levels.anchoredPosition = pos;
        }

        if (Constants.Instance.MapLastLvlPos != null && Constants.Instance.MapCurrentLvlPos != Constants.Instance.MapLastLvlPos)
        {           
            Debug.Log("aniamtion");
            float xc = -2048 * (Constants.Instance.MapCurrentLvlPos.GetComponent<LvlCircle>().numberOfLine - 1);
            float xl = -2048 * (Constants.Instance.MapLastLvlPos.GetComponent<LvlCircle>().numberOfLine - 1);
            float xd = xc - xl;
            currentGlobalPos += xd;

            StartCoroutine(AnimateLevelOnStart(xd));
        }
        
    }

    /// <summary>
    /// Waits 0.2 s, then tweens all layers and Levels over 1 s by x times their multipliers.
    /// </summary>
    IEnumerator AnimateLevelOnStart(float x) {
        yield return new WaitForSeconds(0.2f);
        float time = 1.0f;
        DoAnchPos(layer1, x * layer1M, time);
        DoAnchPos(layer2, x * layer2M, time);
        DoAnchPos(layer3, x * layer3M, time);
        DoAnchPos(layer4, x * layer4M, time);
        Levels.DOAnchorPosX(Levels.anchoredPosition.x + x * LevelsM, time);
    }

    /// <summary>
    /// Each target is the position at call time plus x, so the move is relative.
    /// </summary>
    private void DoAnchPos(List<RectTransform> rects, float x, float time)
    {
        foreach (var rect in rects)
        {
            rect.DOAnchorPosX(rect.anchoredPosition.x + x, time);
        }
    }

    /// <summary>
    /// Stops any running tweens on each rect so a new drag takes over from where they are.
    /// </summary>
    private void KillAnim(List<RectTransform> rects)
    {
        foreach (var rect in rects)
        {
            rect.transform.DOKill();
        }
    }

    private void MoveRectWithX(List<RectTransform> rects, float x)
    {
        foreach (var rect in rects)
        {
            Vector2 pos = rect.anchoredPosition;
            pos.x += x;
            rect.anchoredPosition = pos;
        }
    }

    /// <summary>
    /// Loads NewMain synchronously, without the energy check of LevelLine.loadLevel.
    /// </summary>
    public void loadLevel( int number)
    {                
        Constants.Instance.currentLevel = number;
        Application.LoadLevel("NewMain");
    }

	/// <summary>
	/// Applies one frame of drag to every layer and Levels.
	/// </summary>
	private void Swype(float delta)
	{
        blendDelta = delta;
        if (Mathf.Abs(delta) > MaxSwipDeltaToDisableButtons)
        {
            BlockButtons.raycastTarget = true;
        }
        else {
            BlockButtons.raycastTarget = false;
        }

        // If the raw drag would push layer1's first rect to x of 0 or more, delta becomes the
        // distance back to 0; this happens before scaling by SwipingSpeed.
        if (layer1[0].anchoredPosition.x + delta >= 0)
            delta = -layer1[0].anchoredPosition.x;

		delta *= SwipingSpeed;

        currentGlobalPos += delta;

		MoveRectWithX (layer1, delta * layer1M);
		MoveRectWithX (layer2, delta * layer2M);
		MoveRectWithX (layer3, delta * layer3M);
		MoveRectWithX (layer4, delta * layer4M);

        // wasInstant makes the Map2 section load only once.
        if (layer4[0].anchoredPosition.x < map2Pos && !wasInstant)
        {
            wasInstant = true;
            GameObject g = (GameObject)Resources.Load("Map/Map2");            
            g = Instantiate(g, mapContainer.transform);
            g.transform.localScale = Vector3.one;

            // Children are taken in reverse order, as in Start, so child 3 is the front layer1.
            layer1.Add(g.transform.GetChild(3).GetComponent<RectTransform>());
            layer2.Add(g.transform.GetChild(2).GetComponent<RectTransform>());
            layer3.Add(g.transform.GetChild(1).GetComponent<RectTransform>());
            layer4.Add(g.transform.GetChild(0).GetComponent<RectTransform>());

            // Only the new part is shifted; the ones already placed have moved with the scroll.
            MoveRectWithX(layer1.GetRange(layer1.Count - 1, 1), currentGlobalPos * layer1M);
            MoveRectWithX(layer2.GetRange(layer2.Count - 1, 1), currentGlobalPos * layer2M);
            MoveRectWithX(layer3.GetRange(layer3.Count - 1, 1), currentGlobalPos * layer3M);
            MoveRectWithX(layer4.GetRange(layer4.Count - 1, 1), currentGlobalPos * layer4M);
        }

        // Levels moves last, by the same scaled delta.
        Vector3 pos = Levels.anchoredPosition;
        pos.x += delta * LevelsM;
        Levels.anchoredPosition = pos;

    }

    /// <summary>
    /// right flips the angle's sign; the punch swings about z for 3.3 s and returns to rest.
    /// </summary>
    private void AnimateCloth(RectTransform cloth,bool right, float angle) {
        if (right)
        {
            angle = -angle;
        }
        cloth.DOPunchRotation(new Vector3(0, 0,angle), 3.3f, 1);
    }

    /// <summary>
    /// Coasts after release using the last drag delta scaled by AnimatingSpeed over 3 s.
    /// </summary>
    private void FingerUp()
    {
        blendDelta *= AnimatingSpeed;
        float d = -layer1[0].anchoredPosition.x;
        float time = 3.0f;
        // If the coast would cross 0, it is cut to the distance left and the time shrinks in
        // proportion: x -100 and delta 400 give d 100 and time 0.75 s.
        if (layer1[0].anchoredPosition.x + blendDelta >= 0) {
            time *= d / blendDelta;
            blendDelta = d;
        }
        // A zero delta or a zero or NaN time (0/0 when already at the edge) skips the coast.
        if (Mathf.Abs(blendDelta) > 0 && time > 0)
        {

            
            MapBG.DOAnchorPosX(MapBG.anchoredPosition.x + blendDelta, time);

            currentGlobalPos += blendDelta;

            DoAnchPos(layer1, blendDelta * layer1M, time);
            DoAnchPos(layer2, blendDelta * layer2M, time);
            DoAnchPos(layer3, blendDelta * layer3M, time);
            DoAnchPos(layer4, blendDelta * layer4M, time);

            Levels.DOAnchorPosX(Levels.anchoredPosition.x + blendDelta * LevelsM, time);

            // A leftward coast (negative delta) swings the decorations with negated angles.
            bool right = false;
            if (blendDelta < 0)
            {
                right = true;
            }

            // Finishing earlier punches first lets each new swing start from rest.
            DOTween.Complete(Cloth1.transform);
            DOTween.Complete(Cloth2.transform);
            DOTween.Complete(Cloth3.transform);
            DOTween.Complete(Cloth4.transform);
            DOTween.Complete(Lamp.transform);

            AnimateCloth(Cloth1,right,10);
            AnimateCloth(Cloth2,right,15);
            AnimateCloth(Cloth3,right,5);
            AnimateCloth(Cloth4,right,12);
            AnimateCloth(Lamp,right,3);
        }
    }

    /// <summary>
    /// Touching stops all coasting tweens and clears the block and blendDelta, so a tap without
    /// dragging does not coast.
    /// </summary>
    private void FingerDown()
    {
        MapBG.transform.DOKill();
        KillAnim(layer1);
        KillAnim(layer2);
        KillAnim(layer3);
        KillAnim(layer4);
        Levels.transform.DOKill();
        BlockButtons.raycastTarget = false;
        blendDelta = 0;
    }

	/// <summary>
	/// All three touch handlers do nothing while the map script reports itself disabled.
	/// </summary>
	public void OnFingerDrag(LeanFinger finger)
	{
        if (!mapScript.isDisabled)
            Swype(finger.SwipeDelta.x);
		
	}

	public void OnFingerUp(LeanFinger finger)
	{
        if (!mapScript.isDisabled)
            FingerUp();
	}

	public void OnFingerDown(LeanFinger finger)
	{
        if (!mapScript.isDisabled)
            FingerDown();
    }



	/// <summary>
	/// LeanTouch events are static, so handlers are added on enable.
	/// </summary>
	protected virtual void OnEnable()
	{
		LeanTouch.OnFingerDrag += OnFingerDrag;
		LeanTouch.OnFingerUp   += OnFingerUp;
		LeanTouch.OnFingerDown += OnFingerDown;
	}

	/// <summary>
	/// Removing them on disable stops the static events from calling a disabled or destroyed map.
	/// </summary>
	protected virtual void OnDisable()
	{
		LeanTouch.OnFingerDrag -= OnFingerDrag;
		LeanTouch.OnFingerUp   -= OnFingerUp;
		LeanTouch.OnFingerDown -= OnFingerDown;
	}
}
