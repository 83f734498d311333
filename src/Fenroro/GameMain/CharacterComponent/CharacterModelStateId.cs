/*
 * Names the character model states, each tagged with a CharacterModelState attribute whose
 * IsMoving, IsWeak and IsAttacking flags classify it. Members tagged without arguments leave those
 * flags at the attribute's defaults.
 */
namespace Fenroro.GameMain.CharacterComponent
{
    public enum CharacterModelStateId
    {
        [CharacterModelState(IsWeak = true)] Idle,
        [CharacterModelState] HoldOn,
        [CharacterModelState] Rolling,
        [CharacterModelState] Confusing,
        [CharacterModelState(IsMoving = true, IsWeak = true)] PreMove,
        [CharacterModelState(IsMoving = true, IsWeak = true)] PostMove,
        [CharacterModelState(IsMoving = true, IsWeak = true)] Walk,
        [CharacterModelState(IsMoving = true, IsWeak = true)] Run,
        [CharacterModelState(IsMoving = true, IsAttacking = true)] Dash
    }
}
