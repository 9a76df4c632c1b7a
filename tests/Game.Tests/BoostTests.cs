/*
 * Plays levels 30, 11 and 4 to check each boost. The tests look at its effect on the ball, time,
 * items and the model, at the count saved in PlayerPrefs, and at the shop that opens when the
 * boost is pressed again after use. ScreenPoint turns an item's world position into the screen
 * coordinates the tap command takes.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The three boosts in a level.</summary>
    public class BoostTests
    {
        /// <summary>The screen point of an item, with the level's camera at rest.</summary>
        static string ScreenPoint(Session s, string item)
        {
            // The camera must be at rest for the point to match where the item is drawn.
            var p = Camera.main.WorldToScreenPoint(s.Player.Find(item).transform.position);
            // The coordinates are cut to whole numbers for the tap command.
            return (int)p.x + " " + (int)p.y;
        }

        [Fact]
        public void RewindPutsTheBallBackOnTheCircleItLeftAndSpendsOneBoost()
        {
            using var s = new Session().AtLevel(30);
            s.Land("Circle1");
            s.Run("click RewindBoost");
            var tracking = Camera.main.GetComponent<CameraFilterPack_VHS_Tracking>();
            // The tracking effect is shown only for the rewind's second.
            Assert.True(tracking.enabled);
            s.Run("wait 1");
            Assert.False(tracking.enabled);
            Assert.Equal("FirstCircle", s.Player.Find("Ball").transform.parent.name);
            // The saved count is now 0, and the text on screen matches it.
            Assert.Equal(0, PlayerPrefs.GetInt("RewindBoost"));
            Assert.Equal("0", s.Player.Find("UI").GetComponent<UIController>().RewindText.text);
            s.Land("Circle1");
            s.Run("click RewindBoost", "wait 1");
            // A second rewind with none left opens its shop instead.
            Assert.True(s.IsOpen("ShopRewind"));
        }

        [Fact]
        public void SlowBoostSlowsTimeUntilTheLandingAndDrawsTheJump()
        {
            using var s = new Session().AtLevel(30);
            s.Run("click SlowBoost");
            Assert.Equal(0.4f, Time.timeScale);
            Assert.Equal(0, PlayerPrefs.GetInt("SlowBoost"));
            // The drawn jump path has 15 points.
            Assert.Equal(15, s.Player.Find("Ball/JumpHelper").GetComponent<LineRenderer>().positionCount);
            s.Land("Circle1");
            // Landing puts time back to normal.
            Assert.Equal(1f, Time.timeScale);
            s.Run("click SlowBoost", "wait 1");
            Assert.True(s.IsOpen("ShopSlow"));
        }

        [Fact]
        public void SlowBoostIsFreeOnLevel11()
        {
            using var s = new Session().AtLevel(11, "slowUnlocked=1");
            s.Run("click SlowBoost");
            Assert.Equal(0.4f, Time.timeScale);
            // On level 11, with slowUnlocked set, the saved count stays at 1, so nothing is spent.
            Assert.Equal(1, PlayerPrefs.GetInt("SlowBoost"));
        }

        [Fact]
        public void EraserRemovesATappedItemAndTheLastErasedCircleWins()
        {
            using var s = new Session().AtLevel(30);
            s.Run("click EraserBoost");
            // The game waits, paused, for the item to erase.
            Assert.True(s.Model().Pause);
            Assert.Equal(0, PlayerPrefs.GetInt("EraserBoost"));
            s.Run("tap " + ScreenPoint(s, "Circle3"), "wait 1");
            Assert.Null(s.Player.Find("Circle3"));
            Assert.False(s.Model().Pause);
            s.Land("Circle1");
            s.Land("Circle2");
            s.Run("wait 6");
            // With Circle3 erased, Circle2 is the last circle, and landing there wins.
            Assert.True(s.IsOpen("WinPanel"));
        }

        [Fact]
        public void ARestartBringsTheErasedItemBack()
        {
            using var s = new Session().AtLevel(30);
            s.Run("click EraserBoost", "tap " + ScreenPoint(s, "Circle2"), "wait 1");
            // Falling out restarts the level.
            s.Jump();
            s.Run("wait 4");
            Assert.NotNull(s.Player.Find("Circle2"));
            // The erased circle comes back at full size.
            Assert.Equal(Vector3.one, s.Player.Find("Circle2").transform.localScale);
            s.Run("click EraserBoost", "wait 1");
            Assert.True(s.IsOpen("ShopEraser"));
        }
    
        [Fact]
        public void RewindPutsBackTheFreezeAndTheCircleCount()
        {
            using var s = new Session().AtLevel(4);
            var controller = s.Player.Find("Controller").GetComponent<ControllerTeldefen>();
            s.Land("Freeze");
            Assert.True(s.Model().isFreeze);
            s.Run("click RewindBoost", "wait 1");
            Assert.False(s.Model().isFreeze);
            Assert.Equal("FirstCircle", s.Player.Find("Ball").transform.parent.name);
            // The circle count is back to 3 after the rewind.
            Assert.Equal(3, controller._numberOfCirclesInLevel);
        }
    }
}
