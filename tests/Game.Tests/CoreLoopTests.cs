using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class CoreLoopTests
    {
        [Fact]
        public void EveryLevelCanBeWonInTurn()
        {
            using var s = new Session().OnMap();
            s.Run("click Current");
            for (int level = 1; level <= 40; level++)
            {
                s.WinLevel(level);
                Assert.True(s.IsOpen("WinPanel"), "level " + level + " not won");
                if (level < 40) s.Run("click Next");
            }
            s.NoExceptions();
            Assert.Equal(40, Constants.Instance.maxLevel);
            Assert.DoesNotContain(s.Player.Lines, l => l.StartsWith("hit ignored"));
        }
    }
}
