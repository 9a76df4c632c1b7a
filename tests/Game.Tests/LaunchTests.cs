/*
 * Runs a first start of the game and checks that the ad and notification services started. After a
 * quit, it checks that the prefs file holds the first values. It then edits that file and starts
 * again, to show that saved values are read back rather than reset.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class LaunchTests
    {
        [Fact]
        public void FirstLaunchStartsServicesAndSavesFirstValues()
        {
            using var s = new Session().Start();
            s.Run("wait 2", "tree");
            s.NoExceptions();
            Assert.True(s.Logged("log: IronSource.init"));
            Assert.True(s.Logged("log: IronSource.loadInterstitial"));
            Assert.Equal(2, s.Player.Lines.Count(l => l.StartsWith("log: iOS notification scheduled")));
            Assert.Contains("AdManager [AdManager]", s.Player.Lines);

            s.Player.Quit();
            var prefs = File.ReadAllLines(s.PrefsFile);
            foreach (var kv in new[] { "Energy=10", "Money=0", "MaxLevel=1", "LastPlayedLevel=1", "RewindBoost=1", "SlowBoost=1", "EraserBoost=1", "RESTARTFULL123=1" })
                Assert.Contains(kv, prefs);

            // A second launch keeps what the first one saved.
            File.WriteAllLines(s.PrefsFile, prefs.Select(l => l == "Money=0" ? "Money=42" : l));
            // Money is changed in the file before the restart. Seeing Money=42 after the second
            // quit shows the value came from the file, not from first-launch defaults.
            s.Restart().Run("wait 1");
            s.Player.Quit();
            Assert.Contains("Money=42", File.ReadAllLines(s.PrefsFile));
            Assert.Contains("Energy=10", File.ReadAllLines(s.PrefsFile));
        }
    }
}
