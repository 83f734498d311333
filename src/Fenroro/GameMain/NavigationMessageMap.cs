/*
 * Looks up navigation text for a pair of gem owner types and fills in the team colour names. The
 * constructor fills a two-level dictionary with pairs of navigation text ids. The outer key is the
 * ally-side owner type and the inner key is the enemy-side owner type. GetMessage reads a pair
 * through TryGetMessageIds, joins the one or two texts with a newline, then replaces the [ally]
 * and [enemy] placeholders with the blue or red team name. The table is filled only during
 * construction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Fenroro.GameMain
{
    public class NavigationMessageMap
    {
        /// <summary>
        /// Each int[] holds exactly two entries: the first text id, then a second id or -1 when
        /// there is no second line.
        /// </summary>
        private readonly Dictionary<GemOwnerType, Dictionary<GemOwnerType, int[]>> messageMap = new Dictionary<GemOwnerType, Dictionary<GemOwnerType, int[]>>();

        public NavigationMessageMap()
        {
            BuildMessageMap();
        }

        public string GetMessage(GemOwnerType allyGemOwnerType, GemOwnerType enemyGemOwnerType, TeamId allyTeamId)
        {
            int[] ids;
            // Pairs missing from the table, such as AllyBase with AllyBase, return an empty string
            // instead of throwing.
            if (!TryGetMessageIds(allyGemOwnerType, enemyGemOwnerType, out ids))
            {
                return string.Empty;
            }

            string result = CommonText.GetNaviText(ids[0]);
            // A negative second id marks a one-line message; for example, Ally with Ally stores
            // {2, -1}, so only navi text 2 is used.
            if (ids[1] >= 0)
            {
                result += ("\n" + CommonText.GetNaviText(ids[1]));
            }

            string strBlue = CommonText.GetText(TextID.BLUE);
            string strRed = CommonText.GetText(TextID.RED);
            // Team names follow the ally team: for TeamId.Blue, [ally] becomes the blue text and
            // [enemy] the red; any other team id swaps them.
            string allyTeamName = (allyTeamId == TeamId.Blue) ? strBlue : strRed;
            string enemyTeamName = (allyTeamId == TeamId.Blue) ? strRed : strBlue;
            result = result.Replace("[ally]", allyTeamName);
            result = result.Replace("[enemy]", enemyTeamName);

            return result;
        }

        private bool TryGetMessageIds(GemOwnerType allyGemOwnerType, GemOwnerType enemyGemOwnerType, out int[] ids)
        {
            // As an out parameter, ids must be assigned on every path, so callers get null
            // whenever the lookup fails.
            ids = null;

            Dictionary<GemOwnerType, int[]> enemyGemOwnerTypeItem;
            if (!messageMap.TryGetValue(allyGemOwnerType, out enemyGemOwnerTypeItem))
            {
                return false;
            }

            if (!enemyGemOwnerTypeItem.TryGetValue(enemyGemOwnerType, out ids))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Player, Ally and Enemy each pair with all five enemy-side types, while AllyBase and
        /// EnemyBase leave out their own type, giving 23 entries.
        /// </summary>
        private void BuildMessageMap()
        {
            AddMessageMapItem(GemOwnerType.Player, GemOwnerType.Player, 0, 5);
            AddMessageMapItem(GemOwnerType.Player, GemOwnerType.Ally, 1, 5);
            AddMessageMapItem(GemOwnerType.Player, GemOwnerType.Enemy, 1, 5);
            AddMessageMapItem(GemOwnerType.Player, GemOwnerType.AllyBase, 0, 5);
            AddMessageMapItem(GemOwnerType.Player, GemOwnerType.EnemyBase, 1, 5);

            AddMessageMapItem(GemOwnerType.Ally, GemOwnerType.Player, 1, 5);
            AddMessageMapItem(GemOwnerType.Ally, GemOwnerType.Ally, 2);
            AddMessageMapItem(GemOwnerType.Ally, GemOwnerType.Enemy, 3, 2);
            AddMessageMapItem(GemOwnerType.Ally, GemOwnerType.AllyBase, 2, 6);
            AddMessageMapItem(GemOwnerType.Ally, GemOwnerType.EnemyBase, 4, 2);

            AddMessageMapItem(GemOwnerType.Enemy, GemOwnerType.Player, 1, 5);
            AddMessageMapItem(GemOwnerType.Enemy, GemOwnerType.Ally, 3);
            AddMessageMapItem(GemOwnerType.Enemy, GemOwnerType.Enemy, 3);
            AddMessageMapItem(GemOwnerType.Enemy, GemOwnerType.AllyBase, 3, 6);
            AddMessageMapItem(GemOwnerType.Enemy, GemOwnerType.EnemyBase, 3);

            AddMessageMapItem(GemOwnerType.AllyBase, GemOwnerType.Player, 0, 5);
            AddMessageMapItem(GemOwnerType.AllyBase, GemOwnerType.Ally, 2, 6);
            AddMessageMapItem(GemOwnerType.AllyBase, GemOwnerType.Enemy, 3, 6);
            AddMessageMapItem(GemOwnerType.AllyBase, GemOwnerType.EnemyBase, 4, 6);

            AddMessageMapItem(GemOwnerType.EnemyBase, GemOwnerType.Player, 1, 5);
            AddMessageMapItem(GemOwnerType.EnemyBase, GemOwnerType.Ally, 4);
            AddMessageMapItem(GemOwnerType.EnemyBase, GemOwnerType.Enemy, 7, 4);
            AddMessageMapItem(GemOwnerType.EnemyBase, GemOwnerType.AllyBase, 4, 6);
        }

        private void AddMessageMapItem(GemOwnerType allyGemOwnerType, GemOwnerType enemyGemOwnerType, int messageId1)
        {
            // Passing -1 as the second id makes GetMessage produce a single line.
            AddMessageMapItem(allyGemOwnerType, enemyGemOwnerType, messageId1, -1);
        }

        private void AddMessageMapItem(GemOwnerType allyGemOwnerType, GemOwnerType enemyGemOwnerType, int messageId1,
                                       int messageId2)
        {
            Dictionary<GemOwnerType, int[]> enemyGemOwnerTypeItem;
            if (!messageMap.TryGetValue(allyGemOwnerType, out enemyGemOwnerTypeItem))
            {
                enemyGemOwnerTypeItem = new Dictionary<GemOwnerType, int[]>();
                messageMap.Add(allyGemOwnerType, enemyGemOwnerTypeItem);
            }

            // Dictionary.Add throws on a repeated enemy-side key under the same ally-side type, so
            // each pair may be listed only once.
            enemyGemOwnerTypeItem.Add(enemyGemOwnerType, new [] {  messageId1, messageId2 });
        }
    }
}
