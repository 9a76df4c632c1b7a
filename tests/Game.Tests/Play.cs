// Plays levels the way a player would: jump from circle to circle, landing with the host's "hit".
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Game.Tests
{
    static class Play
    {
        static readonly string[] Counted = { "Circle1", "Circle-Freeze", "SpeedCircle", "SuperCircle", "Magnet", "Gravitron", "Ghost", "ButtonLaser" };

        /// <summary>The names of the circles that count toward a win, in the level file's order.</summary>
        public static string[] Circles(int level) =>
            XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "NewLevels", "lvl" + level + ".xml"))
                .Descendants("Item").Where(i => Counted.Contains((string)i.Element("Type"))).Select(i => (string)i.Element("Name")).ToArray();

        public static void Jump(this Session s) => s.Run("press Jump", "release Jump");

        /// <summary>A jump from the circle the ball is on, landing on the named one.</summary>
        public static void Land(this Session s, string circle) => s.Run("press Jump", "release Jump", "wait 0.2", "hit Ball " + circle, "wait 0.2");

        /// <summary>
        /// From the level's start: every circle in turn, then the win animation. The tutorial's boost
        /// lessons are followed as they come: their bubbles read through, the boost used.
        /// </summary>
        public static void WinLevel(this Session s, int level)
        {
            s.Run("wait 3");
            s.ClosePopups();
            for (int step = 0; step < 20 && s.Model().GameInProgress; step++)
            {
                // The first circle in the level's order still standing and not the one the ball is on
                // (the tutorial may have renamed one "Bubble").
                var next = s.Model().currentLevelItems.FirstOrDefault(c => c != null && c.activeInHierarchy && c != s.Model().currentCircle
                    && c.GetComponent<ControllerCircle>() != null && c.GetComponent<TypeOfObject>().type != EnumTypeOfObject.FirstCircle)?.name;
                if (next == null) break;
                s.Jump();
                s.Run("wait 0.2", "hit Ball " + next, "wait 0.2");
                s.FollowBoostLesson();
            }
            s.Run("wait 6");
        }

        /// <summary>Reads a boost lesson's bubbles and presses the boost its hand points at.</summary>
        public static void FollowBoostLesson(this Session s)
        {
            for (int i = 0; i < 5 && s.Player.Find("BubbleNext") != null; i++) s.Run("click BubbleNext");
            if (s.Player.Find("SlowBoost/Hand") != null) s.Run("click SlowBoost", "wait 0.5");
            if (s.Player.Find("RewindBoost/Hand") != null) s.Run("click RewindBoost", "wait 1");
            if (s.Player.Find("EraserBoost/Hand") != null)
            {
                s.Run("click EraserBoost", "wait 0.3");
                var left = s.Player.Find("Controller").GetComponentsInChildren<ControllerCircle>()
                    .First(c => c.gameObject != s.Model().currentCircle);
                var p = UnityEngine.Camera.main.WorldToScreenPoint(left.transform.position);
                s.Run("tap " + (int)p.x + " " + (int)p.y, "wait 1");
            }
        }

        /// <summary>Closes what a level start puts up (a new story, a reward), as a player taps "close".</summary>
        public static void ClosePopups(this Session s)
        {
            for (int i = 0; i < 5; i++)
            {
                var open = UnityEngine.Object.FindObjectsOfType<UnityEngine.Animator>()
                    .FirstOrDefault(a => a.GetBool("Open") && a.transform.Find("Close") != null);
                if (open == null) return;
                s.Run("click " + Host.Player.PathOf(open.transform) + "/Close", "wait 1");
            }
        }

        static readonly (string key, int level)[] Lessons =
        {
            ("storyFreeze", 4), ("storyBomb", 9), ("storyLaser", 10), ("storySpeed", 11), ("storySuper", 12), ("storyMagnet", 13),
            ("storyGhost", 15), ("storyReflector", 16), ("storyLaserBuilder", 20), ("storyBatman", 25), ("storyFirst35", 35),
            ("rewindUnlocked", 4), ("rewindReward", 4), ("slowUnlocked", 11), ("slowReward", 12), ("eraserUnlocked", 16), ("eraserReward", 17),
        };

        /// <summary>
        /// On the map with the levels before n passed, as the saved progress of a player who got there
        /// (the level's button is then the current one), and into level n.
        /// </summary>
        public static Session AtLevel(this Session s, int n, params string[] saved)
        {
            s.Start().Run("wait 1");
            s.Player.Quit();
            var prefs = File.ReadAllLines(s.PrefsFile).Where(l => !l.StartsWith("LastPlayedLevel=") && !l.StartsWith("MaxLevel=")).ToList();
            prefs.Add("LastPlayedLevel=" + n);
            prefs.Add("MaxLevel=" + (n - 1));
            for (int i = 1; i < n; i++) prefs.Add("PlayedLevel" + i + "=1");
            // The stories and boost lessons of the levels before n, as playing them left them.
            foreach (var (key, level) in Lessons)
                if (level < n) prefs.Add(key + "=1");
            foreach (var kv in saved) { prefs.RemoveAll(l => l.StartsWith(kv.Split('=')[0] + "=")); prefs.Add(kv); }
            File.WriteAllLines(s.PrefsFile, prefs);
            s.Restart().Run("wait 1", "click Current", "wait 3");
            s.ClosePopups();
            return s;
        }

        /// <summary>Changes saved values between two starts, as another session of the game would have left them.</summary>
        public static Session WithPrefs(this Session s, params string[] keyValues)
        {
            s.Player.Quit();
            var keys = keyValues.Select(kv => kv.Split('=')[0] + "=").ToArray();
            var prefs = File.ReadAllLines(s.PrefsFile).Where(l => !keys.Any(l.StartsWith)).Concat(keyValues);
            File.WriteAllLines(s.PrefsFile, prefs);
            return s.Restart().Run("wait 1");
        }

        /// <summary>From a new install: the first visit, then the map built on the next start.</summary>
        public static Session OnMap(this Session s)
        {
            s.Start().Run("wait 1");
            s.Player.Quit();
            return s.Restart().Run("wait 1");
        }
    }
}
