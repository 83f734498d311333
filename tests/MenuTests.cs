// Jobs J1 to J9 (boot, title, menu, character select, settings, ranking, help) and the menu music rule,
// run through the player's host and scenes against the score server stand-in.
using System.Linq;
using Fenroro;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test reaches its job through GameTest's helpers (server, host, scene loads and the Do
    /// command strings) and starts a score server itself, either directly or through Boot.
    /// </summary>
    public class MenuTests : GameTest
    {
        // Boots from "Initialize" on a fresh host (the server started first) until the title.
        private void Boot()
        {
            // Only starts a server when none is running, so a second Boot in one test (as in J7)
            // reuses that server while Start() still builds a new host.
            if (Server == null)
            {
                StartServer();
            }
            // Start() returns the host, so Load chains onto it; waiting for Title lets the whole
            // boot in Initialize finish before any test step runs.
            Start().Load("Initialize");
            WaitForScene("Title");
            // Starts the title's objects.
            EngineHost.Frame();
        }

        /// <summary>
        /// Two cases: a score posted with its correct check digit is kept as 400 points, and one
        /// whose digit is off by one leaves the player at 0.
        /// </summary>
        [Theory]
        [InlineData(true, 400)]
        [InlineData(false, 0)]
        public void J1_BootChecksTheStoredScoreAndLoadsTitle(bool rightDigit, int points)
        {
            StartServer();
            Start();
            // The score is posted under this device's identifier before Initialize loads, so the
            // boot finds it; adding 1 to the check digit is what makes the wrong case.
            PostScore(SystemInfo.deviceUniqueIdentifier, "Ann", 400, LegacyUtils.ScoreCheckDigit(400) + (rightDigit ? 0 : 1));
            Host.Load("Initialize");
            WaitForScene("Title");
            // Points are read only once Title is reached, after the boot has dealt with the stored
            // score.
            Assert.Equal(points, GameManager.Instance.PlayerInformation.Points);
        }

        [Fact]
        public void J2_ServerDownShowsRetryWhichReachesTitleOnceUp()
        {
            // The server is started and stopped only to get a port that is now closed, so the
            // host's first connection fails.
            StartServer();
            var port = Server.Port;
            StopServer();
            Start(port: port).Load("Initialize");
            WaitUntil(() => Host.Find("RetryButton") != null);
            // TextE holds the error message shown with the retry button.
            Assert.Equal("Connection failed.", TextOf("TextE"));
            // A new server on the same port lets the retry succeed without pointing the host
            // anywhere else; it uses the test's ScoreFile.
            var server = ScoreServer.Server.Start(port, "1.0.0", ScoreFile);
            try
            {
                Do("click RetryButton");
                WaitForScene("Title");
            }
            finally
            {
                // Stopped in finally so the port is freed even when the wait for Title fails.
                server.Stop();
            }
        }

        [Fact]
        public void J2_NewerVersionShowsUpdateWhichOpensTheStore()
        {
            // The server reports version 1.1.0 here, unlike the 1.0.0 of the retry case, which
            // sends the boot down the update path.
            StartServer("1.1.0");
            Start().Load("Initialize");
            WaitUntil(() => Host.Find("UpdateButton") != null);
            Assert.Equal("This application version is old.", TextOf("TextE"));
            Do("click UpdateButton");
            // Opening the store shows up only as an OpenURL line in the log, and the scene stays
            // on Initialize afterwards.
            Assert.Contains("OpenURL: market://details?id=com.example.game", Log);
            Assert.Equal("Initialize", EngineHost.ActiveSceneName);
        }

        [Fact]
        public void J3_FirstRunAsksForANameWithHelp()
        {
            Boot();
            var field = Host.Find("nameInputField").GetComponent<InputField>();
            // The field arrives filled with a generated name, P followed by digits; it is kept to
            // compare after the blank typing below.
            var generated = field.text;
            Assert.Matches("^P[0-9]+$", generated);
            // With no stored name, help opens over the title and START is listed as disabled.
            Assert.NotNull(Host.Find("HelpView(Clone)"));
            Assert.Contains("startButton: \"START\" (disabled)", Do("screen"));
            Do("click HelpCloseButton");
            Assert.Null(Host.Find("HelpView(Clone)"));
            // The command ends in a space, so an empty string is typed; the generated name must
            // survive it rather than be cleared.
            Do("type nameInputField ");
            Assert.Equal(generated, field.text);
            Do("type nameInputField Ann");
            // okButton both stores the typed name under PlayerName and moves on to MainMenu.
            Do("click okButton");
            Assert.Equal("MainMenu", EngineHost.ActiveSceneName);
            Assert.Equal("Ann", PlayerPrefs.GetString("PlayerName"));
        }

        [Fact]
        public void J4_TitleWithANameBlinksAndStarts()
        {
            StartServer();
            Start();
            // A stored name means the title skips the name prompt.
            PlayerPrefs.SetString("PlayerName", "Ann");
            // Opened directly, the title first sends the boot through Initialize.
            Host.Load("Title");
            WaitForScene("Initialize");
            WaitForScene("Title");
            // The detour through Initialize must run without any exception reaching the log.
            Assert.DoesNotContain("Exception", Log);
            // Neither the settings panel nor the ad banner shows on a title that already has a
            // name.
            Assert.Null(Host.Find("settingBG"));
            Assert.False(AdUtility.BannerVisible);
            // The message blinks: it is waited out of sight and back again, each wait limited to
            // 2f, which shows it toggles rather than staying fixed.
            WaitUntil(() => Host.Find("messageBG") == null, 2f);
            WaitUntil(() => Host.Find("messageBG") != null, 2f);
            Do("click startButton");
            Assert.Equal("MainMenu", EngineHost.ActiveSceneName);
        }

        /// <summary>
        /// Every main menu button paired with the scene it must load; both mode buttons lead to
        /// SelectCharacter.
        /// </summary>
        [Theory]
        [InlineData("onlineButton", "SelectCharacter")]
        [InlineData("offlineButton", "SelectCharacter")]
        [InlineData("rankingButton", "ShowRanking")]
        [InlineData("settingButton", "Setting")]
        [InlineData("helpButton", "Help")]
        public void J5_MainMenuButtonsReachTheirScenes(string button, string scene)
        {
            Boot();
            // MainMenu is loaded directly after Boot, skipping the title's start button.
            Host.Load("MainMenu");
            Do("click " + button);
            Assert.Equal(scene, EngineHost.ActiveSceneName);
            // The two buttons that reach SelectCharacter differ only in the IsOffline flag they
            // set.
            if (scene == "SelectCharacter")
            {
                Assert.Equal(button == "offlineButton", GameManager.Instance.IsOffline);
            }
        }

        [Fact]
        public void J6_CharacterSelectStepsThroughSpecies()
        {
            Boot();
            Host.Load("SelectCharacter");
            // One right step from the starting species lands on the last index, Count - 1; two
            // left steps from there land on index 1.
            Do("click RightButton");
            var last = SpeciesContainer.Instance.Count - 1;
            var species = SpeciesContainer.Instance.GetSpeciesVo(new SpeciesId(last));
            Assert.NotNull(Host.Find(SpeciesContainer.Instance.GetPrefab(new SpeciesId(last)).name + "(Clone)"));
            // Each stat bar's x scale is the species stat divided by 100, so a stamina of 80 gives
            // 0.8.
            Assert.Equal(species.Stamina / 100f, Host.Find("StaminaBar").transform.localScale.x);
            Assert.Equal(species.Recovery / 100f, Host.Find("RecoveryBar").transform.localScale.x);
            Assert.Equal(species.Speed / 100f, Host.Find("SpeedBar").transform.localScale.x);
            Assert.Equal(species.Power / 100f, Host.Find("PowerBar").transform.localScale.x);
            // The choice is written to CharIndex at once, before Enter is pressed.
            Assert.Equal(last, PlayerPrefs.GetInt("CharIndex"));
            Do("click LeftButton");
            Do("click LeftButton");
            Assert.Equal(1, PlayerPrefs.GetInt("CharIndex"));
            Do("click BackButton");
            Assert.Equal("MainMenu", EngineHost.ActiveSceneName);
            // After going back and reloading, Enter still uses the stored index 1, reaching
            // Connecting with species id 1.
            Host.Load("SelectCharacter");
            Do("click EnterButton");
            Assert.Equal("Connecting", EngineHost.ActiveSceneName);
            Assert.Equal(1, GameManager.Instance.CurrentSpeciesId.Value);
        }

        [Fact]
        public void J7_SettingOkKeepsEveryOptionAcrossARestart()
        {
            Boot();
            Host.Load("Setting");
            // bgm, se and both reverse toggles are each flipped, so the two sound toggles end off
            // and the reverse toggles end on, as the expected screen lines show.
            Do("toggle bgm");
            Do("toggle se");
            Do("click modeOffButton");
            Do("slide sensitivity 0.8");
            Do("toggle hReverse");
            Do("toggle vReverse");
            Do("type nameInputField Zed");
            Do("click okButton");
            Assert.Equal("MainMenu", EngineHost.ActiveSceneName);
            // A second Boot gives a fresh host on the same server, so what Setting shows
            // afterwards comes from what okButton stored, not from the old scene.
            Boot();
            Host.Load("Setting");
            var screen = Do("screen");
            // Each expected line is matched as a substring of the screen dump, so their order does
            // not matter.
            foreach (var line in new[] { "Toggle bgm: off", "Toggle se: off", "Text modeOff", "Scrollbar sensitivity: 0.8",
                "Toggle hReverse: on", "Toggle vReverse: on", "InputField nameInputField: \"Zed\"" })
            {
                Assert.Contains(line, screen);
            }
        }

        [Fact]
        public void J7_SettingBackRestoresTheStoredSoundFlags()
        {
            Boot();
            Host.Load("Setting");
            Do("toggle bgm");
            Do("toggle se");
            // backButton drops the unsaved toggles: the static BGM and SE flags read true again
            // even though both were switched off.
            Do("click backButton");
            Assert.Equal("MainMenu", EngineHost.ActiveSceneName);
            Assert.True(OptionSetting.BGM);
            Assert.True(OptionSetting.SE);
        }

        [Fact]
        public void J8_RankingListsScoresHighestFirstWithOwnRank()
        {
            StartServer();
            Start();
            // Three scores with valid check digits are posted before the boot: 300, 900, and 500
            // for this device.
            PostScore("other-1", "Bob", 300, LegacyUtils.ScoreCheckDigit(300));
            PostScore("other-2", "Cy", 900, LegacyUtils.ScoreCheckDigit(900));
            PostScore(SystemInfo.deviceUniqueIdentifier, "Ann", 500, LegacyUtils.ScoreCheckDigit(500));
            Host.Load("Initialize");
            WaitForScene("Title");
            Host.Load("MainMenu");
            Do("click rankingButton");
            WaitUntil(() => Host.Find("RankingInfo") != null);
            // This device's 500 sits below 900 and above 300, so its rank is 2.
            Assert.Equal(new[] { "2", "500" }, new[] { TextOf("MyRank"), TextOf("MyScore") });
            var rows = Host.Find("RankingInfo/Content").transform;
            // The content holds 50 rows even with three scores posted; only the first three names
            // are compared.
            Assert.Equal(50, rows.childCount);
            var names = Enumerable.Range(0, 3).Select(i => rows.GetChild(i).Find("PName").GetComponent<Text>().text);
            // Highest first: 900, 500 and 300 give Cy, Ann and Bob.
            Assert.Equal(new[] { "Cy", "Ann", "Bob" }, names);
            Do("click BackButton");
            Assert.Equal("MainMenu", EngineHost.ActiveSceneName);
        }

        [Fact]
        public void J9_HelpPagesBySwipeAndClosesToMainMenu()
        {
            Boot();
            Host.Load("Help");
            // Each left swipe (press on HelpScroll, drag -400 in x, release) turns one page
            // forward; the third swipe still shows HelpPage3, so paging stops there.
            foreach (var page in new[] { "HelpPage2", "HelpPage3", "HelpPage3" })
            {
                Do("down HelpScroll");
                Do("move -400 0");
                Do("up");
                // Half a second lets the page move settle before the page is looked up.
                Host.Wait(0.5f);
                Assert.NotNull(Host.Find(page));
            }
            Do("down HelpScroll");
            // A +400 drag goes back one page, from HelpPage3 to HelpPage2.
            Do("move 400 0");
            Do("up");
            Assert.NotNull(Host.Find("HelpPage2"));
            // Closing help from this scene returns to MainMenu.
            Do("click HelpCloseButton");
            Assert.Equal("MainMenu", EngineHost.ActiveSceneName);
        }

        [Fact]
        public void J23_BgmOptionOffStopsTheMenuMusicAtOnce()
        {
            Boot();
            Host.Load("SelectCharacter");
            // The menu music AudioSource is the value GameManager holds under "bgm".
            var bgm = (AudioSource)Ui.Get(GameManager.Instance, "bgm");
            // One frame after the load lets the music start before it is checked.
            EngineHost.Frame();
            Assert.True(bgm.isPlaying);
            Host.Load("Setting");
            Do("toggle bgm");
            // Toggling the option stops the source at once, with no OK press needed.
            Assert.False(bgm.isPlaying);
        }
    }
}
