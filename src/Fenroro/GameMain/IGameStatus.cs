/*
 * Exposes the ally and enemy Gem instances for reading the game status.
 */
using Fenroro.GameMain.CharacterComponent;

namespace Fenroro.GameMain
{
    public interface IGameStatus
    {
        Gem AllyGem { get; }
        Gem EnemyGem { get; }
    }
}
