/*
 * Answers questions about the game from one character's point of view: which gems and team bases
 * are ally or enemy, who holds each gem, and which characters are on each side. Only the character
 * is stored, and every member reads the current state through the GemManager and
 * CharacterContainer singletons on each access. GetEnemies and GetAllies narrow GetCharacters with
 * a team test.
 */
using System.Linq;
using Obtanix;

namespace Fenroro.GameMain.CharacterAIUtilities
{
    public class Situation
    {
        private readonly Character character;

        public Situation(Character character)
        {
            this.character = character;
        }

        #region Public Properties

        public Character Character => this.character;

        public TeamId AllyTeamId => this.character.TeamId;
        public TeamId EnemyTeamId => this.AllyTeamId.GetEnemyTeamId();

        public Gem AllyGem => SingletonBehaviour<GemManager>.Instance.GetGem(this.AllyTeamId);
        public Gem EnemyGem => SingletonBehaviour<GemManager>.Instance.GetGem(this.EnemyTeamId);

        public TeamBase AllyTeamBase => SingletonBehaviour<GemManager>.Instance.GetTeamBase(this.AllyTeamId);
        public TeamBase EnemyTeamBase => SingletonBehaviour<GemManager>.Instance.GetTeamBase(this.EnemyTeamId);

        /// <summary>
        /// Classifies who holds this team's gem: a holder on the ally team is AllyBase if it is a
        /// base, Player if it equals this character, and Ally otherwise; any other holder is
        /// EnemyBase or Enemy.
        /// </summary>
        public GemOwnerType AllyGemOwnerType
        {
            get
            {
                var allyTeamId = this.AllyTeamId;
                var allyGemOwner = this.AllyGem.Owner;
                if (allyGemOwner.TeamId == allyTeamId)
                {
                    if (allyGemOwner.IsTeamBase)
                    {
                        return GemOwnerType.AllyBase;
                    }

                    return allyGemOwner.Equals(this.character) ? GemOwnerType.Player : GemOwnerType.Ally;
                }

                return allyGemOwner.IsTeamBase ? GemOwnerType.EnemyBase : GemOwnerType.Enemy;
            }
        }

        /// <summary>
        /// Mirrors AllyGemOwnerType for the enemy gem; any holder whose team is not the enemy team
        /// is sorted into the ally-side cases.
        /// </summary>
        public GemOwnerType EnemyGemOwnerType
        {
            get
            {
                var enemyTeamId = this.EnemyTeamId;
                var enemyGemOwner = this.EnemyGem.Owner;
                if (enemyGemOwner.TeamId == enemyTeamId)
                {
                    return enemyGemOwner.IsTeamBase ? GemOwnerType.EnemyBase : GemOwnerType.Enemy;
                }

                if (enemyGemOwner.IsTeamBase)
                {
                    return GemOwnerType.AllyBase;
                }

                return enemyGemOwner.Equals(this.character) ? GemOwnerType.Player : GemOwnerType.Ally;
            }
        }
        #endregion

        #region Public Method

        /// <summary>
        /// A null predicate keeps every character; the result is a new array, empty when nothing
        /// matches.
        /// </summary>
        public Character[] GetCharacters(System.Func<Character, bool> predicate = null)
        {
            return SingletonBehaviour<CharacterContainer>.Instance.Characters
                .Where(x => predicate == null || predicate(x))
                .ToArray();
        }

        public Character[] GetEnemies(System.Func<Character, bool> predicate = null)
        {
            // The team id is read once here, so the filter does not recompute it for each
            // character.
            var enemyTeamId = this.EnemyTeamId;
            return this.GetCharacters(x => x.TeamId == enemyTeamId && (predicate == null || predicate(x)));
        }

        public Character[] GetAllies(System.Func<Character, bool> predicate = null)
        {
            var allyTeamId = this.AllyTeamId;
            return this.GetCharacters(x => x.TeamId == allyTeamId && (predicate == null || predicate(x)));
        }
        #endregion
    }
}
