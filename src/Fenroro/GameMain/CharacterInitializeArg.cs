/*
 * Carries the set-up values for one character; the constructor sets each value once, and nothing
 * outside the class can change them.
 */
namespace Fenroro.GameMain
{
    /// <summary>
    /// キャラクターの初期化情報。AILevel 0 はプレイヤー、1 から 5 は NPC の強さ。
    /// </summary>
    public class CharacterInitializeArg
    {
        /// <summary>
        /// The values are stored as given, and nothing here checks aiLevel against the 0 to 5
        /// range.
        /// </summary>
        public CharacterInitializeArg(SpeciesId speciesId, string name, TeamId teamId, int aiLevel)
        {
            SpeciesId = speciesId;
            Name = name;
            TeamId = teamId;
            AILevel = aiLevel;
        }

        public SpeciesId SpeciesId { get; private set; }

        public string Name { get; private set; }

        public TeamId TeamId { get; private set; }

        public int AILevel { get; private set; }
    }
}
