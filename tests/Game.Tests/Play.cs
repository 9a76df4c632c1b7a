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

        /// <summary>From the level's start: every circle in turn, then the win animation.</summary>
        public static void WinLevel(this Session s, int level)
        {
            s.Run("wait 3");
            foreach (var circle in Circles(level))
            {
                s.Jump();
                s.Run("wait 0.2", "hit Ball " + circle, "wait 0.2");
            }
            s.Run("wait 6");
        }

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
            foreach (var kv in saved) { prefs.RemoveAll(l => l.StartsWith(kv.Split('=')[0] + "=")); prefs.Add(kv); }
            File.WriteAllLines(s.PrefsFile, prefs);
            s.Restart().Run("wait 1", "click Current", "wait 3");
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
