// Jobs J17 (match HUD), J18 (chat), J14's bars, J13's markers and J23's match sounds, run in an
// offline match through the player's host and the arena scene.
using System.Collections.Generic;
using System.Linq;
using Fenroro.GameMain;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class HudTests : GameTest
    {
        // Boots with these options to the title, then starts an offline match from the menu and
        // waits until the match is initialized.
        private void StartMatch(int controlType = 1, bool se = true)
        {
            Enter("offlineButton", () =>
            {
                // Not a first launch, which would turn an old player's control type to tap mode.
                PlayerPrefs.SetInt("IsInitialLaunch", 0);
                PlayerPrefs.SetInt("ControlType", controlType);
                // The SE preference is stored inverted: se true writes 0 and se false writes 1,
                // and J23 relies on this for both of its cases.
                PlayerPrefs.SetInt("SE", se ? 0 : 1);
            });
            WaitUntil(() => GameMainScene.HasInstance && GameMainScene.Instance.IsInitialized);
            // One frame past initialization, so objects created during it have run a frame before
            // a test reads the HUD or the characters.
            EngineHost.Frame();
        }

        private static Character Player
        {
            get { return CharacterManager.Instance.Player; }
        }

        private static TeamBase EnemyBase
        {
            // The base of the team opposite the player, looked up through the player's TeamId each
            // time it is read.
            get { return GemManager.Instance.GetTeamBase(Player.TeamId.GetEnemyTeamId()); }
        }

        private static string TeamName(TeamId team)
        {
            // Any team other than Blue gets the RED text.
            return CommonText.GetText(team == TeamId.Blue ? TextID.BLUE : TextID.RED);
        }

        // The player takes the enemy gem from the enemy base, as on contact with it.
        private void TakeEnemyGem()
        {
            // GemManager takes one contact per two frames.
            EngineHost.RunFrames(2);
            // Scramble is called directly instead of waiting for physical contact, and the wait
            // lets the change of owner land in a later frame if it is not immediate.
            GemManager.Instance.Scramble(EnemyBase, Player);
            WaitUntil(() => GemManager.Instance.GetGem(EnemyBase.TeamId).Owner == (IGemOwner)Player);
        }

        // The player's name for the lock-on icon of this target: NAME#k, k counting the icons in
        // the order the player lists them.
        private static string IconOf(ITeamObject target)
        {
            // iconMap, read through Ui.Get, maps each target to its icon, and a target without an
            // icon makes the indexer throw KeyNotFoundException.
            var map = (Dictionary<ITeamObject, LockonTargetIcon>)Ui.Get(LockonTargetIconManager.Instance, "iconMap");
            var icons = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name == "LockonTargetIcon(Clone)").ToList();
            // For example, an icon found third in the FindObjectsOfType list gives
            // LockonTargetIcon(Clone)#3.
            return "LockonTargetIcon(Clone)#" + (icons.IndexOf(map[target].gameObject) + 1);
        }

        private static AudioSource MatchSound
        {
            // The tests read one AudioSource for both kinds of sound: clip for the music and
            // LastOneShot for the last effect played.
            get { return GameSoundManager.Instance.GetComponent<AudioSource>(); }
        }

        [Fact]
        public void J17_HudShowsTheHintWithTeamNamesLabelsIconListsAndLockonIcons()
        {
            StartMatch();
            var ally = TeamName(Player.TeamId);
            var enemy = TeamName(Player.TeamId.GetEnemyTeamId());
            // The hint is filled in after the match starts, so the test waits for non-empty text
            // before comparing.
            WaitUntil(() => TextOf("NavigationText").Length > 0);
            // Before any gem moves, the hint joins navigation texts 4 and 6 on two lines, with
            // [enemy] and [ally] replaced by team names. If the player is Blue, for example,
            // [enemy] becomes the RED text.
            Assert.Equal(CommonText.GetNaviText(4).Replace("[enemy]", enemy) + "\n" + CommonText.GetNaviText(6).Replace("[ally]", ally),
                TextOf("NavigationText"));
            TakeEnemyGem();
            // Once the player holds the enemy gem, the hint switches to text 0, with the ally name
            // filled in, followed by text 5.
            Assert.Equal(CommonText.GetNaviText(0).Replace("[ally]", ally) + "\n" + CommonText.GetNaviText(5), TextOf("NavigationText"));
            // Toggling NaviToggle twice must hide NavigationText and then restore it, and Find is
            // expected to give null while it is hidden.
            Do("toggle NaviToggle");
            Assert.Null(Host.Find("NavigationText"));
            Do("toggle NaviToggle");
            Assert.NotNull(Host.Find("NavigationText"));

            WaitUntil(() => Fenroro.GameMain.CharacterContainer.Instance.Characters.Count() == 4);
            // A short wait after the fourth character appears, so the name labels and the icon
            // lists have been built.
            Host.Wait(0.1f);
            var characters = Fenroro.GameMain.CharacterContainer.Instance.Characters.ToArray();
            var labels = UnityEngine.Object.FindObjectsOfType<CharacterNameLabel>().Select(l => l.GetComponent<Text>().text);
            // Names are compared after sorting, so scene order does not matter, but duplicates
            // must still match in count.
            Assert.Equal(characters.Select(c => c.PlayerName).OrderBy(n => n), labels.OrderBy(n => n));
            foreach (var side in new[] { "AllyIcons", "EnemyIcons" })
            {
                var names = Host.Find(side).GetComponentsInChildren<CharacterIcon>().Select(i => ((Text)Ui.Get(i, "text")).text);
                // The boolean equality picks the player's team for AllyIcons and the other team
                // for EnemyIcons, and the player counts among its allies.
                var team = characters.Where(c => (c.TeamId == Player.TeamId) == (side == "AllyIcons")).Select(c => c.PlayerName);
                Assert.Equal(team.OrderBy(n => n), names.OrderBy(n => n));
            }
            // After a click on AllyIconButton the test expects EnemyIconName to exist, and after
            // EnemyIconButton it expects AllyIconName to be gone. Each change gets one second.
            Do("click AllyIconButton");
            Host.Wait(1f);
            Assert.NotNull(Host.Find("EnemyIconName"));
            Do("click EnemyIconButton");
            Host.Wait(1f);
            Assert.Null(Host.Find("AllyIconName"));

            // Every base and other character in front of the player camera has its icon.
            var targets = new ITeamObject[] { GemManager.Instance.BlueTeamBase, GemManager.Instance.RedTeamBase }
                .Concat(characters.Where(c => c != Player))
                .Where(t => PlayerCamera.Instance.Camera.WorldToViewportPoint(t.transform.position).z > 0);
            // A viewport z above 0 means the point lies in front of the camera.
            var map = (Dictionary<ITeamObject, LockonTargetIcon>)Ui.Get(LockonTargetIconManager.Instance, "iconMap");
            // The number of live icons must equal the number of visible targets, so no icon may
            // remain for a target behind the camera.
            Assert.Equal(targets.Count(), UnityEngine.Object.FindObjectsOfType<LockonTargetIcon>().Length);
            Assert.All(targets, t => Assert.True(map.ContainsKey(t)));
        }

        [Fact]
        public void J17_LockonIconsComeAndGoWithTheTargetsVisibility()
        {
            StartMatch();
            WaitUntil(() => Fenroro.GameMain.CharacterContainer.Instance.Characters.Count() == 4);
            var npc = Fenroro.GameMain.CharacterContainer.Instance.Characters.First(c => c.IsNpc);
            // With its Character disabled and its model stopped, the NPC moves only when the test
            // moves it.
            npc.enabled = false;
            npc.Model.Stop();
            var map = (Dictionary<ITeamObject, LockonTargetIcon>)Ui.Get(LockonTargetIconManager.Instance, "iconMap");
            var camera = PlayerCamera.Instance.Camera.transform;
            // Three units behind the camera the NPC must lose its icon, and eight units ahead it
            // must get one. The 0.1 s waits let the icon manager update.
            npc.transform.position = camera.position - camera.forward * 3f;
            Host.Wait(0.1f);
            Assert.False(map.ContainsKey(npc));
            npc.transform.position = camera.position + camera.forward * 8f;
            Host.Wait(0.1f);
            Assert.True(map.ContainsKey(npc));
        }

        [Fact]
        public void J13_StickModeHasNoLockonIconsAndATapSetsNoDestination()
        {
            // Control type 0 is stick mode. After half a second no lock-on icon may exist, and a
            // tap at (640, 390) must leave no destination marker.
            StartMatch(controlType: 0);
            Host.Wait(0.5f);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<LockonTargetIcon>());
            Do("down WorldView 640 390");
            Do("up");
            Assert.Null(Host.Find("DestinationMarker(Clone)"));
        }

        [Fact]
        public void J18_ChatShowsNameAndTextOnTopKeepsTwentyAndSendsNoEmptyMessage()
        {
            StartMatch();
            var log = Host.Find("ChatLog").transform;
            // Nothing follows ChatInput, so this submits an empty message, which must add no log
            // entry.
            Do("type ChatInput ");
            Assert.Equal(0, log.childCount);
            for (int i = 1; i <= 21; i++)
            {
                // Twenty-one messages go in and the log keeps 20, newest first, so message 1 is
                // dropped and message 2 ends at index 19.
                Do("type ChatInput message " + i);
            }
            Assert.Equal(20, log.childCount);
            // Each entry carries the sender's name, here the player's name Ann, above its text.
            Assert.Equal("Ann", log.GetChild(0).Find("Name").GetComponent<Text>().text);
            Assert.Equal("message 21", log.GetChild(0).Find("Text").GetComponent<Text>().text);
            Assert.Equal("message 2", log.GetChild(19).Find("Text").GetComponent<Text>().text);
            // The input field is empty again after a send.
            Assert.Equal("", Host.Find("ChatInput").GetComponent<InputField>().text);
        }

        [Fact]
        public void J14_HealthAndHoldBarsFollowTheStatus()
        {
            StartMatch();
            var health = Host.Find("HealthSlider").GetComponent<Slider>();
            var hold = Host.Find("HoldSlider").GetComponent<Slider>();
            // Holding HoldButton2 for a second uses hold power. The bar shows the used share, 1 -
            // power/max, so 70 of 100 power would read 0.3; the check is to four decimals.
            Do("down HoldButton2");
            Host.Wait(1f);
            Assert.True(hold.value > 0f);
            Assert.Equal(1f - Player.Status.HoldOnPower / Player.Status.MaxHoldOnPower, hold.value, 4);
            Do("up");
            // With Z held down and the enemy base locked through its icon, a second of play must
            // use some health, which the health bar mirrors in the same way.
            Do("key Z down");
            Do("click " + IconOf(EnemyBase));
            Host.Wait(1f);
            Assert.True(health.value > 0f);
            Assert.Equal(1f - Player.Status.Health / Player.Status.MaxHealth, health.value, 4);
        }

        [Fact]
        public void J13_TapShowsTheDestinationMarkerWithASoundAndLockonShowsItsMarker()
        {
            StartMatch();
            // A tap at (640, 390) on WorldView shows the marker and plays the SetPlayerDestination
            // effect last. The marker must then vanish within five seconds.
            Do("down WorldView 640 390");
            Do("up");
            Assert.NotNull(Host.Find("DestinationMarker(Clone)"));
            Assert.Equal("SESetting.SetPlayerDestination", MatchSound.LastOneShot.name);
            WaitUntil(() => Host.Find("DestinationMarker(Clone)") == null, 5f);

            // A click on the enemy base's icon shows LockonEffect with the Lockon sound, and a
            // ground tap afterwards clears the effect.
            Do("click " + IconOf(EnemyBase));
            Assert.NotNull(Host.Find("LockonEffect(Clone)"));
            Assert.Equal("SESetting.Lockon", MatchSound.LastOneShot.name);
            Do("down WorldView 640 390");
            Do("up");
            Assert.Null(Host.Find("LockonEffect(Clone)"));
            // Locking on again must not show a destination marker, and a press and release of
            // StopButton clears the lock-on effect.
            Do("click " + IconOf(EnemyBase));
            Assert.Null(Host.Find("DestinationMarker(Clone)"));
            Do("down StopButton");
            Do("up");
            Assert.Null(Host.Find("LockonEffect(Clone)"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void J23_MatchSoundsFollowTheSEOptionAndTheMusicPlaysOn(bool se)
        {
            StartMatch(se: se);
            // In both cases the BGM clip plays from the start and is still playing after the gem
            // is taken.
            Assert.True(MatchSound.isPlaying);
            Assert.Equal("BgmSetting.Play", MatchSound.clip.name);
            // This icon click plays the Lockon effect itself, so the final check shows GemGet came
            // after it.
            Do("click " + IconOf(EnemyBase));
            TakeEnemyGem();
            Assert.True(MatchSound.isPlaying);
            // With effects off, no one-shot may have played at all: LastOneShot is expected to be
            // null, and ?. turns that into a null name.
            Assert.Equal(se ? "SESetting.GemGet" : null, MatchSound.LastOneShot?.name);
        }
    }
}
