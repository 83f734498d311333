/*
 * Read-only view of a character's current and maximum Health and HoldOnPower values.
 */
namespace Fenroro.GameMain.CharacterComponent
{
    public interface ICharacterStatus
    {
        float Health { get; }
        float HoldOnPower { get; }
        float MaxHealth { get; }
        float MaxHoldOnPower { get; }
    }
}
