/*
 * Lists the movement kinds a character can take, from Stop through Walk and Run to Dash.
 */
namespace Fenroro.GameMain.CharacterComponent
{
    public enum CharacterMoveType
    {
        Stop,
        Walk,
        Run,
        Dash
    }
}
