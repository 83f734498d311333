/*
 * Extension methods that answer gem-ownership questions about an IGameStatus from the local
 * player's point of view. The target supplies the two gems. The player, and so which team counts
 * as the ally team, always comes from CharacterManager.Instance.Player.
 */
using UnityEngine;
using Obtanix;

namespace Fenroro.GameMain
{
    /// <summary>
    /// ゲームの状態のオブザーバの拡張
    /// </summary>
    public static class GameStatusExtensions
    {
        static Character Player
        {
            get
            {
                return CharacterManager.Instance.Player;
            }
        }

        /// <summary>
        /// Ignores target and returns the local player as a gem owner.
        /// </summary>
        public static IGemOwner PlayerAsGemOwner(this IGameStatus target)
        {
            return Player;
        }

        public static TeamId AllyTeamId(this IGameStatus target)
        {
            return Player.TeamId;
        }

        public static TeamId EnemyTeamId(this IGameStatus target)
        {
            return Player.TeamId.GetEnemyTeamId();
        }

        public static bool PlayerHasEnemyGem(this IGameStatus target)
        {
            // == on interface-typed operands compares references, so this is true only when the
            // owner is the player object itself.
            return target.EnemyGem.Owner == target.PlayerAsGemOwner();
        }

        public static bool PlayerHasAllyGem(this IGameStatus target)
        {
            return target.AllyGem.Owner == target.PlayerAsGemOwner();
        }

        /// <summary>
        /// isTeamBase chooses the kind of holder: true asks whether the enemy gem is in an ally
        /// base, false whether an ally character carries it. The other three methods follow the
        /// same pattern for the other gem and team.
        /// </summary>
        public static bool AllyHasEnemyGem(this IGameStatus target, bool isTeamBase)
        {
            return
                target.EnemyGem.Owner.TeamId == target.AllyTeamId() &&
                isTeamBase == target.EnemyGem.Owner.IsTeamBase;
        }

        public static bool AllyHasAllyGem(this IGameStatus target, bool isTeamBase)
        {
            return
                target.AllyGem.Owner.TeamId == target.AllyTeamId() &&
                isTeamBase == target.AllyGem.Owner.IsTeamBase;
        }

        public static bool EnemyHasEnemyGem(this IGameStatus target, bool isTeamBase)
        {
            return
                target.EnemyGem.Owner.TeamId == target.EnemyTeamId() && 
                isTeamBase == target.EnemyGem.Owner.IsTeamBase;
        }

        public static bool EnemyHasAllyGem(this IGameStatus target, bool isTeamBase)
        {
            return
                target.AllyGem.Owner.TeamId == target.EnemyTeamId() &&
                isTeamBase == target.AllyGem.Owner.IsTeamBase;
        }
    }
}
