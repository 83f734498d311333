// Shared test support: a fresh player host per test, with its own PlayerPrefs file, a score server
// stand-in on a free port, and the game's log captured.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public abstract class GameTest : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        private readonly StringWriter log = new StringWriter();
        private readonly TextWriter console = Console.Out;

        protected GameTest()
        {
            Directory.CreateDirectory(folder);
            ScoreFile = Path.Combine(folder, "scores.txt");
            Console.SetOut(log);
        }

        protected string ScoreFile { get; private set; }

        protected ScoreServer.Server Server { get; private set; }

        protected Host Host { get; private set; }

        /// <summary>
        /// Everything the game printed so far.
        /// </summary>
        protected string Log
        {
            get { return log.ToString(); }
        }

        /// <summary>
        /// Starts (or restarts) the score server stand-in with this released version.
        /// </summary>
        protected void StartServer(string releasedVersion = "1.0.0")
        {
            StopServer();
            Server = ScoreServer.Server.Start(0, releasedVersion, ScoreFile);
        }

        protected void StopServer()
        {
            if (Server != null)
            {
                Server.Stop();
                Server = null;
            }
        }

        /// <summary>
        /// A new player host on this test's PlayerPrefs file, pointed at the score server by its port
        /// (a fixed port when the server is down, so that requests fail).
        /// </summary>
        protected Host Start(string version = "1.0.0", int port = 0)
        {
            var proxyPort = port != 0 ? port : Server != null ? Server.Port : 1;
            Host = new Host(Path.Combine(folder, "prefs.json"), version, "http://127.0.0.1:" + proxyPort);
            return Host;
        }

        /// <summary>
        /// Runs a player command and returns what it printed.
        /// </summary>
        protected string Do(string command)
        {
            return Host.Execute(command);
        }

        /// <summary>
        /// Runs frames until the condition holds, failing after the given seconds of game time.
        /// </summary>
        protected void WaitUntil(Func<bool> condition, float seconds = 10f)
        {
            for (var t = 0f; t < seconds; t += EngineHost.FrameTime)
            {
                if (condition())
                {
                    return;
                }
                EngineHost.Frame();
            }
            Assert.True(condition(), "timed out; log:\n" + Tail());
        }

        protected void WaitForScene(string scene, float seconds = 10f)
        {
            WaitUntil(() => EngineHost.ActiveSceneName == scene, seconds);
        }

        protected string TextOf(string name)
        {
            return Host.Find(name).GetComponent<Text>().text;
        }

        /// <summary>
        /// Stores a score on the score server as the game's setscore page does.
        /// </summary>
        protected void PostScore(string id, string name, int score, int checkDigit)
        {
            using (var client = new HttpClient())
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "ID", id }, { "PName", name }, { "Score", score.ToString() }, { "CheckDigit", checkDigit.ToString() },
                    { "Shooter", "0" }, { "Country", "English" },
                });
                client.PostAsync("http://127.0.0.1:" + Server.Port + "/setscore.php", form).Result.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Boots with the name Ann (and what options stores before the boot) to the title, then goes
        /// through the main menu's mode button and Enter on character select, towards a match.
        /// </summary>
        protected void Enter(string modeButton, Action options = null)
        {
            StartServer();
            Start();
            PlayerPrefs.SetString("PlayerName", "Ann");
            if (options != null)
            {
                options();
            }
            Host.Load("Initialize");
            WaitForScene("Title");
            Host.Load("MainMenu");
            Do("click " + modeButton);
            Do("click EnterButton");
        }

        protected string Tail()
        {
            return string.Join("\n", Log.Split('\n').Reverse().Take(40).Reverse());
        }

        public void Dispose()
        {
            Console.SetOut(console);
            StopServer();
            EngineHost.Reset();
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
