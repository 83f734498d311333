/*
 * The two teams, Red and Blue.
 */
namespace Fenroro.GameMain
{
    public enum TeamId
    {
        Red,
        Blue
    }
}
