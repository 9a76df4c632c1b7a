/*
 * Drives one game session per test to a level that holds a special item, then checks the item's
 * effect through the positions of named scene objects, global physics settings, the shared
 * Constants instance and the player's log lines. Each test owns its Session through a using
 * declaration, so the session is disposed when the test ends. The static Pos and Turn helpers read
 * transforms through Session.Player.Find at the moment they are called. Timing rests on scripted
 * "wait" commands passed to Session.Run, and most assertions compare state sampled before and
 * after such a wait.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The special items, each in a level that holds it.</summary>
    public class ItemTests
    {
        /// <summary>
        /// Samples the world position at the moment of the call, and Vector3 is a struct, so a
        /// value taken before a wait stays fixed for later comparison.
        /// </summary>
        static Vector3 Pos(Session s, string name) => s.Player.Find(name).transform.position;

        [Theory]
        [InlineData(4, "loop")]
        [InlineData(5, "pingPong")]
        [InlineData(6, "yoyo")]
        [InlineData(7, "none")]
        public void MoversFollowTheirLoopTypes(int level, string loop)
        {
            using var s = new Session().AtLevel(level);
            // minX starts at float.MaxValue and maxX at float.MinValue, the most negative float,
            // so the first sample sets both.
            float minX = float.MaxValue, maxX = float.MinValue;
            // 60 samples taken 0.2 s apart make the 12 s window.
            for (int i = 0; i < 60; i++)
            {
                s.Run("wait 0.2");
                var x = Pos(s, "Mover").x;
                minX = System.Math.Min(minX, x); maxX = System.Math.Max(maxX, x);
            }
            // A 4-unit path at speed 1: each looping type comes back to both ends within 12 s;
            // "none" stops at the last waypoint.
            var end = Pos(s, "Mover");
            s.Run("wait 1");
            // A non-looping mover must sit at its last waypoint and must not move during the extra
            // second.
            if (loop == "none")
            {
                Assert.Equal(new Vector3(2, 3, 0), end);
                Assert.Equal(end, Pos(s, "Mover"));
                return;
            }
            // The ends lie at x = -2 and x = 2. At speed 1, a 0.2 s step can sample up to 0.2
            // units short of a turn, so each range allows 0.25 below the end and 0.01 above it.
            Assert.InRange(minX, -2.01f, -1.75f);
            Assert.InRange(maxX, 1.75f, 2.01f);
            // A looping mover is still travelling, so one second later it must be somewhere other
            // than the sample taken before the wait.
            Assert.NotEqual(end, Pos(s, "Mover"));
        }

        [Fact]
        public void ACurvedPathLeavesTheStraightLineBetweenTwoWaypoints()
        {
            // Level 7's mover: (-2, 1.5) to (2, 1.5), then up to (2, 3), on a curve.
            using var s = new Session().AtLevel(7);
            // off keeps the largest vertical gap from the straight y = 1.5 line. Samples at x ≥
            // 1.9 are skipped because there the path turns up toward (2, 3), and that turn would
            // raise off even without a curve.
            float off = 0;
            for (int i = 0; i < 10; i++)
            {
                s.Run("wait 0.1");
                if (Pos(s, "Mover").x < 1.9f) off = System.Math.Max(off, System.Math.Abs(Pos(s, "Mover").y - 1.5f));
            }
            // A straight path would keep off at 0, so a gap of more than 0.05 shows the curve.
            Assert.True(off > 0.05f);
        }

        [Fact]
        public void TheBallBouncesOffTheReflectorAndCanThenLand()
        {
            // eraserUnlocked starts at 1 here. In EraserIsTaughtOnLevel16WithOneCircleLeft,
            // landing on Circle1 is what sets it and shows the eraser lesson.
            using var s = new Session().AtLevel(16, "eraserUnlocked=1");
            s.Land("Circle1");
            // Jumps when it faces the reflector, as a player aims.
            Vector2 Toward() => (Pos(s, "Reflector") - Pos(s, "Ball")).normalized;
            float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
            // Waits in 0.02 s steps, at most 200 of them (4 s), until the ball's direction out
            // from Circle1 is within about 18 degrees of the direction to the reflector (cos 18° ≈
            // 0.95). If the limit runs out, the jump happens anyway.
            for (int i = 0; i < 200 && Dot((Pos(s, "Ball") - Pos(s, "Circle1")).normalized, Toward()) < 0.95f; i++) s.Run("wait 0.02");
            s.Jump();
            s.Run("wait 0.1");
            // The side of the reflector's face the ball is on, which it stays on after the bounce.
            float Side() => Dot(Pos(s, "Ball") - Pos(s, "Reflector"), s.Player.Find("Reflector").transform.up);
            // Side is the ball's signed offset along the reflector's up axis, and its sign names
            // the face. A positive product of the values before and after the hit means the ball
            // never crossed the reflector.
            float side = Side();
            s.Run("hit Ball Reflector", "wait 0.3");
            Assert.True(Side() * side > 0);
            // The 6 s wait after Circle2 is the same delay the other win checks allow before the
            // win panel is read.
            s.Run("hit Ball Circle2", "wait 6");
            Assert.True(s.IsOpen("WinPanel"));
        }

        [Fact]
        public void RotatingCircleTurnsAroundItsCentre()
        {
            using var s = new Session().AtLevel(8);
            // (0, 1.5, 0) is the centerOfRotating that LevelFilesBuildTheirItemsAsWritten reads
            // from level 8. The rotor must move within 1 s and stay 2 units from that point,
            // compared to 2 decimal places.
            var centre = new Vector3(0, 1.5f, 0);
            var a = Pos(s, "Rotor");
            s.Run("wait 1");
            var b = Pos(s, "Rotor");
            Assert.NotEqual(a, b);
            Assert.Equal(2f, Vector3.Distance(centre, b), 2);
        }

        [Fact]
        public void FreezeStopsMoversUntilTheNextFreeze()
        {
            using var s = new Session().AtLevel(4);
            s.Land("Freeze");
            // Sampled after the landing, so any motion before the freeze is not counted.
            var a = Pos(s, "Mover");
            s.Run("wait 1");
            Assert.Equal(a, Pos(s, "Mover"));
            Assert.True(s.Model().isFreeze);
        }

        [Fact]
        public void GravitronFlipsGravityUntilTheNextLevel()
        {
            using var s = new Session().AtLevel(14);
            s.Land("Gravitron");
            // Physics2D.gravity is a global setting, so the flip outlives the landing and must be
            // undone by the level change. After the win, clicking Next and a 1 s wait, gravity
            // must point down again.
            Assert.True(Physics2D.gravity.y > 0);
            s.Land("Circle2");
            s.Run("wait 6", "click Next", "wait 1");
            Assert.True(Physics2D.gravity.y < 0);
        }

        [Fact]
        public void MagnetDrawsTheBombUntilTheBallJumpsOff()
        {
            using var s = new Session().AtLevel(13);
            // Measured before the landing, so 0.5 s of pull must shorten the distance by more than
            // half a unit.
            var before = Vector3.Distance(Pos(s, "Bomb"), Pos(s, "Magnet"));
            s.Land("Magnet");
            s.Run("wait 0.5");
            Assert.True(Vector3.Distance(Pos(s, "Bomb"), Pos(s, "Magnet")) < before - 0.5f);
            s.Jump();
            // Sampled right after the jump; the bomb must then stay still for 0.5 s.
            var left = Pos(s, "Bomb");
            s.Run("wait 0.5");
            Assert.Equal(left, Pos(s, "Bomb"));
        }

        [Fact]
        public void GhostDropsTheBallThatStays()
        {
            using var s = new Session().AtLevel(15);
            s.Land("Ghost");
            s.Run("wait 3");
            // Energy 9 is read from the shared Constants instance, the same count
            // WithGravityFlippedRisingPastTheTopLoses expects after a loss.
            Assert.Equal(9, Constants.Instance.energy);
        }

        [Fact]
        public void LaserButtonTurnsLasersOff()
        {
            using var s = new Session().AtLevel(10);
            s.Land("LaserSwitch");
            s.Run("hit Ball Beam");
            Assert.Contains("hit ignored: no enabled collider", s.Player.Lines);
        }

        [Fact]
        public void SuperCirclePassesThroughLasersForTwoLandings()
        {
            using var s = new Session().AtLevel(12);
            s.Land("Super");
            s.Jump();
            s.Run("wait 0.1", "hit Ball Beam");
            // The beam hit is dropped by layer, not for lack of a collider. Two more landings
            // (Circle2 by a hit, then Circle3) must still end in a win.
            Assert.Contains("hit ignored: layers 10 and 9", s.Player.Lines);
            s.Run("hit Ball Circle2", "wait 0.2");
            s.Land("Circle3");
            s.Run("wait 6");
            Assert.True(s.IsOpen("WinPanel"));
        }

        [Fact]
        public void SpeedCircleDoublesTheOrbit()
        {
            using var s = new Session().AtLevel(11, "slowUnlocked=1");
            s.Land("Bubble");
            s.Land("Speed");
            // Turn covers 0.25 s of orbit, so a doubled speed gives 2 × rotateVelocity × 0.25
            // degrees. For example, a rotateVelocity of 150 gives 75, compared to one decimal
            // place.
            Assert.Equal(2 * s.Model().rotateVelocity * 0.25f, Turn(s), 1);
        }

        /// <summary>Degrees the ball turns around its circle in 0.25 s.</summary>
        static float Turn(Session s)
        {
            // The ball's parent is taken as the circle it orbits, so the ball must be parented to
            // a circle when Turn is called.
            var ball = s.Player.Find("Ball").transform;
            var centre = ball.parent.position;
            var a = ball.position - centre;
            s.Run("wait 0.25");
            var b = ball.position - centre;
            // Atan2 of the 2D cross and dot products gives the signed angle between the two
            // offsets, and Abs drops the direction. For example, a = (1, 0) and b = (0, 1) give
            // atan2(1, 0) = 90°. A turn of more than 180° in 0.25 s would read as the smaller
            // angle.
            return Mathf.Abs(Mathf.Atan2(a.x * b.y - a.y * b.x, a.x * b.x + a.y * b.y) * Mathf.Rad2Deg);
        }

        [Fact]
        public void ReflectorIsTouched()
        {
            using var s = new Session().AtLevel(16);
            s.Land("Circle1");
            s.Jump();
            s.Run("wait 0.1", "hit Ball Reflector");
            // The touch is shown by the reflector's particle log line rather than by any motion.
            Assert.True(s.Logged("particles: Play reflectorParticle"));
        }
    }
}
