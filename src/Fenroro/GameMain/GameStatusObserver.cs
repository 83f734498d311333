/*
 * Keeps a reactive snapshot of which gem is the local player's ally gem and which is the enemy
 * gem. The snapshot is rebuilt once the game scene finishes initializing and again after every gem
 * transfer event.
 */
using System;
using Obtanix;
using Obtanix.Photon.Serialization;
using UniRx;
using UnityEngine;

namespace Fenroro.GameMain
{
    /// <summary>
    /// ゲームの状態のオブザーバ
    /// </summary>
    public class GameStatusObserver : SingletonBehaviour<GameStatusObserver>
    {
        /// <summary>
        /// 現在の状態
        /// </summary>
        readonly ReactiveProperty<IGameStatus> _currentStatus = new ReactiveProperty<IGameStatus>();

        /// <summary>
        /// 現在の状態
        /// </summary>
        public ReactiveProperty<IGameStatus> CurrentStatus
        {
            get
            {
                return _currentStatus;
            }
        }

        void Start()
        {
            // Initialized replays its value, so this runs even if initialization finished before
            // Start; the transfer listener is added only after the first update.
            GameMainScene.Instance.Initialized.Subscribe(_ =>
            {
                UpdateStatus();
                GameMainScene.Instance.GemTransfered.AddListener(() => UpdateStatus());
            })
            .AddTo(this);
        }

        void UpdateStatus()
        {
            var gems = new Gem[]
            {
                GemManager.Instance.GetGem(TeamId.Red),
                GemManager.Instance.GetGem(TeamId.Blue),
            };

            Debug.Log("UpdateStatus gems length = " + gems.Length);

            var player = CharacterManager.Instance.Player;
            // The red team takes index 0 (the red gem) and any other team index 1, so the ally gem
            // belongs to the player's team and the enemy gem is the other one.
            var inx = player.TeamId == TeamId.Red ? 0 : 1;
            var allyGem = gems[inx];
            var enemyGem = gems[1 - inx];

            // A new GameStatus object is built each time, so the property emits on every update.
            _currentStatus.Value = new GameStatus(allyGem, enemyGem);
        }

        class GameStatus : IGameStatus
        {
            public GameStatus(Gem allyGem, Gem enemyGem)
            {
                AllyGem = allyGem;
                EnemyGem = enemyGem;
            }

            public Gem AllyGem { get; private set; }
            public Gem EnemyGem { get; private set; }
            /// <summary>
            /// Owners are read live from the gems, not captured when the status was built.
            /// </summary>
            public IGemOwner AllyGemOwner { get { return AllyGem.Owner; } }
            public IGemOwner EnemyGemOwner { get { return EnemyGem.Owner; } }
        }
    }
}
