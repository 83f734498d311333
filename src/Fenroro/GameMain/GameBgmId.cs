/*
 * Identifiers for the background music tracks: Play, Win and Lose.
 */
namespace Fenroro.GameMain
{
    public enum GameBgmId
    {
        Play,
        Win,
        Lose,
    }
}
