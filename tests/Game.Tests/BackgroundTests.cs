/*
 * Checks what happens over time and across the app's life. Prefs are seeded with past timestamps
 * from MinutesAgo, then waits, pause or quit are run. The tests then read energy, the saved prefs
 * file, pending reminders, the active scene, the debug text and the Graphics blit counts.
 */
using System;
using System.IO;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>What runs by itself: energy over time, saving, reminders, the loading scene, the debug text, the camera effects.</summary>
    public class BackgroundTests
    {
        /// <summary>
        /// The time is given as DateTime.ToBinary text, the form the saved timestamps take in these
        /// prefs.
        /// </summary>
        static string MinutesAgo(double minutes) => DateTime.Now.AddMinutes(-minutes).ToBinary().ToString();

        [Fact]
        public void EnergyComesBackFiveEveryHalfHourWhilePlaying()
        {
            // 29.9 minutes ago leaves 6 seconds to the half hour, which the 7-second wait crosses.
            using var s = new Session().OnMap().WithPrefs("Energy=3", "dateTimeConstants=" + MinutesAgo(29.9));
            Assert.Equal(3, Constants.Instance.energy);
            s.Run("wait 7");
            // 3 + 5 = 8, and the on-screen text follows.
            Assert.Equal(8, Constants.Instance.energy);
            Assert.Equal("8", s.Player.Find("Energy").GetComponent<Text>().text);
        }

        [Fact]
        public void TimeAwayRefillsEnergyAndCarriesTheLeftoverMinutes()
        {
            using var s = new Session().OnMap().WithPrefs("Energy=0", "MaxEnergy=30", "dateTimeConstants=" + MinutesAgo(95));
            // 95 minutes hold three half hours, so 3 × 5 = 15.
            Assert.Equal(15, Constants.Instance.energy);
            // The 5 minutes past the third half hour show as about 300 seconds.
            Assert.InRange(Constants.Instance.secondsToGetEnergy, 299, 305);
            s.WithPrefs("Energy=0", "MaxEnergy=10", "dateTimeConstants=" + MinutesAgo(95));
            // The same absence is capped by MaxEnergy, at 10.
            Assert.Equal(10, Constants.Instance.energy);
        }

        [Fact]
        public void PauseSavesAndThePlayTimeCarriesOn()
        {
            using var s = new Session().OnMap().WithPrefs("pplastEntered=100");
            s.Run("wait 5", "pause on");
            var saved = File.ReadAllLines(s.PrefsFile);
            Assert.Contains(saved, l => l.StartsWith("dateTimeConstants="));
            // The play counter goes from 100 up by the roughly 5 seconds played.
            Assert.InRange(int.Parse(saved.First(l => l.StartsWith("pplastEntered=")).Split('=')[1]), 105, 107);
        }

        [Theory]
        [InlineData(0, 3600)]
        [InlineData(3, 3600)]
        [InlineData(5, 0)]
        public void TheEnergyReminderIsSetForTheWholeRefillsWhenAnHourOrMoreIsMissing(int energy, int seconds)
        {
            using var s = new Session().OnMap().WithPrefs("Energy=" + energy);
            s.Player.Quit();
            // Quitting twice still leaves a single reminder, so a second quit does not add a
            // duplicate.
            s.Player.Quit();
            // Energy 0 and 3 each give one reminder an hour away, and energy 5 gives none.
            Assert.Equal(seconds == 0 ? 0 : 1, NotificationManager.Pending.Count(n => n.Id == 2));
            if (seconds > 0) Assert.Equal(seconds, NotificationManager.Pending.Single(n => n.Id == 2).Delay.TotalSeconds);
        }

        [Fact]
        public void TheLoadingSceneShowsItsScreenAndGoesToTheMap()
        {
            using var s = new Session().Start("Loading");
            Assert.NotNull(s.Player.Find("LoadingScreen"));
            s.Run("wait 0.1");
            Assert.Equal("Map", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheDebugTextShowsEachLevelsPlaysAndWins()
        {
            using var s = new Session().AtLevel(2);
            s.Jump();
            s.Run("wait 4");
            // The jump with no target counts as a play, so level 2 shows two plays and one win.
            s.WinLevel(2);
            s.Run("click ToMap", "wait 1");
            Assert.Contains("Level: 2Total played: 2 win: 1", s.Player.Find("WinRateDebug").GetComponent<Text>().text);
        }

        [Fact]
        public void TheCameraEffectsPassTheFrameThroughTheirShaders()
        {
            using var s = new Session().AtLevel(2);
            // Each of the two camera shaders was blitted more than 60 times while the level ran.
            Assert.True(Graphics.Blits["CameraFilterPack/AAA_Blood"] > 60);
            Assert.True(Graphics.Blits["CameraFilterPack/AAA_Super_Computer"] > 60);
            s.Run("click Settings", "wait 1");
            Assert.True(Graphics.Blits[""] > 0);
        }
    }
}
