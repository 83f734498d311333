/*
 * Classifies a gem holder as the player, an ally, an enemy, or an ally or enemy base.
 */
namespace Fenroro.GameMain
{
    public enum GemOwnerType
    {
        Player,
        Ally,
        Enemy,
        AllyBase,
        EnemyBase,
    }
}
