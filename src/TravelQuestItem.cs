/*
 * Runs one timed travel quest at a time, cycling through the qs assets in order. Init either
 * resumes a started travel from PlayerPrefs or picks the next quest. Clicks on the host button go
 * through OnClickButton, which starts the travel after ShowQuest or closes it and awards
 * experience once it is done. While a travel runs, Timer adds real seconds to time, drives the
 * helper slider and price, and calls ShowDoneQuest at the duration. The start moment is saved as
 * now minus time on disable and on focus loss, so the count survives restarts, and a speed-up
 * panel loaded on demand lets an ad or money shorten the wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TravelQuestItem : MonoBehaviour
{
	[Header("UI")]
	public Image iconTravel;
	public Slider sliderTravel;
	public Text sliderValueTravel;
	public GameObject greenNotifTravel; public GameObject SliderHelperTravel;

	//SpeedUp
	[Header("SpeedUp")]
	private int currentPrice;

	//Dialogue
	[Header("Dialogue")]
	public Transform dialogueWindowLookDown;

	[Header("Dialogue")]
	public Transform dialogueWindowLookUp;

	public Text dialogueTitleDown;
	public Text dialogueDescrDown;

	public Text dialogueTitleUp;
	public Text dialogueDescrUp;

	/// <summary>
	/// time holds the seconds travelled so far in the current quest; the quest is done once it
	/// passes TimeInHoursToTravel times 3600.
	/// </summary>
	[Header("Other")]
	protected float time;

	public QuestObjectTravel[] qs;
	[HideInInspector]
	public QuestObjectTravel q;
	public Transform ButtonInArmy;

	public List<ButtonInArmy> buttonsToTravel;

	[HideInInspector]
	private Transform currentDialogueWindow;
	/// <summary>
	/// _started means the travel is under way; _shown means the offer dialogue is open and a click
	/// will start the travel.
	/// </summary>
	[HideInInspector]
	public bool _started, _shown;

	/// <summary>
	/// Key names are set per instance; PP_TRAVELSTARTED holds 1 while a travel is under way.
	/// </summary>
	public string PP_TIMESINCELASTENTER;
	public string PP_CURRENTQUEST;
	public string PP_TRAVELSTARTED;

	private bool _inited;

	[HideInInspector]
	public bool available;

	[Header("Shop")]
	public string pathToTravelQuestUI;
	public Transform parentOfUI;
	private TravelQuestUI travelQuestUI;

	public void Init()
	{
		if (_inited)
		{
			return;
		}
		_inited = true;


		// A stored started flag resumes the saved quest; otherwise the next quest is chosen and
		// offered.
		if (PlayerPrefs.GetInt(PP_TRAVELSTARTED) == 1)
		{
			SetOldQuest();
		}
		else
		{
			SetNewQuest();
			SetAsAvailable();
		}
	}

	void SetNewQuest()
	{
		// Advances the stored index with wrap-around. With no stored value the default is -1, so
		// the first call picks 0, and with 3 quests index 2 wraps back to 0. qs must not be empty.
		int numberOfQuest = PlayerPrefs.GetInt(PP_CURRENTQUEST, -1);
		numberOfQuest++;
		numberOfQuest %= qs.Length;
		PlayerPrefs.SetInt(PP_CURRENTQUEST, numberOfQuest);
		q = qs[numberOfQuest];
		_started = false;
		Debug.Log(numberOfQuest + "currentNumberOfQuest");
	}

	void SetOldQuest()
	{
		// Resumes the saved quest: time becomes the seconds since the saved start, so time spent
		// away counts, and StartQuest restarts the slider and timer.
		int numberOfQuest = PlayerPrefs.GetInt(PP_CURRENTQUEST);
		q = qs[numberOfQuest];
		_started = true;
		time = QuestItem.ParseTime(PP_TIMESINCELASTENTER);
		StartQuest();
	}

	IEnumerator CountTime()
	{
		while (true)
		{
			time += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
			if (Time.time > q.TimeInHoursToTravel * 3600)
			{
				SetAsAvailable();
				yield break;
			}
		}
	}

	/// <summary>
	/// Decodes a DateTime saved under key s as ToBinary().ToString() into the seconds until now, or
	/// returns 0 when the key is missing.
	/// </summary>
	public static float ParseTime(string s)
	{
		if (PlayerPrefs.HasKey(s))
		{
			var now = System.DateTime.Now;
			var previousTime = System.Convert.ToInt64(PlayerPrefs.GetString(s));
			System.DateTime dateTime2 = System.DateTime.FromBinary(previousTime);
			System.TimeSpan ts = now.Subtract(dateTime2);
			return (float)ts.TotalSeconds;
		}
		else
		{
			return 0;
		}
	}

	private void SetAsAvailable()
	{
		available = true;
	}

	private void SetAsNotAvailable()
	{
		available = false;
	}

	/// <summary>
	/// With notifications on and a travel under way, schedules id 3 for the remaining seconds; 600
	/// done of a 2-hour travel fires after 6600. The start is then saved whether or not a travel
	/// runs.
	/// </summary>
	private void OnDisable()
	{
		if (PlayerPrefs.HasKey("pppushNotif"))
		{
			if (PlayerPrefs.GetInt(PP_TRAVELSTARTED) == 1)
			{
				float timeToNotify = q.TimeInHoursToTravel * 3600 - time;

				Assets.SimpleAndroidNotifications.NotificationManager.Cancel(3);
				Assets.SimpleAndroidNotifications.NotificationManager.SendCustom
				(new Assets.SimpleAndroidNotifications.NotificationParams
				{
					Id = 3,
					Delay = System.TimeSpan.FromSeconds(timeToNotify),
					LargeIcon = "app_icon",
					Title = "The citizens returned from the " + q.Title + "!",
					Message = "Come into the Buttonland for the reward.",
					SmallIcon = Assets.SimpleAndroidNotifications.NotificationIcon.Star,
					SmallIconColor = Color.white,
				});
			}
		}

		PlayerPrefs.SetString(PP_TIMESINCELASTENTER, System.DateTime.Now.AddSeconds(-time).ToBinary().ToString());

		// Removes the handlers that OnEnable attached, so a disabled item gets no money or ad
		// callbacks.
		if (Constants.Instance != null)
		{
			Constants.Instance.OnStatChange -= UpdateMoneyInfo;
		}

		AdManager.onVideoForSpeedUpQuestShown -= SpeedByAd;
	}

	private void OnEnable()
	{
		AdManager.onVideoForSpeedUpQuestShown += SpeedByAd;
		if (Constants.Instance != null)
		{
			Constants.Instance.OnStatChange += UpdateMoneyInfo;
		}
	}

	private void OnApplicationFocus(bool hasFocus)
	{
		// On return, the elapsed time is rebuilt from the saved start. On leaving, the reminder is
		// scheduled and the start is saved as in OnDisable.
		if (hasFocus)
		{
			time = QuestItem.ParseTime(PP_TIMESINCELASTENTER);
		}
		else
		{
			if (PlayerPrefs.HasKey("pppushNotif"))
			{
				if (PlayerPrefs.GetInt(PP_TRAVELSTARTED) == 1)
				{
					float timeToNotify = q.TimeInHoursToTravel * 3600 - time;

					Assets.SimpleAndroidNotifications.NotificationManager.Cancel(3);
					Assets.SimpleAndroidNotifications.NotificationManager.SendCustom
					(new Assets.SimpleAndroidNotifications.NotificationParams
					{
						Id = 3,
						Delay = System.TimeSpan.FromSeconds(timeToNotify),
						LargeIcon = "app_icon",
						Title = "The citizens returned from the " + q.Title + "!",
						Message = "Come into the Buttonland for the reward. ",
						SmallIcon = Assets.SimpleAndroidNotifications.NotificationIcon.Star,
						SmallIconColor = Color.white,
					});
				}
			}
			PlayerPrefs.SetString(PP_TIMESINCELASTENTER, System.DateTime.Now.AddSeconds(-time).ToBinary().ToString());
		}
	}


	/// <summary>
	/// Offers the quest: chooses the dialogue variant by the host button's height, moves it onto
	/// the button and resets time to 0, so the travel counts from the offer.
	/// </summary>
	public void ShowQuest()
	{
		_shown = true;
		if (ButtonInArmy.position.y > QuestManager.Instance.dialogueWindowMaxYForLookUp)
		{
			currentDialogueWindow = dialogueWindowLookDown;
			dialogueTitleDown.text = q.Title;
			dialogueDescrDown.text = q.Decription;
		}
		else
		{
			currentDialogueWindow = dialogueWindowLookUp;

			dialogueTitleUp.text = q.Title;
			dialogueDescrUp.text = q.Decription;
		}
		currentDialogueWindow.position = ButtonInArmy.position;
		currentDialogueWindow.gameObject.SetActive(true);
		time = 0;
	}

	public void StartQuest()
	{
		// The flag is saved first, so a restart resumes the travel through SetOldQuest.
		PlayerPrefs.SetInt(PP_TRAVELSTARTED, 1);
		_started = true;
		_shown = false;
		if (currentDialogueWindow != null)
		{
			currentDialogueWindow.gameObject.SetActive(false);
		}

		SliderHelperTravel.SetActive(true);
		// The slider runs in seconds, so a 2-hour travel has a maximum of 7200.
		sliderTravel.maxValue = q.TimeInHoursToTravel * 3600;
		SetIcon(q.image);
		StartCoroutine(Timer());
		foreach (ButtonInArmy button in buttonsToTravel)
		{
			button.Travel(1);
		}
	}

	public void SetIcon(Sprite s)
	{
		iconTravel.sprite = s;
		iconTravel.SetNativeSize();
		var r = iconTravel.GetComponent<RectTransform>();
		float aspect = r.rect.width / r.rect.height;
		r.sizeDelta = new Vector2(180 * aspect, 180);
	}

	/// <summary>
	/// Uses unscaled time, so a changed timeScale does not slow the travel; the check runs after
	/// the frame ends and stops the loop once the travel is done.
	/// </summary>
	IEnumerator Timer()
	{
		while (true)
		{
			time += Time.unscaledDeltaTime;
			sliderTravel.value = time;
			ShowTime();
			yield return new WaitForEndOfFrame();
			if (time > q.TimeInHoursToTravel * 3600)
			{
				ShowDoneQuest();
				yield break;
			}
		}
	}

	/// <summary>
	/// Collects the reward and offers the next quest. currentDialogueWindow must already be set by
	/// ShowQuest or ShowDoneQuest.
	/// </summary>
	public void CloseQuest()
	{
		PlayerPrefs.SetInt(PP_TRAVELSTARTED, 0);
		_started = false;
		SetAsNotAvailable();
		time = 0;
		QuestManager.Instance.AddExperience(q.Experience);
		currentDialogueWindow.gameObject.SetActive(false);
		SliderHelperTravel.SetActive(false);
		greenNotifTravel.SetActive(false);
		SetNewQuest();
		SetAsAvailable();
	}

	public void ShowDoneQuest()
	{
		ShowTime();
		SetDialogueAsDone();
		greenNotifTravel.SetActive(true);
		// After a resume ShowQuest never ran, so the dialogue variant is chosen here by the
		// button's height.
		if (currentDialogueWindow == null)
		{
			if (ButtonInArmy.position.y > QuestManager.Instance.dialogueWindowMaxYForLookUp)
			{
				currentDialogueWindow = dialogueWindowLookDown;
			}
			else
			{
				currentDialogueWindow = dialogueWindowLookUp;
			}
		}

		currentDialogueWindow.position = ButtonInArmy.position;
		currentDialogueWindow.gameObject.SetActive(true);
	}

	/// <summary>
	/// One button serves both steps: with the offer shown it starts the travel, otherwise it closes
	/// the finished quest.
	/// </summary>
	public void OnClickButton()
	{
		if (_shown)
		{
			StartQuest();
		}
		else
		{
			CloseQuest();
		}
	}

	private void ShowTime()
	{
		float x = sliderTravel.maxValue - time;
		// Price counts whole 10-minute blocks of remaining time, rounded down. 1850 seconds is 30
		// minutes, or 3 blocks; under 600 seconds the price is 0.
		currentPrice = ((int)(x / 60) / 10) * Constants.PriceFor10MinSpeedUpQuest;
		// Overdue costs nothing.
		if (currentPrice < 0)
			currentPrice = 0;
		if (travelQuestUI != null)
		{
			if (travelQuestUI.priceForQuest.IsActive())
			{
				travelQuestUI.priceForQuest.text = currentPrice.ToString();
			}
		}

		// The display clamps at zero. Over an hour it shows hours and minutes, otherwise minutes
		// and seconds: 3725 seconds shows "01:02", 125 shows "02:05" and 45 shows "00:45".
		if (x < 0)
		{
			x = 0;
		}
		System.TimeSpan t = System.TimeSpan.FromSeconds(x);
		int h = t.Hours;
		int m = t.Minutes;
		int s = t.Seconds;
		string ss = s.ToString();
		if (s < 10)
		{
			ss = "0" + s.ToString();
		}
		string mm = m.ToString();
		if (m < 10)
		{
			mm = "0" + m.ToString();
		}
		string hs = h.ToString();
		if (h < 10)
		{
			hs = "0" + h.ToString();
		}
		if (h == 0)
		{
			if (m == 0)
			{
				sliderValueTravel.text = "00:" + ss;
			}
			else
			{
				sliderValueTravel.text = mm + ":" + ss;
			}
		}
		else
		{
			sliderValueTravel.text = hs + ":" + mm;
		}
	}

	public void SetDialogueAsDone()
	{
		dialogueTitleDown.text = I2.Loc.ScriptLocalization.Get("Nice job!");
		dialogueDescrDown.text = I2.Loc.ScriptLocalization.Get("Thanks!");

		dialogueTitleUp.text = I2.Loc.ScriptLocalization.Get("Nice job!");
		dialogueDescrUp.text = I2.Loc.ScriptLocalization.Get("Thanks!");
	}

	/// <summary>
	/// Handles the ad-shown event by adding the ad's minutes as seconds, so 30 gives 1800, and
	/// hides the panel once time passes the duration; Timer then finishes the quest.
	/// </summary>
	private void SpeedByAd()
	{
		time += Constants.MinutesToSpeedUpQuestForAd * 60;
		if (time > q.TimeInHoursToTravel * 3600)
		{
			HideSpeedPanel();
		}
	}

	public void ShowAdClicked()
	{
		AdManager.Instance.ShowVideo("SpeedUpQuest");
	}

	/// <summary>
	/// Pays the price last computed by ShowTime and jumps time to the duration; the next Timer
	/// frame adds its delta, passes the duration and finishes. With too little money it opens the
	/// shop instead.
	/// </summary>
	public void SpeedByMoney()
	{
		if (Constants.Instance.money >= currentPrice)
		{
			Constants.Instance.ChangeMoney(-currentPrice);
			time = q.TimeInHoursToTravel * 3600;
			HideSpeedPanel();
		}
		else
		{
			ShowShop();
		}
	}

	//TravelQuestManageHelper

	public void HelperButtonClicked()
	{
		// A finished travel swipes the camera to its button; an unfinished one opens the speed-up
		// panel.
		if (time > q.TimeInHoursToTravel * 3600)
		{
			QuestManager.Instance.SwypeToButtonWithDoneDialogueTravel();
		}
		else
		{
			ShowSpeedUpPanel();
		}
	}

	public void ShowSpeedUpPanel()
	{
		// On first use the panel is loaded from Resources, parented under parentOfUI and linked
		// back to this item; dropping the prefab reference lets UnloadUnusedAssets free it.
		if (travelQuestUI == null)
		{
			var crossPanel = Resources.Load(pathToTravelQuestUI) as GameObject;
			GameObject c = Instantiate(crossPanel, parentOfUI);
			travelQuestUI = c.GetComponent<TravelQuestUI>();
			travelQuestUI.travelQuest = this;
			crossPanel = null;
			Resources.UnloadUnusedAssets();
		}

		travelQuestUI.timeForAd.text = Constants.MinutesToSpeedUpQuestForAd + "min";
		travelQuestUI.SpeedUpPanel.SetActive(true);
		travelQuestUI.moneyInfo.SetActive(true);

		UpdateMoneyInfo();
	}

	/// <summary>
	/// travelQuestUI must exist, so ShowSpeedUpPanel must have run first.
	/// </summary>
	public void HideSpeedPanel()
	{
		travelQuestUI.SpeedUpPanel.SetActive(false);
		travelQuestUI.moneyInfo.SetActive(false);
	}

	IEnumerator DestroyPanel()
	{
		yield return new WaitForSeconds(1);
		Destroy(travelQuestUI.gameObject);
	}

	public void ShowShop()
	{
		// The ad button shows only when a rewarded video is ready; the shop opens through its
		// animator's Open flag.
		if (!IronSource.Agent.isRewardedVideoAvailable())
		{
			travelQuestUI.AdButton.SetActive(false);
		}
		else
		{
			travelQuestUI.AdButton.SetActive(true);
		}

		travelQuestUI.Shop.gameObject.SetActive(true);
		travelQuestUI.Shop.SetBool("Open", true);
	}

	public void ShowMessageAdNotAvailable()
	{
	}

	public void HideShop()
	{
		travelQuestUI.Shop.SetBool("Open", false);
	}

	public void MoneyBuyClicked(int number)
	{
		Purchaser.Instance.BuyShopItem(number);
	}

	public void OfferBigBuy()
	{
		Offers.Instance.BuyBigOffer();
		UpdateMoneyInfo();
	}

	/// <summary>
	/// Runs on every stat change while enabled and when the panel opens; does nothing before the
	/// panel exists.
	/// </summary>
	private void UpdateMoneyInfo()
	{
		if (travelQuestUI != null)
		{
			travelQuestUI.moneyInfoText.text = Constants.Instance.money.ToString();
		}
	}
}
