// Stand-in for PlayMaker's Fsm (HutongGames.PlayMaker): only the type, which UpdateHelper.SetDirty takes.
namespace HutongGames.PlayMaker
{
    public class Fsm
    {
    }
}
