/*
 * Drives the Army scene through a Session. InArmy seeds the saved prefs of a player past both
 * tutorials and enters the army from the map. Each test then clicks by name through Run commands,
 * or calls a button's onClick directly through Tap where many objects share a name. Dialogue and
 * FeedTheHungry bundle the repeated steps of closing a quest dialogue and finishing the hungry
 * citizens' quest. Checks read the game's singletons, PlayerPrefs, the saved prefs file, pending
 * notifications and the active scene after waits let timed work finish.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Army scene's citizens, tutorials, quests, travel, experience and buildings; the Clicker boss.</summary>
    public class ArmyTests
    {
        /// <summary>Taps a button as the host's click does (active and interactable), for one of many same-named citizens.</summary>
        static void Tap(Session s, Button b)
        {
            // A hidden, disabled or non-interactable button fails here with its path, so a test
            // cannot press what a player could not.
            Assert.True(b.gameObject.activeInHierarchy && b.interactable && b.enabled, Host.Player.PathOf(b.transform) + " cannot be tapped");
            // The listeners run directly, then one Frame is called so the next step sees what the
            // click set in motion.
            b.onClick.Invoke();
            s.Player.Frame();
        }

        /// <summary>
        /// Only one of the two dialogue windows is shown at a time, chosen by whether
        /// dialogueWindowLookUp is active, so the Ok of that window is clicked.
        /// </summary>
        static void Dialogue(Session s) =>
            s.Run("click " + (QuestManager.Instance.dialogueWindowLookUp.gameObject.activeSelf ? "DialogueUp" : "DialogueDown") + "/Ok", "wait 0.5");

        /// <summary>The army of a player at level 12 or more, with both tutorials behind them.</summary>
        static Session InArmy(params string[] saved)
        {
            // The four recruit counts add up to 17 citizens (10 + 4 + 2 + 1). Both tutorial flags
            // set to 1 keep either tutorial from starting. Any saved entries passed in are
            // appended after these.
            var s = new Session().OnMap().WithPrefs(new[] { "MaxLevel=20", "Circle00=10", "Circle01=4", "Freeze=2", "Magnet=1", "ppFirstTutorial=1", "ppSecondTutorial=1" }.Concat(saved).ToArray());
            s.Run("click Army", "wait 3");
            return s;
        }

        [Fact]
        public void TheArmyShowsACitizenForEachRecruitAndTheCameraSwipes()
        {
            using var s = InArmy();
            // 17 is the sum of Circle00, Circle01, Freeze and Magnet from InArmy.
            Assert.Equal(17, s.Player.Find("Citizens").transform.childCount);
            // 14 is Circle00 plus Circle01 (10 + 4), so both circle kinds are shown as one count.
            Assert.Equal("x 14", s.Text("ArmyStats/Circle"));
            Assert.Equal("x 2", s.Text("ArmyStats/Freeze"));
            float x = Camera.main.transform.position.x;
            // Only the change in x is checked after a leftward drag, not how far the camera moved.
            s.Run("swipe -300 0", "wait 2");
            Assert.NotEqual(x, Camera.main.transform.position.x);
        }

        [Fact]
        public void TheFirstTutorialRunsOnce()
        {
            using var s = new Session().OnMap();
            // With no tutorial flags saved, the first tutorial starts, and the way back to the map
            // stays hidden while it runs.
            s.Run("click Army", "wait 8");
            Assert.Null(s.Player.Find("ToMap"));
            s.Run("click MotherBubble/Next", "wait 0.5", "click SpiderBubble/Next", "wait 0.5");
            Assert.Equal(1, PlayerPrefs.GetInt("ppFirstTutorial"));
            Assert.Equal("Go back to the map.", s.Text("SpiderText"));
            s.Run("click ToMap", "wait 1", "click Army", "wait 1");
            // On a second visit the mother's bubble is gone because ppFirstTutorial is already 1.
            Assert.Null(s.Player.Find("MotherBubble"));
            Assert.NotNull(s.Player.Find("ToMap"));
        }

        [Fact]
        public void TheSecondTutorialTeachesTheFirstQuestAndAsksForPushes()
        {
            // MaxLevel 12 with only the first tutorial done is what starts the second one.
            using var s = new Session().OnMap().WithPrefs("MaxLevel=12", "Circle00=10", "Freeze=2", "ppFirstTutorial=1");
            s.Run("click Army", "wait 2");
            for (int i = 0; i < 3; i++) s.Run("click SpiderBubble/Next", "wait 0.5");
            s.Run("wait 3", "click Tap", "wait 0.5");
            Dialogue(s);
            // The quest's three targets are tapped one after another.
            for (int i = 0; i < 3; i++) s.Run("click Tap");
            Dialogue(s);
            s.Run("wait 1", "click StartRecovery", "wait 5");
            Assert.True(s.IsOpen("PushPanel(Clone)"));
            Assert.Equal(1, PlayerPrefs.GetInt("ppSecondTutorial"));
            // Finishing the second tutorial sets the shop tutorial's flag as well as its own.
            Assert.Equal(1, PlayerPrefs.GetInt("showShopTutor"));
            s.Run("click PushPanel(Clone)/Ok", "wait 1");
            Assert.Null(s.Player.Find("PushPanel(Clone)"));
        }

        [Fact]
        public void AFindingQuestClosesWithItsExperienceAndTheQuestsComeThreeEveryThreeHours()
        {
            using var s = InArmy();
            // Quests are taken from the live list, so the first FindObject quest that is offered
            // and has a button in the army is used.
            var quest = QuestManager.Instance.quests.OfType<FindObject>().First(q => q.available && q.ButtonInArmy != null);
            Tap(s, quest.ButtonInArmy.GetComponent<ButtonInArmy>().buttonB);
            Dialogue(s);
            // Every target in sight is tapped; only the quest's own count.
            foreach (var target in quest.objs.Where(o => o.button.enabled && o.button.gameObject.activeInHierarchy).ToList())
                Tap(s, target.button);
            Dialogue(s);
            s.Run("wait 2");
            // The gain is rebuilt as the experience left over plus one level's need for each level
            // passed, using the first level's need for every level. For example, a gain of 25
            // against a need of 10 would read as 5 + 10 × 2.
            Assert.Equal(quest.q.Experience, Experience.Instance.currentExp + Experience.Instance.experiences[0].experienceToGet * Experience.Instance.currentLevel);
            Assert.Equal(1, QuestManager.Instance.numberOfQuestsDone);
            s.Run("click ToMap", "wait 1");
            // One quest done leaves one quest saved as available.
            Assert.Equal(1, PlayerPrefs.GetInt("nQuestsAvailable"));
            // Leaving the army sets reminder 4.
            Assert.Contains(Assets.SimpleAndroidNotifications.NotificationManager.Pending, n => n.Id == 4);
            s.Run("click Army", "wait 3");
            // On the next visit two quests have buttons in the army.
            Assert.Equal(2, QuestManager.Instance.quests.Count(q => q.available && q.ButtonInArmy != null) );
        }

        [Fact]
        public void QuittingInTheArmySavesTheQuestWindowAndItsReminder()
        {
            var start = DateTime.Now.AddHours(-1);
            // The saved window start is set an hour back, so it is not the time of entry.
            using var s = InArmy("questManagerPP=" + start.ToBinary());
            // The player stays a while: the window still began an hour before the visit.
            System.Threading.Thread.Sleep(1500);
            s.Player.Quit();
            var saved = System.IO.File.ReadAllLines(s.PrefsFile).Single(l => l.StartsWith("questManagerPP=")).Split('=')[1];
            // The saved start must still be within half a second of the seeded one after 1.5
            // seconds in the army. A value rewritten to the quit time would be about 1.5 seconds
            // off and fail.
            Assert.InRange((DateTime.FromBinary(long.Parse(saved)) - start).TotalSeconds, -0.5, 0.5);
            Assert.Contains(Assets.SimpleAndroidNotifications.NotificationManager.Pending, n => n.Id == 4);
        }

        /// <summary>Takes the hungry citizens' quest and feeds them, for its 20 experience.</summary>
        static void FeedTheHungry(Session s)
        {
            // The quests on offer are drawn anew at each visit.
            HungryQuest Feed() => QuestManager.Instance.quests.OfType<HungryQuest>().First();
            // Each pass leaves for the map and comes back, so that a new set of quests is drawn.
            // This stops after 20 visits or as soon as the hungry quest is offered with a button.
            for (int i = 0; i < 20 && !(Feed().available && Feed().ButtonInArmy != null); i++) s.Run("click ToMap", "wait 1", "click Army", "wait 3");
            var feed = Feed();
            Tap(s, feed.ButtonInArmy.GetComponent<ButtonInArmy>().buttonB);
            Dialogue(s);
            // The buttons are copied to a list first, so the loop runs over the copy rather than
            // over feed.buttons while it is being tapped.
            foreach (var hungry in feed.buttons.ToList()) Tap(s, hungry.buttonB);
            // All three hungry citizens have been fed.
            Assert.Equal("3/3", s.Text("QuestValue"));
            Dialogue(s);
        }

        [Fact]
        public void HungryCitizensAreFedOneByOneAndTheExperienceTextEndsOnTheGain()
        {
            using var s = InArmy("currentLevelOfExp=3");
            FeedTheHungry(s);
            s.Run("wait 2");
            // At level 3 the 20 gained are shown before the slash, against the figure after it.
            Assert.Equal("20/130", s.Text("ExpValue"));
        }

        [Fact]
        public void AGainOverTwoLevelsGivesEachLevelsGiftsAndABoostGiftKeepsItsAmount()
        {
            // Level 0 (10 to go) gives tail 0 and 1 rewind; level 1 (50) gives 2 rewinds and 2 erasers.
            using var s = InArmy("currentLevelOfExp=0", "currentExp=45", "shopItem2=1");
            int rewind = Constants.Instance.rewindBoost, eraser = Constants.Instance.eraserBoost;
            FeedTheHungry(s);
            s.Run("wait 3");
            // Start 45 + 20 = 65. Level 0 takes 10, leaving 55, and level 1 takes 50, leaving 5,
            // so the saved level is 2.
            Assert.Equal(2, PlayerPrefs.GetInt("currentLevelOfExp"));
            Assert.Equal(1, PlayerPrefs.GetInt("shopItem0"));
            // Three rewinds are added (1 from level 0 and 2 from level 1), and two erasers. The
            // already owned shopItem2 does not affect these amounts.
            Assert.Equal(rewind + 3, Constants.Instance.rewindBoost);
            Assert.Equal(eraser + 2, Constants.Instance.eraserBoost);
        }

        [Fact]
        public void TheTravelQuestSpeedsUpByCoinsOrAdsAndClosesWithItsExperience()
        {
            using var s = InArmy("Money=100");
            var travel = QuestManager.Instance.travelQuest;
            Tap(s, travel.ButtonInArmy.GetComponent<ButtonInArmy>().buttonB);
            s.Run("click " + (travel.dialogueWindowLookUp.gameObject.activeSelf ? "TravelDialogueUp" : "TravelDialogueDown") + "/Ok", "wait 1");
            Assert.Equal(1, PlayerPrefs.GetInt("travelStarted"));
            // A fresh travel shows just under 60 minutes.
            Assert.StartsWith("59:5", s.Text("TravelTime"));
            s.Run("click TravelHelper/Helper", "wait 0.5");
            Assert.Equal("15", s.Text("SpeedUp/Price"));
            s.Run("click SpeedUp/ByAd", "wait 1");
            // Watching the ad takes 20 minutes off.
            Assert.StartsWith("39:5", s.Text("TravelTime"));
            s.Run("click TravelHelper/Helper", "click SpeedUp/ByCoins", "wait 0.5");
            // Speeding up by coins after the ad costs 9, less than the 15 shown before it.
            Assert.Equal(100 - 9, Constants.Instance.money);
            s.Run("click " + (travel.dialogueWindowLookUp.gameObject.activeSelf ? "TravelDialogueUp" : "TravelDialogueDown") + "/Ok", "wait 1");
            Assert.Equal(0, PlayerPrefs.GetInt("travelStarted"));
            // Ending the travel clears travelStarted and moves on to the next travel quest.
            Assert.Equal(1, PlayerPrefs.GetInt("travelCurrentQuest"));
        }

        [Fact]
        public void ATravelStartedEarlierGoesOnFromItsSavedTimeAndIsRemindedOf()
        {
            using var s = InArmy("travelStarted=1", "travelCurrentQuest=0", "travelTimeSinceLastEnter=" + DateTime.Now.AddMinutes(-30).ToBinary());
            // Started 30 minutes ago, so about 29:5x of the hour is left.
            Assert.StartsWith("29:5", s.Text("TravelTime"));
            s.Run("click ToMap", "wait 1");
            // Reminder 3 is set for the time left, about 29 to 30 minutes, checked with a window
            // of 28 to 31.
            Assert.Contains(Assets.SimpleAndroidNotifications.NotificationManager.Pending, n => n.Id == 3 && n.Delay.TotalMinutes > 28 && n.Delay.TotalMinutes < 31);
        }

        [Fact]
        public void CollectingTheButtonsGivesExperienceAndTheNextLevelOpens()
        {
            using var s = InArmy("butNeededLastTime=140", "butTotal=7");
            s.Run("click SmallBubble");
            Assert.NotNull(s.Player.Find("BubbleGetExp"));
            s.Run("click GetExp", "wait 2");
            // Collecting the buttons brings the total gain to 50, with each level passed counted
            // as 10.
            Assert.Equal(50, Experience.Instance.currentExp + 10 * Experience.Instance.currentLevel);
            // The collected count restarts at 0 against a new target.
            Assert.Equal("0/150", s.Player.Find("CollectButtons").GetComponent<QuestCollectButtons>().numberOfButtonsLeftText.text);
            s.Run("click ToMap", "wait 1", "click Army", "wait 3", "click SmallBubble", "click GoToLastLevel", "wait 1");
            // With MaxLevel saved as 20, the level entered is 21.
            Assert.Equal(21, Constants.Instance.currentLevel);
            Assert.Equal("NewMain", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ANewArmyLevelGivesItsGiftAndRestoresABuildingForGood()
        {
            using var s = InArmy("currentExp=5");
            // 5 + 10 = 15 passes level 0's need of 10, so level 1 is reached.
            Experience.Instance.AddExp(10);
            s.Run("wait 1");
            Assert.Equal(1, PlayerPrefs.GetInt("currentLevelOfExp"));
            Assert.NotNull(s.Player.Find("GiftPanel"));
            Assert.Equal(1, PlayerPrefs.GetInt("shopItem0"));
            s.Run("click StartRecovery", "wait 4");
            Assert.NotNull(s.Player.Find("Building1/After"));
            s.Run("click ToMap", "wait 1", "click Army", "wait 1");
            Assert.NotNull(s.Player.Find("Building1/After"));
            // Only the first building is restored by this level.
            Assert.Null(s.Player.Find("Building2/After"));
        }

        [Fact]
        public void TheFamilyShowsTheSavedChildren()
        {
            using var s = InArmy("NumberOfSavedChildren=3", "RecentlySaved=1");
            // Three of the seven child slots exist, matching NumberOfSavedChildren.
            Assert.Equal(3, Enumerable.Range(1, 7).Count(i => s.Player.Find("Child" + i) != null));
            // With RecentlySaved set, the happy mother is shown and the sad one is not.
            Assert.NotNull(s.Player.Find("MotherFun"));
            Assert.Null(s.Player.Find("MotherSad"));
        }

        [Fact]
        public void TheArmysBossButtonLeadsToTheClickerBossWhoFallsToTapsAndGoesBackToTheMap()
        {
            using var s = InArmy();
            s.Run("click Boss", "wait 1");
            Assert.Equal("ClickerBoss", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            var hp = s.Player.Find("BossHP").GetComponent<Slider>();
            s.Run("tap 500 500");
            // One tap brings the boss's health to 37.
            Assert.Equal(37, hp.value);
            s.Run("wait 1");
            // It is 38 again a second later, so health comes back over time.
            Assert.Equal(38, hp.value);
            // At most 60 more taps, stopping as soon as health reaches 0.
            for (int i = 0; i < 60 && hp.value > 0; i++) s.Run("tap 500 500");
            s.Run("wait 3");
            Assert.Equal("Map", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
    }
}
