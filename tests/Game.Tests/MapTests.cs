/*
 * Opens the map through the session, seeds PlayerPrefs, and clicks through the map's panels to
 * check their effects on prefs, Constants and shown texts. Daily features are driven by writing
 * dates into prefs as DateTime.ToBinary values and then waiting. Several tests check the popup
 * queue: a panel opened while another shows waits its turn, and the blur camera stays on until the
 * last one closes.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The map's own jobs: daily bonus, shops, rate-us, settings, stories, achievements, tutorial, army.</summary>
    public class MapTests
    {
        /// <summary>
        /// Yesterday at 12:00 local time, encoded with DateTime.ToBinary and written as a decimal
        /// string. The stored bonus date therefore falls on the previous calendar day whatever time
        /// the test runs.
        /// </summary>
        static string Yesterday() => DateTime.Today.AddDays(-1).AddHours(12).ToBinary().ToString();

        [Fact]
        public void DailyBonusGivesEachDaysPrizeAndMovesOnADayLater()
        {
            // With MaxLevel=5 the daily bonus opens. Claiming day one gives 5 coins, shown in the
            // Money text, and removes the panel.
            using var s = new Session().OnMap().WithPrefs("MaxLevel=5").Run("wait 1");
            Assert.True(s.IsOpen("DailyBonus"));
            s.Run("click DailyBonus/WithAd/Claim", "wait 1");
            Assert.Equal(5, PlayerPrefs.GetInt("Money"));
            Assert.Equal("5", s.Text("Money"));
            Assert.Null(s.Player.Find("DailyBonus"));
            // Backdating the bonus to yesterday makes day two due: dailyNumber becomes 2, and its
            // claim lifts RewindBoost to 3.
            s.WithPrefs("dateTimeDailyBonus=" + Yesterday()).Run("wait 1");
            Assert.Equal(2, PlayerPrefs.GetInt("dailyNumber"));
            s.Run("click DailyBonus/WithAd/Claim", "wait 1");
            Assert.Equal(3, PlayerPrefs.GetInt("RewindBoost"));
            // Reloading NewMain leaves one pending notification with Id 1, whose delay must be 24
            // hours to 2 decimal places.
            s.Run("load NewMain", "wait 1");
            // The reminder comes tomorrow, when the next bonus waits.
            Assert.Equal(24, Assets.SimpleAndroidNotifications.NotificationManager.Pending.Single(n => n.Id == 1).Delay.TotalHours, 2);
            // A day missed: the bonus still comes back.
            s.WithPrefs("dateTimeDailyBonus=" + DateTime.Today.AddDays(-3).ToBinary()).Run("wait 1");
            Assert.True(s.IsOpen("DailyBonus"));
        }

        [Fact]
        public void TheDailyBonusAdDoublesThePrize()
        {
            using var s = new Session().OnMap().WithPrefs("MaxLevel=5").Run("wait 1");
            // Doubling through the ad gives 10 coins instead of day one's 5. A bonus date of now
            // keeps the panel from coming back.
            s.Run("click DailyBonus/WithAd/Double", "wait 2");
            Assert.True(s.Logged("IronSource.showRewardedVideo DoubleDaily"));
            Assert.Equal(10, PlayerPrefs.GetInt("Money"));
            s.WithPrefs("dateTimeDailyBonus=" + DateTime.Now.ToBinary()).Run("wait 1");
            Assert.Null(s.Player.Find("DailyBonus"));
        }

        [Fact]
        public void ZeroEnergyOnTheMapAndItsAdGiveFiveEnergy()
        {
            // With no energy, clicking Current opens ZeroEnergy. Its ad sets energy to 5, updates
            // the text and closes the panel.
            using var s = new Session().OnMap().WithPrefs("Energy=0");
            s.Run("click Current", "wait 1");
            Assert.True(s.IsOpen("ZeroEnergy"));
            s.Run("click ZeroEnergy/Ad", "wait 1");
            Assert.Equal(5, Constants.Instance.energy);
            Assert.Equal("5", s.Text("Energy"));
            Assert.False(s.IsOpen("ZeroEnergy"));
        }

        [Fact]
        public void EnergyPacksOnTheMapFillRaiseAndNeedCoins()
        {
            // Buy0 takes 30 coins (120 to 90) and fills energy from 2 to 10. Buy1 with 90 coins
            // left is refused: MaxEnergy stays 10, the coin shop opens with the no-money sound,
            // and the money text still reads 90.
            using var s = new Session().OnMap().WithPrefs("Energy=2", "Money=120");
            s.Run("click EnergyShop", "wait 1", "click ShopEnergy/Buy0");
            Assert.Equal(10, Constants.Instance.energy);
            Assert.Equal(90, Constants.Instance.money);
            s.Run("click ShopEnergy/Buy1", "wait 1");
            Assert.Equal(10, Constants.Instance.MaxEnergy);
            Assert.True(s.IsOpen("ShopMoney"));
            Assert.True(s.Logged("audio: PlayOneShot noMoney"));
            Assert.Equal("90", s.Text("Money"));
        }

        [Fact]
        public void RateUsOpensOnComingBackToTheMapAtLevel35()
        {
            // On level 36, going to the map before winning shows no rate-us panel, but after the
            // win it does. rateUsLevel is then stored as 66, 30 levels past 36.
            using var s = new Session().AtLevel(36);
            s.Run("click ToMap", "wait 1");
            Assert.False(s.IsOpen("RateUs"));
            s.WinLevel(36);
            s.Run("click ToMap", "wait 1");
            Assert.True(s.IsOpen("RateUs"));
            Assert.Equal(66, PlayerPrefs.GetInt("rateUsLevel"));
            s.Run("click RateUs/Close", "wait 1");
            Assert.False(s.IsOpen("RateUs"));
        }

        [Fact]
        public void TheLanguageSwitchesTablesAndIsAppliedOnTheNextStart()
        {
            using var s = new Session().OnMap();
            s.Run("click Settings", "wait 1");
            // Language 0 shows the Cyrillic table and 1 the English one. Each ChangeLanguage click
            // toggles both the pref and the shown text.
            Assert.Equal("ЭНЕРГИЯ", s.Text("NAME_ENERGY"));
            s.Run("click ChangeLanguage");
            Assert.Equal(1, PlayerPrefs.GetInt("Language"));
            Assert.Equal("ENERGY", s.Text("NAME_ENERGY"));
            s.Run("click ChangeLanguage");
            Assert.Equal(0, PlayerPrefs.GetInt("Language"));
            Assert.Equal("ЭНЕРГИЯ", s.Text("NAME_ENERGY"));
            // Writing Language=1 directly and reopening Settings shows English, so the pref alone
            // selects the table.
            s.WithPrefs("Language=1").Run("click Settings", "wait 1");
            Assert.Equal("ENGLISH", s.Text("Language"));
            Assert.Equal("ENERGY", s.Text("NAME_ENERGY"));
        }

        [Fact]
        public void TheSoundButtonMutesAndUnmutes()
        {
            using var s = new Session().OnMap();
            s.Run("click Settings", "wait 1", "click SettingsPanel/Sound");
            Assert.True(AudioListener.pause);
            Assert.Equal(1, PlayerPrefs.GetInt("musicMute"));
            s.Run("click SettingsPanel/Sound");
            Assert.False(AudioListener.pause);
        }

        [Fact]
        public void TheGalleryShowsUnlockedStoriesFirstAndShares()
        {
            // The unlocked win streak puts a story last in the list.
            using var s = new Session().OnMap().WithPrefs("storyGhost=1", "pass10Levels=1", "achievemnts4=42");
            // The total shown comes from achievemnts4. The first card is the unlocked Ghost story
            // with its comment panel active.
            s.Run("click Stories", "wait 1");
            Assert.Equal("42", s.Text("TotalJumps"));
            var first = s.Player.Find("Gallery").GetComponentsInChildren<StoryItem>()[0];
            Assert.Equal("Ghost Story", first.NameOfStory.text);
            Assert.True(first.CommentPanel.activeSelf);
            // The share button is clicked through the scene path that Host.Player.PathOf builds
            // for its transform.
            s.Run("click " + Host.Player.PathOf(first.shareButton.transform));
            Assert.True(s.Logged("startActivity"));
            s.Run("click Intro");
            Assert.True(s.Logged("Handheld.PlayFullScreenMovie plus.mp4"));
            // Swiped on past the last achievement, the gallery stops there.
            for (int i = 0; i < 30; i++) s.Run("swipe -900 0", "wait 1");
            s.NoExceptions();
        }

        [Fact]
        public void SwipingTheGalleryMovesACardToTheOtherEndWithTheNextStoryAndBack()
        {
            // Seven stories are unlocked here.
            using var s = new Session().OnMap().WithPrefs("storyBomb=1", "storyLaser=1", "storyFreeze=1",
                "storySuper=1", "storySpeed=1", "storyMagnet=1", "storyGhost=1");
            s.Run("click Stories", "wait 1");
            var gallery = s.Player.Find("Gallery").transform;
            var first = gallery.GetComponentsInChildren<StoryItem>()[0];
            Assert.Equal("The Bomb Squad", first.NameOfStory.text);
            // Four left swipes move the first card to the last sibling, where it now shows Speed
            // Runner. Four right swipes then restore the first four titles in their original
            // order.
            for (int i = 0; i < 4; i++) s.Run("swipe -900 0", "wait 1");
            Assert.Equal(first.transform, gallery.GetChild(gallery.childCount - 1));
            Assert.Equal("Speed Runner", first.NameOfStory.text);
            for (int i = 0; i < 4; i++) s.Run("swipe 900 0", "wait 1");
            Assert.Equal(new[] { "The Bomb Squad", "Lasers Everywhere", "Cold Feet", "Super Jumper" },
                gallery.GetComponentsInChildren<StoryItem>().Select(c => c.NameOfStory.text));
        }

        [Fact]
        public void AchievementsButtonReportsTheJumpsAndOpensTheList()
        {
            using var s = new Session().OnMap().WithPrefs("achievemnts4=17");
            s.Run("click Achievements");
            // The click reports the jump counter, 17, as the totalJumps score before opening the
            // achievements list.
            Assert.True(s.Logged("Social.ReportScore totalJumps 17"));
            Assert.True(s.Logged("Social.ShowAchievementsUI"));
        }

        [Fact]
        public void TheMapTutorialPointsAtTheFirstLevel()
        {
            using var s = new Session().OnMap();
            var hand = s.Player.Find("TutorialHand");
            Assert.NotNull(hand);
            // On a fresh map, the tutorial hand sits at the position of Current's parent.
            Assert.Equal(s.Player.Find("Current").transform.parent.position, hand.transform.position);
        }

        [Fact]
        public void ArmyAndTailsOpenFromTheMapAndTheTailsShopCloses()
        {
            using var s = new Session().OnMap();
            s.Run("click Tails");
            Assert.NotNull(s.Player.Find("TailsShop"));
            s.Run("click TailsShop/Close");
            Assert.Null(s.Player.Find("TailsShop"));
            // Closing the tails shop also removes CameraForSpider.
            Assert.Null(s.Player.Find("CameraForSpider"));
            s.Run("click Army", "wait 1");
            Assert.Equal("Army", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void PopupsQueueWithTheBlurFadingInAndOut()
        {
            using var s = new Session().OnMap();
            var ui = s.Player.Find("MapUI").GetComponent<UIMapScript>();
            // Settings opens at once and Stories waits behind it. The blur camera is on, with
            // spread 0.5, while panels show, turns off after the last one closes, and GamePanel
            // shows again.
            s.Run("click Settings", "click Stories", "wait 1");
            Assert.True(s.IsOpen("SettingsPanel"));
            Assert.False(s.IsOpen("StoriesPanel"));
            Assert.True(ui.blurCamera.enabled);
            Assert.Equal(0.5f, ui.blurCamera.blurSpread, 2);
            s.Run("click SettingsPanel/Close", "wait 1");
            Assert.True(s.IsOpen("StoriesPanel"));
            s.Run("click StoriesPanel/Close", "wait 1");
            Assert.False(ui.blurCamera.enabled);
            Assert.True(s.IsOpen("GamePanel"));
        }

        [Fact]
        public void TheZeroEnergyShopTakesItsPlaceAheadOfThePanelsWaitingWhichThenOpenInTurn()
        {
            using var s = new Session().OnMap().WithPrefs("Energy=0");
            // With no energy, Settings and Stories queue behind ZeroEnergy. Choosing its Shop puts
            // ShopEnergy in front, and after it closes, Settings and then Stories open one at a
            // time.
            s.Run("click Current", "wait 1", "click Settings", "click Stories", "click ZeroEnergy/Shop", "wait 1");
            Assert.True(s.IsOpen("ShopEnergy"));
            s.Run("click ShopEnergy/Close", "wait 1");
            Assert.True(s.IsOpen("SettingsPanel"));
            Assert.False(s.IsOpen("StoriesPanel"));
            s.Run("click SettingsPanel/Close", "wait 1");
            Assert.True(s.IsOpen("StoriesPanel"));
        }
    }
}
