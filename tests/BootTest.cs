/*
 * Boots the Initialize scene through the player's host with the server running, checks the scene,
 * and waits until the log mentions wwwCheckVersion.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BootTest : GameTest
    {
        [Fact]
        public void InitializeSceneRunsThroughThePlayersHost()
        {
            StartServer();
            Start().Load("Initialize");
            Assert.Equal("Initialize", EngineHost.ActiveSceneName);
            Assert.Contains("scene Initialize", Do("screen"));
            WaitUntil(() => Log.Contains("wwwCheckVersion"));
        }
    }
}
