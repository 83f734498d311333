/*
 * Answers two networked requests through a PUNRequestDispatcher: one for the current gem owners
 * and one for a joining player's team. Team assignments live in teamIdMap, keyed by Photon player
 * ID. The writing side sends the map as an int-valued dictionary through OnPhotonSerializeView,
 * and other clients overwrite their copy with what they receive. Before assigning a team, the map
 * is pruned to players still in the room, so a departed player no longer counts toward team sizes.
 */
using Obtanix.Photon;
using Obtanix.Photon.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UniRx;
using UnityEngine;

namespace Fenroro.GameMain
{
    [RequireComponent(typeof(PhotonView))]
    public class GlobalStateManager : Obtanix.SingletonBehaviour<GlobalStateManager>
    {
        Dictionary<int, TeamId> teamIdMap = new Dictionary<int, TeamId>();

        public IRequest<PUNUnit, GameContext> CurrentGameContextRequest { get; private set; }
        public IRequest<SerializableValue<int>, SerializableValue<TeamId>> NextTeamIdRequest { get; private set; }

        protected override void OnInitialize()
        {
            InitializeRequests();
        }

        // リクエストの初期化
        // ゲームのシーンに入る際は、この流れを元に、リクエストを1つずつ追加していったらいいと思います
        void InitializeRequests()
        {
            // Reuses a dispatcher already on this object or adds one; each request is registered
            // with its own id, 1 or 2, and a name.
            var dispatcher = GetComponent<PUNRequestDispatcher>() ?? gameObject.AddComponent<PUNRequestDispatcher>();

            CurrentGameContextRequest = dispatcher.AddRequest<PUNUnit, GameContext>(
                1,
                GetGameContext,
                "CurrentGameContext"
            );

            NextTeamIdRequest = dispatcher.AddRequest<SerializableValue<int>, SerializableValue<TeamId>>(
                2,
                GetNextTeamId,
                "NextTeamId"
            );
        }

        /// <summary>
        /// Reads each gem's current owner id from GemManager, so GemManager must already hold both
        /// gems when this request is answered.
        /// </summary>
        IObservable<GameContext> GetGameContext(PUNUnit _)
        {
            var redGemOwnerId = GemManager.Instance.GetGem(TeamId.Red).Owner.GemOwnerId;
            var blueGemOwnerId = GemManager.Instance.GetGem(TeamId.Blue).Owner.GemOwnerId;

            var gameContext = new GameContext(redGemOwnerId, blueGemOwnerId);
            return Observable.Return(gameContext);
        }

        /// <summary>
        /// Rebuilt from the current player list, keeping only IDs that already had a team; new
        /// players are added only by GetNextTeamId.
        /// </summary>
        void UpdateTeamIdMap()
        {
            // 退出したプレイヤーを除く
            teamIdMap = PhotonNetwork.playerList
                .Where(x => teamIdMap.ContainsKey(x.ID))
                .ToDictionary(x => x.ID, x => teamIdMap[x.ID]);
        }

        void LogTeamIdMap()
        {
            var sb = new StringBuilder();
            foreach (var item in teamIdMap)
            {
                sb.AppendFormat("({0}), {1}\n", item.Key, item.Value);
            }
            Debug.Log(sb);
        }

        /// <summary>
        /// Example: with 2 Red and 3 Blue entries a new player gets Red; on a tie, including an
        /// empty map, Blue is chosen. A player already in the map keeps the stored team.
        /// </summary>
        IObservable<SerializableValue<TeamId>> GetNextTeamId(SerializableValue<int> playerId)
        {
            UpdateTeamIdMap();

            // 現状で人数の少ないチームを選び、TeamIdを返信する
            TeamId id;

            if (teamIdMap.ContainsKey(playerId.Value))
            {
                // キー参照エラーを防ぐため
                id = teamIdMap[playerId.Value];
            }
            else
            {
                var redCount = teamIdMap.Values.Count(x => x == TeamId.Red);
                var blueCount = teamIdMap.Count - redCount;
                id = redCount < blueCount ? TeamId.Red : TeamId.Blue;
                teamIdMap.Add(playerId.Value, id);
            }

            LogTeamIdMap();

            return Observable.Return(new SerializableValue<TeamId>(id));
        }

        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (stream.isWriting)
            {
                // MasterClientのみ送信できる
                stream.SendNext(teamIdMap.ToDictionary(x => x.Key, x => (int)x.Value));
            }
            else
            {
                // 受信した値で更新
                var rTeamIdMap = (Dictionary<int, int>)stream.ReceiveNext();
                // TeamId values travel as int and are cast back here, and the received map
                // replaces the local one entirely.
                teamIdMap = rTeamIdMap.ToDictionary(x => x.Key, x => (TeamId)x.Value);
            }
        }
    }

    public class GameContext : ISerializableValue
    {
        public GameContext(int redGemOwnerId, int blueGemOwnerId)
        {
            RedGemOwnerId = redGemOwnerId;
            BlueGemOwnerId = blueGemOwnerId;
        }

        [SerializableValueProperty(0)]
        public int RedGemOwnerId { get; private set; }

        [SerializableValueProperty(1)]
        public int BlueGemOwnerId { get; private set; }
    }
}
