/*
 * Checks the core level rules by playing levels through the session. The rules covered are stars
 * earned from time spent before the first landing, which circles must be landed to win, losing
 * with gravity flipped, how long the super circle's layer immunity lasts, and how level files
 * become scene objects. Each test reads results back from Constants, the level model, Physics2D's
 * global settings or the components of the built objects.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules the core loop rests on: stars, circle counting, bounds, immunity, level files.</summary>
    public class LevelRuleTests
    {
        [Theory]
        [InlineData(9, 0, 3)]
        [InlineData(9, 7, 2)]
        [InlineData(9, 13, 1)]
        [InlineData(3, 13, 3)]
        public void StarsFollowTheTurnsPerCircle(int level, float secondsOnFirstCircle, int stars)
        {
            // Waiting on the starting circle before landing lengthens the time that counts toward
            // stars. On level 9, 0 s gives 3 stars, 7 s gives 2 and 13 s gives 1, while level 3
            // still gives 3 after 13 s.
            using var s = new Session().AtLevel(level);
            s.Run("wait " + secondsOnFirstCircle);
            s.Land("Circle1");
            s.Land("Circle2");
            s.Run("wait 6");
            Assert.True(s.IsOpen("WinPanel"));
            Assert.Equal(stars, Constants.Instance.GetStarsOnLevel(level));
        }

        [Fact]
        public void OnlyTheCountedCirclesWinAndEachMustBeLandedOn()
        {
            using var s = new Session().AtLevel(9);
            Assert.Equal(2, s.Model().numberOfCirclesInLevel);
            s.Land("Circle1");
            // Landing one of the two counted circles is not enough, even after a 6 s wait.
            s.Run("wait 6");
            Assert.False(s.IsOpen("WinPanel"));
            s.Land("Circle2");
            s.Run("wait 6");
            Assert.True(s.IsOpen("WinPanel"));
        }

        [Fact]
        public void WithGravityFlippedRisingPastTheTopLoses()
        {
            using var s = new Session().AtLevel(14);
            s.Land("Gravitron");
            s.Jump();
            // After the flip, a jump and 4 s end in a loss that takes energy to 9 and clears
            // isGravityUpsideDown.
            s.Run("wait 4");
            Assert.Equal(9, Constants.Instance.energy);
            Assert.False(s.Model().isGravityUpsideDown);
        }

        [Fact]
        public void GravityFlippedInALevelIsNormalInTheNextEnteredThroughTheMap()
        {
            using var s = new Session().AtLevel(14);
            s.Land("Gravitron");
            s.Land("Circle2");
            // Wins with gravity flipped, then goes to the map and enters the next level. Gravity
            // must point down there, and a jump must end in a loss that leaves energy at 9.
            s.Run("wait 6", "click ToMap", "wait 2", "click Current", "wait 3");
            s.ClosePopups();
            Assert.True(Physics2D.gravity.y < 0);
            s.Jump();
            s.Run("wait 2");
            Assert.Equal(9, Constants.Instance.energy);
        }

        [Fact]
        public void SuperCircleImmunityLastsUntilTheSecondLandingAfterIt()
        {
            using var s = new Session().AtLevel(12);
            s.Land("Super");
            // Collisions between layers 9 and 10 stay ignored through the first landing after
            // Super and resume at the second.
            Assert.True(Physics2D.GetIgnoreLayerCollision(9, 10));
            s.Land("Circle2");
            Assert.True(Physics2D.GetIgnoreLayerCollision(9, 10));
            s.Land("Circle3");
            Assert.False(Physics2D.GetIgnoreLayerCollision(9, 10));
        }

        [Fact]
        public void LevelFilesBuildTheirItemsAsWritten()
        {
            using var s = new Session().AtLevel(6);
            var mover = s.Player.Find("Mover").GetComponent<SWS.splineMove>();
            Assert.Equal(SWS.splineMove.LoopType.yoyo, mover.loopType);
            Assert.Equal(DG.Tweening.PathType.Linear, mover.pathType);
            Assert.Equal(2, mover.pathContainer.waypoints.Length);

            // On a device whose culture writes a decimal comma too.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // Switches to a culture whose decimal separator is a comma, so level numbers must
            // parse the same under either culture. The finally block restores the old culture even
            // when an assert fails, so the switch does not leak into later code on this thread.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                using var laser = new Session().AtLevel(10);
                Assert.Equal(new Vector2(0, 0.3f), (Vector2)laser.Player.Find("Laser").transform.position);
                Assert.Equal(new Vector2(-2, 0.3f), (Vector2)laser.Player.Find("End1").transform.position);
            }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }

            using var reflector = new Session().AtLevel(16);
            Assert.Equal(45f, reflector.Player.Find("Reflector").transform.eulerAngles.z, 1);

            using var rotor = new Session().AtLevel(8);
            var rotate = rotor.Player.Find("Rotor").GetComponent<Rotate>();
            Assert.Equal(new Vector3(0, 1.5f, 0), rotate.centerOfRotating);
            Assert.Equal(30f, rotate.rotateVelocity);

            // A type name the lookup does not know falls back to Circle.
            Assert.Equal(EnumTypeOfObject.Circle, TypeOfObject.getType("no such type"));
        }
    }
}
