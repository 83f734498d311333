/*
 * Maps Red to Blue and every other TeamId value to Red.
 */
using UnityEngine;

namespace Fenroro.GameMain
{
    public static class TeamIdExtensions
    {
        public static TeamId GetEnemyTeamId(this TeamId teamId)
        {
            return (teamId == TeamId.Red) ? TeamId.Blue : TeamId.Red;
        }
    }
}
