/*
 * Shows a navigation message on a text label that follows the game status stream. For each status
 * it works out who holds the ally gem and who holds the enemy gem. It then looks up the message
 * for that pair and the ally team in NavigationMessageMap. Visible simply activates or deactivates
 * this GameObject.
 */
using Obtanix;
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;

namespace Fenroro.GameMain
{
    public class NavigationFrame : MonoBehaviour
    {

        public bool Visible
        {
            get { return this.gameObject.activeSelf; }
            set { this.gameObject.SetActive(value); }
        }

        [SerializeField]
        private Text text;

        private NavigationMessageMap messageMap;

        /// <summary>
        /// Unity calls Start only once the object is first active, so the subscription begins then;
        /// each new status rewrites the label.
        /// </summary>
        private void Start()
        {
            this.messageMap = new NavigationMessageMap();

            GameStatusObserver.Instance.CurrentStatus
                .Subscribe(currentStatus => this.text.text = this.GetMessage(currentStatus));
        }

        private string GetMessage(IGameStatus status)
        {
            // A null status clears the label.
            if (status == null) return string.Empty;

            var allyGemOwnerType = GetAllyGemOwnerType(status);
            var enemyGemOwnerType = GetEnemyGemOwnerType(status);

            return this.messageMap.GetMessage(allyGemOwnerType, enemyGemOwnerType, status.AllyTeamId());
        }

        private GemOwnerType GetAllyGemOwnerType(IGameStatus status)
        {
            // Checks run in a fixed priority: the player, then a non-base ally carrier, a non-base
            // enemy carrier, the ally base and the enemy base. The first match wins, and no match
            // throws InvalidOperationException.
            if (status.PlayerHasAllyGem())
            {
                return GemOwnerType.Player;
            }
            else if (status.AllyHasAllyGem(isTeamBase: false))
            {
                return GemOwnerType.Ally;
            }
            else if (status.EnemyHasAllyGem(isTeamBase: false))
            {
                return GemOwnerType.Enemy;
            }
            else if (status.AllyHasAllyGem(isTeamBase: true))
            {
                return GemOwnerType.AllyBase;
            }
            else if (status.EnemyHasAllyGem(isTeamBase: true))
            {
                return GemOwnerType.EnemyBase;
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        private GemOwnerType GetEnemyGemOwnerType(IGameStatus status)
        {
            // Uses the same priority order as for the ally gem, applied to the enemy gem.
            if (status.PlayerHasEnemyGem())
            {
                return GemOwnerType.Player;
            }
            else if (status.AllyHasEnemyGem(isTeamBase: false))
            {
                return GemOwnerType.Ally;
            }
            else if (status.EnemyHasEnemyGem(isTeamBase: false))
            {
                return GemOwnerType.Enemy;
            }
            else if (status.AllyHasEnemyGem(isTeamBase: true))
            {
                return GemOwnerType.AllyBase;
            }
            else if (status.EnemyHasEnemyGem(isTeamBase: true))
            {
                return GemOwnerType.EnemyBase;
            }
            else
            {
                throw new InvalidOperationException();
            }
        }
    }
}
