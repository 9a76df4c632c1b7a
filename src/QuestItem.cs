/*
 * Base class for quests, sharing dialogue windows, a progress slider and the current quest with
 * QuestManager's singleton. GetQuest picks a random QuestObject and Init sets the target count
 * before calling the SetQuest hook. ShowQuest opens a dialogue next to ButtonInArmy. OnClickButton
 * then moves the quest through its states: shown becomes started, a started quest hides its
 * window, and other states close it. Subclasses call TargetClicked for each hit; at zero the done
 * dialogue opens and the next click closes the quest and awards q.Experience.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;




    public class QuestItem : MonoBehaviour
    {

        protected float time;

		public List<QuestObject> qs;

		[HideInInspector]
		public QuestObject q;
		[HideInInspector]
		public Transform ButtonInArmy;

        [HideInInspector]
        private Transform currentDialogueWindow;
        [HideInInspector]
        public bool _started = false;
        [HideInInspector]
        public bool _shown = false;
		[HideInInspector]
		public bool _waitingForClosing = false;
		public Sprite imageForQuest;

		[HideInInspector]
		public int numberOfButtonsNeeded=0;
		[HideInInspector]
		public List<ButtonInArmy> buttons;
		private bool _inited=false;

        [HideInInspector]
        public bool available = false;
		[HideInInspector]
		public int _curQuantity;
		/// <summary>
		/// True from Init until CloseQuest; StartQuest leaves it set.
		/// </summary>
		public  bool _notYetStarted=false;

        public void GetQuest()
        {
			// The int Range excludes its upper end, so any entry can be picked; an empty list
			// makes the indexer throw.
			q = qs[UnityEngine.Random.Range(0, qs.Count)];
			numberOfButtonsNeeded=q.numberOfButtons;
			available=true;
        }

        public void Init()
        {
			if (_inited) {
				return;
			}
			_inited = true;
			// Quantity 5 with numberOfButtonsNeeded 3 leaves 3 targets to hit.
			_curQuantity=q.Quantity;
			if (numberOfButtonsNeeded>0) {
				_curQuantity=numberOfButtonsNeeded;
			}
			SetAsAvailable();
        }

        protected virtual void SetQuest() { }

        /// <summary>
        /// The key must hold a DateTime.ToBinary value written as a number string. The result is
        /// the seconds since then: a value stored 90 seconds ago gives 90, and a missing key gives
        /// 0.
        /// </summary>
        public static float ParseTime(string s)
        {
            if (PlayerPrefs.HasKey(s))
            {
                DateTime currentTime = DateTime.Now;
                long temp = Convert.ToInt64(PlayerPrefs.GetString(s));
                DateTime oldDate = DateTime.FromBinary(temp);
                TimeSpan difference = currentTime.Subtract(oldDate);

                return (float)difference.TotalSeconds;
            }
            else
            {
                return 0;
            }
        }

        private void SetAsAvailable()
        {
			_notYetStarted=true;
            available = true;
            SetQuest();
        }

        private void SetAsNotAvailable()
        {
            available = false;
        }

        public void ShowQuest()
        {
            _shown = true;
            // Other quests are hidden before this one becomes current.
            QuestManager.Instance.HideOtherQuests();
            QuestManager.Instance.curQuest = this;
            // A button higher than dialogueWindowMaxYForLookUp gets the look-down window; any
            // other gets the look-up one.
            if (ButtonInArmy.position.y > QuestManager.Instance.dialogueWindowMaxYForLookUp)
            {
                currentDialogueWindow = QuestManager.Instance.dialogueWindowLookDown;
				QuestManager.Instance.dialogueTitleDown.text = q.Title;
				QuestManager.Instance.dialogueDescrDown.text = q.Decription;
            }
            else
            {
                currentDialogueWindow = QuestManager.Instance.dialogueWindowLookUp;
				QuestManager.Instance.dialogueTitleUp.text = q.Title;
				QuestManager.Instance.dialogueDescrUp.text = q.Decription;
            }
            currentDialogueWindow.position = ButtonInArmy.position;
            currentDialogueWindow.gameObject.SetActive(true);
        }

        public void ShowDialogueByClickOnHelper()
        {
            // Reopens the window only during a running quest that isn't waiting to be closed.
            if (_started)
            {
                if (!_waitingForClosing)
                {
                    if (ButtonInArmy.position.y > QuestManager.Instance.dialogueWindowMaxYForLookUp)
                    {
                        currentDialogueWindow = QuestManager.Instance.dialogueWindowLookDown;
						QuestManager.Instance.dialogueTitleDown.text = q.Title;
						QuestManager.Instance.dialogueDescrDown.text = q.Decription;
                    }
                    else
                    {
                        currentDialogueWindow = QuestManager.Instance.dialogueWindowLookUp;
						QuestManager.Instance.dialogueTitleUp.text = q.Title;
						QuestManager.Instance.dialogueDescrUp.text = q.Decription;
                    }
                    currentDialogueWindow.position = ButtonInArmy.position;
                    currentDialogueWindow.gameObject.SetActive(true);
                }
            }
        }

        public void StartQuest()
        {
            _started = true;
            _shown = false;
            currentDialogueWindow.gameObject.SetActive(false);
            QuestManager.Instance.SliderHelper.SetActive(true);
            QuestManager.Instance.greenNotif.SetActive(false);
			// The slider runs from 0 to q.Quantity and counts hits.
			QuestManager.Instance.slider.maxValue = q.Quantity;
			QuestManager.Instance.SetSliderValue(0);
			QuestManager.Instance.SetIcon(imageForQuest);
			InitQuestOnStart();
        }

		protected virtual void InitQuestOnStart(){
		}

        public void CloseQuest()
        {
			_notYetStarted=false;
            QuestManager.Instance.greenNotif.SetActive(false);
            QuestManager.Instance.curQuest = null;
            _started = false;
            _waitingForClosing = false;
            SetAsNotAvailable();
            time = 0;
            QuestManager.Instance.numberOfQuestsDone++;
			// Experience goes through QuestManager, and numberOfQuestsDone rises on every close.
			QuestManager.Instance.AddExperience(q.Experience);
            currentDialogueWindow.gameObject.SetActive(false);
            QuestManager.Instance.SliderHelper.SetActive(false);
        }

        public void ShowDoneQuest()
        {
            _waitingForClosing = true;
            QuestManager.Instance.SetDialogueAsDone();
            currentDialogueWindow.gameObject.SetActive(true);
        }

        public void OnClickButton()
        {
            // Started and neither shown nor done hides the window, shown starts the quest, and any
            // other state closes it, including a done quest waiting for its click.
            if ((_started) && (!_shown) && (!_waitingForClosing))
            {
                currentDialogueWindow.gameObject.SetActive(false);
            }
            else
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
        }

        public void TargetClicked()
        {
            _curQuantity--;
			// With Quantity 3, three hits move the slider to 1, 2 and 3.
			QuestManager.Instance.SetSliderValue(q.Quantity - _curQuantity);
            // Only exactly zero counts as done; later hits go below zero without reopening the
            // done dialogue.
            if (_curQuantity == 0)
            {
                QuestManager.Instance.greenNotif.SetActive(true);
                ShowDoneQuest();
            }
        }
    }
