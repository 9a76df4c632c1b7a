/*
 * Plays levels through the session to check what surrounds the core loop: what a win stores in
 * PlayerPrefs, how the win panel counts energy, when the gift, lesson and story panels open,
 * achievement counters, muting, speed tuning, backgrounds and analytics. State passes between the
 * steps of a test through PlayerPrefs and the shared Constants instance, so later asserts read
 * values written by earlier steps, such as a level's "played" flag. Order matters: a level is won
 * before Next, ToMap or ToArmy is clicked, and a lesson is followed before the game is expected to
 * unpause.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Recruits, the win panel's stars, gifts, the tutorial, achievements, sound, speed, backgrounds, analytics.</summary>
    public class LevelExtrasTests
    {
        [Fact]
        public void AWinRecruitsTheLevelsCirclesAndSpecialItems()
        {
            using var s = new Session().AtLevel(4);
            s.WinLevel(4);
            Assert.Equal(1, PlayerPrefs.GetInt("Freeze"));
            // Sums the ints stored under Circle00, Circle01 and Circle02; a total of 3 fits one
            // recruit under each key.
            Assert.Equal(3, Enumerable.Range(0, 3).Sum(c => PlayerPrefs.GetInt("Circle0" + c)));
            Assert.Equal(1, PlayerPrefs.GetInt("4played"));
            s.Run("wait 2");
            // Two seconds after the win, exactly four particle systems under the win panel must be
            // playing.
            Assert.Equal(4, s.Player.Find("WinPanel").GetComponentsInChildren<ParticleSystem>().Count(p => p.isPlaying));
        }

        static string StarEnergy(Session s) => s.Player.Find("StarEnergy").GetComponent<Text>().text;

        [Fact]
        public void TheWinPanelShowsTheStarsAndCountsTheEnergyUpOnEachWinAndStandsStillOnAReplay()
        {
            // Starting from 4 energy, the counted-up total is 4 + StarsOnLevel, for example 7 for
            // three stars.
            using var s = new Session().AtLevel(30, "Energy=4");
            s.WinLevel(30);
            // Only earned stars are present: the number of Star1 to Star3 objects found equals
            // StarsOnLevel.
            Assert.Equal(s.Model().StarsOnLevel, new[] { "Star1", "Star2", "Star3" }.Count(n => s.Player.Find(n) != null));
            Assert.Equal((4 + s.Model().StarsOnLevel).ToString(), StarEnergy(s));
            s.Run("click Next", "wait 1");
            s.WinLevel(31);
            // The win stores 31played, which marks the level as already played for the replay
            // below.
            Assert.Equal(1, PlayerPrefs.GetInt("31played"));
            Assert.Equal(Constants.Instance.energy.ToString(), StarEnergy(s));
            // Goes back to the map and replays through Passed. The loop then samples the
            // StarEnergy text every 0.1 s for 6 s, skipping samples while the text is absent.
            s.Run("click ToMap", "wait 1", "click Passed", "wait 3");
            s.Land("Circle1");
            var shown = new System.Collections.Generic.HashSet<string>();
            for (int i = 0; i < 60; i++)
            {
                s.Run("wait 0.1");
                if (s.Player.Find("StarEnergy") != null) shown.Add(StarEnergy(s));
            }
            // A set that holds only the current energy shows the text never counted up during the
            // replay.
            Assert.Equal(new[] { Constants.Instance.energy.ToString() }, shown);
        }

        [Fact]
        public void EveryFifteenthStartPast30BringsAGiftAndAnAdForAnother()
        {
            using var s = new Session().AtLevel(31);
            // Wins levels 31 to 44, fourteen wins in all, and checks before each one that no gift
            // panel is open. The panel is expected once level 45 starts.
            for (int level = 31; level < 45; level++)
            {
                Assert.False(s.IsOpen("GiftPanel"));
                s.WinLevel(level);
                s.Run("click Next", "wait 1");
            }
            Assert.True(s.IsOpen("GiftPanel"));
            // Sums energy, slow and rewind boosts, so a reward of any of the three kinds raises
            // the total.
            int before = Constants.Instance.energy + Constants.Instance.slowBoost + Constants.Instance.rewindBoost;
            s.Run("click GiftPanel/AnotherGift", "click GiftPanel/Close", "wait 1");
            Assert.True(s.IsOpen("AdGiftPanel"));
            s.Run("click AdGiftPanel/WatchAd", "wait 1");
            Assert.True(s.Logged("IronSource.showRewardedVideo Gift"));
            Assert.True(Constants.Instance.energy + Constants.Instance.slowBoost + Constants.Instance.rewindBoost > before);
        }

        [Fact]
        public void FirstLevelsShowTheJumpHint()
        {
            using var s = new Session().AtLevel(1);
            s.Run("wait 1");
            Assert.Equal("Tap JUMP to jump to the next circle", s.Player.Find("BubbleText").GetComponent<Text>().text);
            Assert.NotNull(s.Player.Find("arrowLevel1"));
        }

        [Fact]
        public void SlowIsTaughtOnLevel11OnTheBubbleCircle()
        {
            using var s = new Session().AtLevel(11);
            // Landing on Bubble pauses the game and sets slowUnlocked. Two BubbleNext clicks then
            // show the hand on SlowBoost. Using the boost removes the hand and unpauses, and the
            // count afterwards is one above the count read before the click.
            s.Land("Bubble");
            Assert.True(s.Model().Pause);
            Assert.Equal(1, PlayerPrefs.GetInt("slowUnlocked"));
            s.Run("click BubbleNext", "click BubbleNext");
            Assert.NotNull(s.Player.Find("SlowBoost/Hand"));
            int slow = Constants.Instance.slowBoost;
            s.Run("click SlowBoost", "wait 0.5");
            Assert.Null(s.Player.Find("SlowBoost/Hand"));
            Assert.Equal(slow + 1, Constants.Instance.slowBoost);
            Assert.False(s.Model().Pause);
        }

        [Fact]
        public void RewindIsTaughtAfterALossWithTwoLandingsOnLevel5()
        {
            // Both lesson prefs start at 0. Landing on Circle1 and then Mover gives two landings,
            // and the jump off Mover with a 4 s wait ends in a loss, after which the lesson pauses
            // the game.
            using var s = new Session().AtLevel(5, "rewindUnlocked=0", "rewindReward=0");
            s.Land("Circle1");
            s.Land("Mover");
            s.Jump();
            s.Run("wait 4");
            Assert.Equal(1, PlayerPrefs.GetInt("rewindUnlocked"));
            Assert.True(s.Model().Pause);
            s.FollowBoostLesson();
            Assert.False(s.Model().Pause);
            Assert.Null(s.Player.Find("RewindBoost/Hand"));
            // After the lesson, the ball is back on Mover, the second circle landed, and the
            // rewind count is 2.
            Assert.Equal("Mover", s.Player.Find("Ball").transform.parent.name);
            Assert.Equal(2, Constants.Instance.rewindBoost);
        }

        [Fact]
        public void EraserIsTaughtOnLevel16WithOneCircleLeft()
        {
            using var s = new Session().AtLevel(16);
            s.Land("Circle1");
            Assert.Equal(1, PlayerPrefs.GetInt("eraserUnlocked"));
            Assert.Equal("ERASER removes one thing", s.Text("BoostBubbleText"));
            s.FollowBoostLesson();
            s.Run("wait 6");
            Assert.True(s.IsOpen("WinPanel"));
        }

        [Fact]
        public void Level12GivesTheSlowRewardAndItsWinPointsToTheArmy()
        {
            // SlowBoost is seeded with 7 but reads 3 once the level starts, with slowReward set to
            // 1. So level 12 sets the slow boost count rather than adding to it.
            using var s = new Session().AtLevel(12, "slowReward=0", "SlowBoost=7");
            Assert.Equal(3, PlayerPrefs.GetInt("SlowBoost"));
            Assert.Equal(1, PlayerPrefs.GetInt("slowReward"));
            s.WinLevel(12);
            s.Run("wait 4");
            Assert.NotNull(s.Player.Find("HandArmy"));
            // Four seconds after the win, the HandArmy pointer is shown and Next is not
            // interactable.
            Assert.False(s.Player.Find("Next").GetComponent<Button>().interactable);
        }

        [Fact]
        public void AStoryCardOpensOnceAtItsLevelAndCanBeShared()
        {
            using var s = new Session();
            // The first start and quit create the save. The restart then seeds LastPlayedLevel=9
            // and storyFreeze=1 before clicking Current, and the story card shown is the bomb one.
            s.Start().Run("wait 1");
            s.Player.Quit();
            s.Restart().Run("wait 1").WithPrefs("LastPlayedLevel=9", "storyFreeze=1").Run("click Current", "wait 3");
            Assert.True(s.IsOpen("StoryPanel"));
            Assert.Equal("The Bomb Squad", s.Player.Find("StoryName").GetComponent<Text>().text);
            Assert.True(s.Logged("Social.ReportProgress storyBomb 100"));
            Assert.Equal(1, PlayerPrefs.GetInt("storyBomb"));
            s.Run("click StoryPanel/Share");
            Assert.True(s.Logged("com.unity3d.player.UnityPlayer.currentActivity.startActivity"));
        }

        [Fact]
        public void JumpsCountTowardTheirAchievement()
        {
            // achievemnts4 starts at 5000. After one jump and a landing, jumps1 is reported
            // complete; the second jump brings the counter to 5002, one per jump.
            using var s = new Session().AtLevel(30, "achievemnts4=5000");
            s.Jump();
            s.Run("wait 0.2", "hit Ball Circle1", "wait 0.2");
            Assert.True(s.Logged("Social.ReportProgress jumps1 100"));
            s.Jump();
            Assert.Equal(5002, PlayerPrefs.GetInt("achievemnts4"));
            Assert.Equal(1, PlayerPrefs.GetInt("jumps1"));
        }

        [Fact]
        public void EventsPlayTheirSoundsAndMuteHoldsAcrossAdsAndRestarts()
        {
            using var s = new Session().AtLevel(30);
            s.Land("Circle1");
            Assert.True(s.Logged("audio: Play jumpHold"));
            // Mute sets AudioListener.pause and musicMute. The pause is checked again after a
            // rewarded video shown straight through AdManager, and again after a full quit and
            // restart.
            s.Run("click Settings", "wait 1", "click SettingsPanel/Mute");
            Assert.True(AudioListener.pause);
            Assert.Equal(1, PlayerPrefs.GetInt("musicMute"));
            Assert.Equal("mutedSprite", s.Player.Find("SettingsPanel/SoundIcon").GetComponent<Image>().sprite.texture.name);
            AdManager.Instance.ShowVideo(AdManager.VIDEO_FOR_SHOP);
            s.Run("wait 1");
            Assert.True(AudioListener.pause);
            s.Player.Quit();
            s.Restart().Run("wait 1", "click Current", "wait 1");
            Assert.True(AudioListener.pause);
        }

        [Fact]
        public void SpeedFollowsTheLossesOfTheFirstTwentyLevels()
        {
            using var s = new Session().AtLevel(20);
            // The jump and 4 s wait give one loss on level 20 before the win, stored as
            // lostOnLevel20=1. Speed stays 150 through the start of level 21 and changes only on
            // entering level 22, where it becomes 150.7, compared to 2 decimal places.
            s.Jump();
            s.Run("wait 4");
            s.WinLevel(20);
            Assert.Equal(1, PlayerPrefs.GetInt("lostOnLevel20"));
            Assert.Equal(150f, s.Model().rotateVelocity);
            s.Run("click Next", "wait 1");
            Assert.Equal(150f, s.Model().rotateVelocity);
            s.WinLevel(21);
            s.Run("click Next", "wait 1");
            // Past level 20 with 1 loss over 20 levels (1/20 = 0 on average): the hard type, 150 + 70/100 per level past 20.
            Assert.Equal(150f + 70f / 100f * 1, s.Model().rotateVelocity, 2);
        }

        [Fact]
        public void TheBackgroundChangesEveryTenLevelsAndTheCameraFollowsTheJump()
        {
            // The background is the first child of BackGround: Forest on level 10, Desert once
            // Next leads to level 11.
            using var s = new Session().AtLevel(10);
            Assert.Equal("Forest(Clone)", s.Player.Find("BackGround").transform.GetChild(0).name);
            s.WinLevel(10);
            s.Run("click Next", "wait 3");
            s.ClosePopups();
            Assert.Equal("Desert(Clone)", s.Player.Find("BackGround").transform.GetChild(0).name);
            s.Run("press Jump", "release Jump", "wait 0.3");
            // 0.3 s after a jump, the orthographic camera's size must be below 5.
            Assert.True(Camera.main.orthographicSize < 5);
        }

        [Fact]
        public void GameEventsSendTheirDesignEvents()
        {
            using var s = new Session().AtLevel(30);
            s.Jump();
            s.Run("wait 4");
            s.WinLevel(30);
            // The single loss taken before the win is sent as the event's value, 1.
            Assert.True(s.Logged("GameAnalytics levels:winWithLoses:level:30 1"));
        }

        [Theory]
        [InlineData(3, false)]
        [InlineData(4, true)]
        public void ToTheArmyFromTheWinPanelExceptOnLevel3(int level, bool loads)
        {
            using var s = new Session().AtLevel(level);
            s.WinLevel(level);
            s.Run("click ToArmy", "wait 1");
            Assert.Equal(loads, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Army");
        }
    }
}
