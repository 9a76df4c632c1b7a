// A player session for a test: its own PlayerPrefs file, a fresh world, the host's scenes.
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public sealed class Session : IDisposable
    {
        public readonly string PrefsFile;
        public Player Player { get; private set; }

        public Session(string prefsFile = null)
        {
            PrefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".txt");
            Environment.SetEnvironmentVariable("PLAYERPREFS", PrefsFile);
            Player = new Player(echo: false);
        }

        public Session Start(string scene = "0")
        {
            Player.Start(scene);
            return this;
        }

        public Session Run(params string[] commands)
        {
            foreach (var c in commands) Player.Run(c);
            return this;
        }

        /// <summary>Starts the game again on the same PlayerPrefs file, as after a quit.</summary>
        public Session Restart(string scene = "0")
        {
            Environment.SetEnvironmentVariable("PLAYERPREFS", PrefsFile);
            Player = new Player(echo: false);
            return Start(scene);
        }

        /// <summary>Whether the panel's Animator has "Open" set, as the host's screen command lists it.</summary>
        public bool IsOpen(string path) => Player.Find(path)?.GetComponent<Animator>()?.GetBool("Open") == true;

        public string Text(string path) => Player.Find(path).GetComponent<UnityEngine.UI.Text>().text;

        public ModelTeldefen Model() => Player.Find("Model").GetComponent<ModelTeldefen>();

        public bool Logged(string text) => Player.Lines.Any(l => l.Contains(text));

        public void NoExceptions() => Assert.Empty(Engine.Exceptions.Select(e => e.ToString()));

        public void Dispose()
        {
            File.Delete(PrefsFile);
            File.Delete(PrefsFile + ".fbtoken");
        }
    }
}
