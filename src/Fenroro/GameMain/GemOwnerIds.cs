/*
 * Negative constant gem owner ids for the red and blue team bases.
 */
namespace Fenroro.GameMain
{
    public static class GemOwnerIds
    {
        public const int RedTeamBase = -100;
        public const int BlueTeamBase = -101;
    }
}
