/*
 * Identifiers for the sound effects: GemGet, SetPlayerDestination and Lockon.
 */
namespace Fenroro.GameMain
{
    public enum GameSEId
    {
        GemGet,
        SetPlayerDestination,
        Lockon,
    }
}
