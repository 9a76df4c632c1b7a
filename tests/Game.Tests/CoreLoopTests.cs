/*
 * Walks the loop from the map into a level and back. Slot finds a level's slot on the map by the
 * number its text shows, and Active tells whether a named child of the slot is shown; those
 * children mark a slot as current, locked or passed. Tests start from a fresh install, the map or
 * a given level, then play through jumps, hits and wins. They check the map, energy and saved
 * levels afterwards, including after restarts and past the last level, 46.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Pick a level on the map, play it, win or lose, come back.</summary>
    public class CoreLoopTests
    {
        /// <summary>
        /// The level's number text is looked up, and its parent is the slot. First throws when no
        /// slot shows that number.
        /// </summary>
        static GameObject Slot(Session s, int level) =>
            s.Player.Find("LevelContainer").GetComponentsInChildren<UnityEngine.UI.Text>().First(t => t.text == level.ToString()).transform.parent.gameObject;

        /// <summary>
        /// A missing child gives null here, which compares unequal to true, so it counts as not
        /// shown.
        /// </summary>
        static bool Active(GameObject slot, string child) => slot.transform.Find(child)?.gameObject.activeInHierarchy == true;

        [Fact]
        public void ANewInstallGoesThroughTheArmyTutorialBackToTheMapAndIntoLevel1()
        {
            using var s = new Session().Start();
            s.Run("wait 1");
            Assert.Null(s.Player.Find("LvlContainer"));
            s.Run("click Army", "wait 8", "click MotherBubble/Next", "wait 0.5", "click SpiderBubble/Next", "wait 0.5");
            Assert.NotNull(s.Player.Find("fingerOnMap"));
            s.Run("click ToMap", "wait 1");
            // Level 1 is open and level 2 is locked.
            Assert.True(Active(Slot(s, 1), "Current"));
            Assert.True(Active(Slot(s, 2), "Locked"));
            // The tutorial hand sits on the current slot.
            Assert.Equal(s.Player.Find("Current").transform.parent.position, s.Player.Find("TutorialHand").transform.position);
            s.Run("click Current", "wait 1");
            Assert.Equal("LEVEL 1", s.Player.Find("Level").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void LevelButtonsOpenOnlyTheCurrentOrPassedLevelsAndNeedEnergy()
        {
            using var s = new Session().OnMap();
            s.Run("click Locked");
            Assert.Null(s.Player.Find("Game"));
            // With no energy the level does not open, and the zero-energy panel is shown instead.
            s.WithPrefs("Energy=0").Run("click Current", "wait 1");
            Assert.Null(s.Player.Find("Game"));
            Assert.True(s.IsOpen("ZeroEnergy"));
            s.WithPrefs("Energy=3").Run("click Current", "wait 1");
            Assert.NotNull(s.Player.Find("Game"));
            Assert.Equal(1, PlayerPrefs.GetInt("LastEnteredLevel"));
        }

        [Fact]
        public void WinShowsThePanelAndTheMapShowsStarsAndTheNextLevelAfterARestart()
        {
            using var s = new Session().OnMap();
            s.Run("click Current");
            s.WinLevel(1);
            s.NoExceptions();
            Assert.True(s.IsOpen("WinPanel"));
            Assert.Equal("LEVEL 1", s.Player.Find("Title").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("AWESOME", s.Player.Find("Description").GetComponent<UnityEngine.UI.Text>().text);
            s.Run("click ToMap", "wait 1");
            // The map is checked twice, each time followed by a quit and a restart, so stars and
            // the next level must survive being saved and loaded.
            for (int restart = 0; restart < 2; restart++)
            {
                var first = Slot(s, 1);
                Assert.True(Active(first, "Passed"));
                // All three stars are shown on a passed slot.
                Assert.All(new[] { "Star1", "Star2", "Star3" }, star => Assert.True(Active(first.transform.Find("Passed").gameObject, star)));
                Assert.True(Active(Slot(s, 2), "Current"));
                s.Player.Quit();
                s.Restart().Run("wait 1");
            }
            s.Run("click Current", "wait 1");
            Assert.Equal("LEVEL 2", s.Player.Find("Level").GetComponent<UnityEngine.UI.Text>().text);
        }

        static string[] Sections(Session s) =>
            s.Player.Find("Layer1").GetComponentsInChildren<UnityEngine.UI.Image>().Select(i => i.name.Split(' ')[0]).ToArray();

        [Fact]
        public void SwipingScrollsTheMapAndTheCompassLeadsBack()
        {
            using var s = new Session().OnMap();
            Assert.Equal(new[] { "Map0", "Map1" }, Sections(s));
            // Three long drags move the view from the first two sections to the second and third.
            s.Run("swipe -900 0", "wait 4", "swipe -900 0", "wait 4", "swipe -900 0", "wait 4");
            Assert.Equal(new[] { "Map1", "Map2" }, Sections(s));
            Assert.NotNull(s.Player.Find("Kompas"));
            s.Run("click GoToAva", "wait 5");
            // The compass leads back to the first section and then hides itself.
            Assert.Equal(new[] { "Map0" }, Sections(s));
            Assert.Null(s.Player.Find("Kompas"));
        }

        [Fact]
        public void FallingOutCostsEnergyAndPutsEveryItemBack()
        {
            using var s = new Session().AtLevel(2);
            s.Jump();
            // Circle1 is hit and then left by a second jump that falls out.
            s.Run("wait 0.2", "hit Ball Circle1", "wait 0.2");
            s.Jump();
            s.Run("wait 4");
            // Falling out costs one energy, and the level restarts with Circle1 in place again.
            Assert.Equal(9, Constants.Instance.energy);
            Assert.Equal("FirstCircle", s.Player.Find("Ball").transform.parent.name);
            Assert.NotNull(s.Player.Find("Circle1"));
            Assert.True(s.Model().GameInProgress);
        }

        [Fact]
        public void ALossOnLevel1ShowsTheJumpHintAgain()
        {
            using var s = new Session().AtLevel(1);
            s.Jump();
            s.Run("wait 4");
            s.NoExceptions();
            Assert.Equal(9, Constants.Instance.energy);
            // After a loss on level 1 the jump hint is shown again.
            Assert.Equal("Jump when you face the next circle", s.Text("HintBubble/Body/BubbleText"));
        }

        [Theory]
        [InlineData(9, "Bomb")]
        [InlineData(10, "Beam")]
        public void HittingAnEnemyLoses(int level, string enemy)
        {
            using var s = new Session().AtLevel(level);
            s.Jump();
            // Level 9's bomb and level 10's beam each cost one energy and put the ball back.
            s.Run("wait 0.1", "hit Ball " + enemy, "wait 2");
            Assert.Equal(9, Constants.Instance.energy);
            Assert.Equal("FirstCircle", s.Player.Find("Ball").transform.parent.name);
        }

        [Fact]
        public void EveryLevelCanBeWonInTurn()
        {
            using var s = new Session().OnMap();
            s.Run("click Current");
            for (int level = 1; level <= 46; level++)
            {
                s.WinLevel(level);
                Assert.True(s.IsOpen("WinPanel"), "level " + level + " not won");
                // The last level has nowhere to go on, so the loop stops before pressing Next.
                if (level == 46) break;
                // After level 12 the army lesson holds Next; the way on is through the map.
                if (s.Player.Find("Next").GetComponent<UnityEngine.UI.Button>().interactable) s.Run("click Next");
                else s.Run("click ToMap", "wait 1", "click Current");
            }
            s.NoExceptions();
            // Winning all 46 in turn leaves 46 as the highest level.
            Assert.Equal(46, Constants.Instance.maxLevel);
        }

        [Fact]
        public void AfterTheLastLevelNextLeadsToTheMapWhereItStaysTheCurrentOne()
        {
            using var s = new Session().AtLevel(46);
            s.WinLevel(46);
            s.Run("click Next", "wait 2");
            // Past the last level the map keeps 46 as the current one.
            Assert.True(Active(Slot(s, 46), "Current"));
            // A save of the earlier build, with the level after the last one as the current.
            s.WithPrefs("LastPlayedLevel=47").Run("wait 1");
            s.NoExceptions();
            Assert.True(Active(Slot(s, 46), "Current"));
        }
    }
}
