/*
 * Tracks how much the army has grown across sessions and pays 50 experience for every 150 buttons
 * gathered. Init reads the army size and the two saved counts, adds the growth since the last
 * visit to the running total and saves both. It then chooses which panel the small bubble will
 * open. Collecting with GetExp keeps any surplus above 150, and GoToLastLevel loads the level
 * after the highest reached.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;


	public class QuestCollectButtons : MonoBehaviour {

		private const int BUTTONS_TO_COLLECT=150;
		private const int EXP_FOR_QUEST = 50;
		public ArmyManager armyManager;

		private int totalButtonsNeededLastTime;
		private int totalButtonsNow;
		private int totalButtonsLast;
		#region UI
		[Header("UI")]
		public Text numberOfButtonsLeftText;
		//3 types
		public GameObject bubbleGetExp;
		public GameObject bubbleCollectMore;
		public GameObject smallBubble;
		private GameObject curPanel;
		#endregion
		#region PP
		private string PP_ButtonsNeededLastTime="butNeededLastTime";
		private string PP_TotalButtonsLastTime="butTotal";
		#endregion

		/// <summary>
		/// Example: saved total 200, current army 260 and saved progress 100 give 160, which
		/// reaches 150 and offers experience. A smaller army lowers the progress, and on a first
		/// run the whole army counts as growth.
		/// </summary>
		public void Init(){
			totalButtonsNow=armyManager._totalNumberOfArmy;
			totalButtonsNeededLastTime=PlayerPrefs.GetInt(PP_ButtonsNeededLastTime);
			totalButtonsLast=PlayerPrefs.GetInt(PP_TotalButtonsLastTime);
			PlayerPrefs.SetInt(PP_TotalButtonsLastTime,totalButtonsNow);
			int t=totalButtonsNow-totalButtonsLast;
			totalButtonsNeededLastTime+=t;
			PlayerPrefs.SetInt(PP_ButtonsNeededLastTime,totalButtonsNeededLastTime);
			if (totalButtonsNeededLastTime>=BUTTONS_TO_COLLECT) {
				SetGetExp();
			} else {
				SetCollectMore();
			}
		}

		private void SetGetExp(){
			// Neither setter shows a panel; they only choose which one SmallBubbleClicked opens.
			curPanel=bubbleGetExp;
		}
		private void SetCollectMore(){
			curPanel=bubbleCollectMore;
			numberOfButtonsLeftText.text=totalButtonsNeededLastTime+"/"+BUTTONS_TO_COLLECT;
		}

		public void SmallBubbleClicked(){
			smallBubble.SetActive(false);
			// curPanel is set only by Init, so Init must run before the bubble is clicked.
			curPanel.SetActive(true);
		}

		public void HideBubbleClicked(){
			curPanel.SetActive(false);
			smallBubble.SetActive(true);
		}

		public void GetExp(){
			Experience.Instance.AddExp(EXP_FOR_QUEST);
			curPanel.SetActive(false);
			// Surplus carries over: 160 becomes 10.
			totalButtonsNeededLastTime-=BUTTONS_TO_COLLECT;
			PlayerPrefs.SetInt(PP_ButtonsNeededLastTime,totalButtonsNeededLastTime);
			SetCollectMore();
		}

		public void GoToLastLevel(){
			GameAnalytics.NewDesignEvent("goToLevelFromCollectButtonsQuest:"+Constants.Instance.maxLevel);
			// The target is the level after maxLevel, saved as last entered and set as current
			// before the scene loads.
			Constants.Instance.SetLevelAsLastEntered(Constants.Instance.maxLevel+1);
			Constants.Instance.currentLevel=Constants.Instance.maxLevel+1;
			armyManager.ShowLoadingScreen();
			SceneManager.LoadSceneAsync("NewMain");
		}
		

	}
