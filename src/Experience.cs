/*
 * Keeps the player's experience level and points in PlayerPrefs, shows them on a slider and text,
 * and hands out level rewards. AddExp adds points, and SetSliderValue animates the bar and a
 * counting label toward the new total. When the bar animation finishes, CheckForNewLevel compares
 * the points against the current level's threshold. Each level-up subtracts that threshold, saves,
 * shows and grants the finished level's gifts, then snaps the slider and checks again, so one
 * large gain can chain several level-ups. Init loads the saved values once, from whichever runs
 * first: Start or the Instance getter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameAnalyticsSDK;

public class Experience : MonoBehaviour {
	/// <summary>
	/// One reward: a gift type and a count; for a tail, the count is the first tail index to try.
	/// </summary>
	[Serializable]
	public class giftToGet {

		public typeOfGift type;
		public int number;
		
	}
	/// <summary>
	/// Order matters: ShowGift casts Random.Range(1,4) to this enum, so values 1 to 3 must stay
	/// rewindBoost, eraserBoost and freezeBoost.
	/// </summary>
	public enum typeOfGift {
		tail,rewindBoost,eraserBoost,freezeBoost,money,maxEnergy
	}
	[Serializable]
	public class ExperienceLevel{
		public int experienceToGet;
		public giftToGet[] gifts;
	}
	public RecoveryManager recoveryManager;
	/// <summary>
	/// Indexed by the zero-based currentLevel, so there must be an entry for every level the player
	/// can reach.
	/// </summary>
	public ExperienceLevel[] experiences;
	#region PlayerPrefs
	/// <summary>
	/// Missing keys read as 0, so a first run starts at level index 0 with 0 points.
	/// </summary>
	private const string PP_CURLEVEL="currentLevelOfExp";
	private const string PP_CUREXP="currentExp";
	#endregion
	#region VAR INFO
	/// <summary>
	/// Zero-based; every label shows currentLevel+1.
	/// </summary>
	public int currentLevel;
	/// <summary>
	/// Points toward the current level only; a level-up carries the surplus over.
	/// </summary>
	public int currentExp;

	#endregion
	#region Slider
	[Header("SliderExp")]
	public Slider sliderExp;
	public Text sliderValueExp;
	public Text sliderLevelNumber;
	public ParticleSystem particleSlider;
	/// <summary>
	/// Points per second for the slider and count animation: a gain of 50 at 25 takes 2 seconds.
	/// </summary>
	public float velocityOfText;
	/// <summary>
	/// Stops a second run of Init when both the Instance getter and Start reach it.
	/// </summary>
	private bool _init=false;
	#endregion
	#region singleton
	private static Experience _instance;
	/// <summary>
	/// Finds and initialises the scene's Experience on first access, so callers that run before its
	/// Start still see the saved values.
	/// </summary>
	public static Experience Instance
	{
		get
		{
			if (_instance==null) {
				_instance=FindObjectOfType<Experience>();
				_instance.Init();
			}
			return _instance;
		}
	}
	#endregion
	/// <summary>
	/// Handle of the running label count, kept so a new gain or a snap can stop it.
	/// </summary>
	private Coroutine setTextToVal;


	void Start () {
		Init();
	}

	/// <summary>
	/// Loading happens only once; later calls return at once, so live values are never overwritten
	/// by saved ones.
	/// </summary>
	private void Init(){
		if (_init) {
			return;
		}
		_init=true;
		currentLevel=PlayerPrefs.GetInt(PP_CURLEVEL);
		currentExp=PlayerPrefs.GetInt(PP_CUREXP);
		SetSliderAtStart();
		recoveryManager.SetLevel(currentLevel,true);
	}

	/// <summary>
	/// Sets the bar and labels instantly, with no animation.
	/// </summary>
	private void SetSliderAtStart(){
		sliderExp.maxValue=experiences[currentLevel].experienceToGet;
		sliderExp.value=currentExp;
		sliderValueExp.text=currentExp+"/"+(int)sliderExp.maxValue;
		sliderLevelNumber.text=(currentLevel+1).ToString();
	}

	/// <summary>
	/// A level-up or a zero total snaps the bar and rechecks at once; any other change animates
	/// from the bar's current value up to currentExp.
	/// </summary>
	private void SetSliderValue(bool newLevel=false){
		if (newLevel||currentExp==0) {
			// Stops the count so it can't overwrite the snapped label.
			StopCoroutine(setTextToVal);
			sliderExp.maxValue=experiences[currentLevel].experienceToGet;
			sliderExp.value=currentExp;
			sliderValueExp.text=currentExp+"/"+(int)sliderExp.maxValue;
			sliderLevelNumber.text=(currentLevel+1).ToString();
			// Leftover points may already pass the next threshold. For example, threshold 100 and
			// 250 points give two level-ups in a row.
			CheckForNewLevel();
		}else{
			int fromVal=(int)sliderExp.value;
			// A bar showing more than the new total restarts from empty instead of animating
			// backwards.
			if (fromVal>currentExp) {
				sliderExp.value=0;
				fromVal=0;
			}
			sliderExp.maxValue=experiences[currentLevel].experienceToGet;
			// For example, from 20 to 70 at a velocity of 25 takes 2 seconds.
			var timer=((currentExp-fromVal)/velocityOfText);
			// A count and a bar still running from an earlier gain give way to this one.
			if (setTextToVal != null) StopCoroutine(setTextToVal);
			sliderExp.DOKill();
			// The count is given 0.2 s less than the bar, so the number settles before the bar
			// does.
			setTextToVal=StartCoroutine(SetTextToVal(sliderValueExp,fromVal,currentExp,(int)sliderExp.maxValue,timer-0.2f));
			sliderExp.DOValue(currentExp,timer).OnComplete(()=>{
				CheckForNewLevel();
			});
			sliderLevelNumber.text=(currentLevel+1).ToString();
		}
		
	}
	/// <summary>
	/// A DOTween tween changes the fromVal the lambdas captured. The loop reads it every pass and
	/// writes it to the label. The loop adds 0.01 to its own counter each pass, so it makes about
	/// time/0.01 passes, each waiting at least one frame.
	/// </summary>
	private static IEnumerator SetTextToVal(Text text,int fromVal,int toVal,int maxval,float time){
		text.text=fromVal+"/"+maxval;
		DOTween.To(()=>{ return fromVal;}
			, x=> fromVal = x, toVal, time);
		var timer=0.0f;
		while (timer<=time) {
			timer+=0.01f;
			text.text=fromVal+"/"+maxval;
			yield return new WaitForSeconds(0.01f);
		}
	}
	private void SetNewLevel(){
		// Threshold 100 and 130 points leave 30 points on the next level.
		currentExp-=experiences[currentLevel].experienceToGet;
		currentLevel++;
		PlayerPrefs.SetInt(PP_CUREXP,currentExp);
		PlayerPrefs.SetInt(PP_CURLEVEL,currentLevel);
		// This level's gifts come before the snap checks for the next level-up.
		ShowGift();
		SetSliderValue(true);
		// The event name uses the new displayed level, with Constants.Instance.maxLevel as the
		// event value.
		GameAnalytics.NewDesignEvent("newLevelQuest"+(currentLevel+1),Constants.Instance.maxLevel);
	}

	public void StartRecovery(){
		Debug.Log("START RECOVERY");
		// Passes false here, whereas Init passes true for the same level.
		recoveryManager.SetLevel(currentLevel,false);
	}


	public void AddExp(int val){
		// Any int is accepted. Unless the total becomes exactly 0, the change is animated and
		// level-ups wait for the animation to end.
		currentExp+=val;
		SetSliderValue();
	}


	private void CheckForNewLevel(){
		// Only one level is checked here; further level-ups come through SetNewLevel's snap.
		if (currentExp>=experiences[currentLevel].experienceToGet) {
			SetNewLevel();
		}
	}

	private void OnDisable(){
		// Saves on disable as well as on each level-up, so points gained since the last level-up
		// are kept.
		PlayerPrefs.SetInt(PP_CUREXP,currentExp);
		PlayerPrefs.SetInt(PP_CURLEVEL,currentLevel);
	}
	[Header("Gift")]
	public GameObject GiftPanel;
	public GameObject[] boostContainer;
	/// <summary>
	/// Index 0 is the first gift's slot and index 1 the second's; levelNumber's two labels both get
	/// the new level.
	/// </summary>
	public Image[] boostImage;
	public Text[] boostNumber;
	public GameObject tailContainer;
	public Image tailImage;
	public GameObject boostContainer1;
	public Text[] levelNumber;
	public Sprite rew;
	public Sprite fr;
	public Sprite er;
	public Sprite money;
	public Sprite energyMax;

	/// <summary>
	/// Runs from SetNewLevel once the level has gone up, so the gifts come from the entry just
	/// completed, currentLevel-1.
	/// </summary>
	private void ShowGift(){
		levelNumber[0].text=(currentLevel+1).ToString();
		levelNumber[1].text=(currentLevel+1).ToString();
		GiftPanel.SetActive(true);
		var cur=experiences[currentLevel-1];
		int curTail=-1;
		// For a tail gift, gifts[0].number is the first tail index to try; the first slot below 30
		// not marked owned in PlayerPrefs is used.
		if (cur.gifts[0].type==typeOfGift.tail) {
			// Example: with number 5, shopItem5 set to 1 and shopItem6 set to 0, tail 6 is given.
			for (int i=cur.gifts[0].number;i<30;i++) {
				if (PlayerPrefs.GetInt("shopItem"+i)==0) {
					curTail=i;
					break;
				}
			}
			// The change persists in the serialized array for the rest of the session.
			cur.gifts[0].number=curTail;
		}
		// With every tail owned, the tail is replaced by a random rewind, eraser or freeze boost
		// of 2 to 4 (the upper bounds are exclusive).
		if (curTail==-1&&cur.gifts[0].type==typeOfGift.tail) {
			cur.gifts[0].type=(typeOfGift)UnityEngine.Random.Range(1,4);
			cur.gifts[0].number=UnityEngine.Random.Range(2,5);
		}
		// Boost gifts are granted through GiveGiftItems. A tail is granted only by the shopItem
		// flag set below.
		if (cur.gifts[0].type!=typeOfGift.tail) {
			tailContainer.SetActive(false);
			boostContainer1.SetActive(true);
			SetSpriteBoost(cur.gifts[0].type,boostImage[0]);
			boostNumber[0].text=cur.gifts[0].number.ToString();
			GiveGiftItems(cur.gifts[0].type,cur.gifts[0].number);
		}else{
			tailContainer.SetActive(true);
			boostContainer1.SetActive(false);
			tailImage.sprite=GetTailSprite(cur.gifts[0].number);
			// Marking the tail owned makes later tail gifts skip this index.
			PlayerPrefs.SetInt("shopItem"+cur.gifts[0].number,1);
		}
		// The second gift goes only through the boost path, where a tail type matches no case in
		// either switch.
		SetSpriteBoost(cur.gifts[1].type,boostImage[1]);
		boostNumber[1].text=cur.gifts[1].number.ToString();
		GiveGiftItems(cur.gifts[1].type,cur.gifts[1].number);

	}

	private Sprite GetTailSprite(int n){
		// Index n loads "tails/" + (n+1) + "tail", so tail 6 loads "tails/7tail". The sprite pivot
		// is (0,0).
		Texture2D pix=Resources.Load("tails/"+(n+1).ToString()+"tail") as Texture2D;
			return Sprite.Create(pix,new Rect(0,0,pix.width,pix.height),new Vector2());
	}

	private void GiveGiftItems(typeOfGift type,int number){
		// freezeBoost is granted through ChangeSlowBoost. A tail matches no case and grants
		// nothing here.
		switch (type) {
		case typeOfGift.eraserBoost:
			Constants.Instance.ChangeEraserBoost(number);
			break;
		case typeOfGift.freezeBoost:
			Constants.Instance.ChangeSlowBoost(number);
			break;
		case typeOfGift.rewindBoost:
			Constants.Instance.ChangeRewindBoost(number);
			break;
		case typeOfGift.money:
			Constants.Instance.ChangeMoney(number);
			break;
		case typeOfGift.maxEnergy:
			Constants.Instance.ChangeMaxEnergy(number);
			break;
		default:
			break;
		}
	}
	private void SetSpriteBoost(typeOfGift type,Image img){
		switch (type) {
		case typeOfGift.eraserBoost:
			img.sprite=er;
			break;
		case typeOfGift.freezeBoost:
			img.sprite=fr;
			break;
		case typeOfGift.rewindBoost:
			img.sprite=rew;
			break;
		case typeOfGift.money:
			img.sprite=money;
			break;
		case typeOfGift.maxEnergy:
			img.sprite=energyMax;
			break;
		default:
			break;
		}
		// Runs for every type, so the image is resized even when no case set its sprite.
		img.SetNativeSize();
	}

}
