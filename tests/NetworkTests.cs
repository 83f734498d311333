// Job J10 (Connecting) and the network under the match: the request round trip of GlobalStateManager's
// requests and the rules of the event dispatcher behind RpcEventManager, through the player's host and scenes.
using System;
using System.Linq;
using System.Reflection;
using Fenroro.GameMain;
using Obtanix.Photon;
using Obtanix.Photon.Serialization;
using UniRx;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Every test enters a match through a mode button and then checks the network path by log
    /// order, by reflection into PUN callbacks or by subscribing to requests and events.
    /// </summary>
    public class NetworkTests : GameTest
    {
        // An online match, once its scene is initialized.
        private void EnterMatch()
        {
            Enter("onlineButton");
            // HasInstance is checked first so Instance is not read before the scene exists.
            WaitUntil(() => GameMainScene.HasInstance && GameMainScene.Instance.IsInitialized);
        }

        // Hands a gem transfer event to this client as PUN hands over a message from that player.
        private static void Deliver(PhotonPlayer sender, GemTransferEventArgs value)
        {
            // Calls the dispatcher's non-public OnEventReceived by reflection with 1 as its first
            // argument, the serialized args and a message info, skipping the network entirely.
            var dispatcher = RpcEventManager.Instance.GetComponent<PUNEventDispatcher>();
            // The info names the chosen sender, so whatever the dispatcher does with the sender
            // sees that player.
            var info = new PhotonMessageInfo(sender, Time.time, dispatcher.GetComponent<PhotonView>());
            typeof(PUNEventDispatcher).GetMethod("OnEventReceived", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(dispatcher, new object[] { 1, value.Serialize(), info });
        }

        /// <summary>
        /// Both modes must end in one of the scenes GameMain0 to GameMain4.
        /// </summary>
        [Theory]
        [InlineData("offlineButton")]
        [InlineData("onlineButton")]
        public void J10_ConnectingLoadsAStageOfflineOrInANewRoomOnline(string modeButton)
        {
            Enter(modeButton);
            WaitUntil(() => EngineHost.ActiveSceneName.StartsWith("GameMain"));
            Assert.Matches("^GameMain[0-4]$", EngineHost.ActiveSceneName);
            if (modeButton == "onlineButton")
            {
                // The online path is proven by the order of these log lines: lobby joined, a
                // random join that fails, then a room created and joined.
                var steps = new[] { "PUN Event : JoinedLobby", "### Try Join Room", "PUN Event : PhotonRandomJoinFailed",
                    "No room to join, CreateRoom", "PUN Event : JoinedRoom" };
                // Each step's first position in the log; a missing later step gives -1, which
                // breaks the ascending order, so checking at[0] >= 0 alone is enough.
                var at = steps.Select(step => Log.IndexOf(step, StringComparison.Ordinal)).ToArray();
                Assert.True(at[0] >= 0 && at.SequenceEqual(at.OrderBy(i => i)), Tail());
                Assert.True(PhotonNetwork.inRoom);
            }
            else
            {
                // Offline never tries to join a room and leaves PUN in offlineMode.
                Assert.DoesNotContain("Try Join Room", Log);
                Assert.True(PhotonNetwork.offlineMode);
            }
        }

        [Fact]
        public void J10_ConnectionLostWhileJoiningGoesBackToSelectCharacter()
        {
            Enter("onlineButton");
            WaitUntil(() => Log.Contains("### Try Join Room"));
            // Dropping the connection once the join has started must send the player back to
            // SelectCharacter with an error logged.
            PUN.Disconnect();
            WaitForScene("SelectCharacter");
            Assert.Contains("[Error]", Log);
        }

        [Fact]
        public void Requests_AreAnsweredByTheMasterAndReachTheCaller()
        {
            EnterMatch();
            // Player 1 is Blue already, so the master puts a new player on Red.
            TeamId? team = null;
            // Both requests are sent before waiting, and their answers arrive only through
            // Subscribe, so the wait polls until both callbacks have run, within 1f.
            GlobalStateManager.Instance.NextTeamIdRequest.Send(new SerializableValue<int>(2)).Subscribe(x => team = x.Value);
            GameContext context = null;
            GlobalStateManager.Instance.CurrentGameContextRequest.Send(PUNUnit.Default).Subscribe(x => context = x);
            WaitUntil(() => team != null && context != null, 1f);
            Assert.Equal(TeamId.Red, team);
            // The context reports the owner ids of the two gems as the gem manager holds them.
            Assert.Equal(GemManager.Instance.GetGem(TeamId.Red).Owner.GemOwnerId, context.RedGemOwnerId);
            Assert.Equal(GemManager.Instance.GetGem(TeamId.Blue).Owner.GemOwnerId, context.BlueGemOwnerId);
        }

        [Fact]
        public void TeamMap_ReadsBackWhatTheMasterWrites()
        {
            EnterMatch();
            var state = GlobalStateManager.Instance;
            // OnPhotonSerializeView runs twice: first writing into an empty stream, then reading a
            // stream built from those bytes, so the team map makes a full write and read round
            // trip on the same object.
            var serialize = typeof(GlobalStateManager).GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.NonPublic);
            var info = new PhotonMessageInfo(PhotonNetwork.player, Time.time, state.GetComponent<PhotonView>());
            var written = new PhotonStream(true, null);
            serialize.Invoke(state, new object[] { written, info });
            serialize.Invoke(state, new object[] { new PhotonStream(false, written.ToArray()), info });
            // Player 1 is still Blue, so a new player goes to Red.
            TeamId? team = null;
            state.NextTeamIdRequest.Send(new SerializableValue<int>(2)).Subscribe(x => team = x.Value);
            // The answer is checked right after Send with no wait, so the callback has already run
            // by then.
            Assert.Equal(TeamId.Red, team);
        }

        [Fact]
        public void GemEvent_ComesBackToTheSenderWithItsValues()
        {
            EnterMatch();
            GemTransferEventArgs got = null;
            RpcEventManager.Instance.GemTransfered.Subscribe(x => got = x);
            var player = CharacterManager.Instance.Player;
            // The enemy base is the one whose team differs from the player's.
            var enemyBase = GemManager.Instance.GetTeamBase(player.TeamId == TeamId.Red ? TeamId.Blue : TeamId.Red);
            var gem = enemyBase.Gem1;
            // Past the cooldown of the scramble at the start.
            EngineHost.RunFrames(2);
            // Scrambling the enemy base returns AToB, with the base as A and the player as B, as
            // the event's owner ids below show.
            Assert.Equal(GemTransferType.AToB, GemManager.Instance.Scramble(player, enemyBase));
            Assert.Equal(new object[] { enemyBase.GemOwnerId, player.GemOwnerId, GemTransferType.AToB },
                new object[] { got.OwnerIdA, got.OwnerIdB, got.Type });
            // The gem moves on receipt only.
            Assert.Same(player, gem.Owner);
        }

        [Fact]
        public void GemEvent_IsTakenFromTheMasterOnly()
        {
            EnterMatch();
            GemTransferEventArgs got = null;
            RpcEventManager.Instance.GemTransfered.Subscribe(x => got = x);
            var player = CharacterManager.Instance.Player;
            var enemyBase = GemManager.Instance.GetTeamBase(player.TeamId == TeamId.Red ? TeamId.Blue : TeamId.Red);
            var transfer = new GemTransferEventArgs { OwnerIdA = enemyBase.GemOwnerId, OwnerIdB = player.GemOwnerId, Type = GemTransferType.AToB };
            // A PhotonPlayer is built through its non-public constructor with false as its
            // argument, giving a second player to send from.
            var other = (PhotonPlayer)Activator.CreateInstance(typeof(PhotonPlayer), BindingFlags.Instance | BindingFlags.NonPublic,
                null, new object[] { false }, null);

            // From that player the event is dropped: nothing reaches GemTransfered and Gem1 stays
            // on the enemy base.
            Deliver(other, transfer);
            Assert.Null(got);
            Assert.Same(enemyBase, enemyBase.Gem1.Owner);
            // The same args sent from PhotonNetwork.player do get through.
            Deliver(PhotonNetwork.player, transfer);
            Assert.NotNull(got);
        }
    }
}
