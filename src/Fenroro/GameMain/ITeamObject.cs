/*
 * Unity component that reports which team it belongs to and whether it is a team base.
 */
namespace Fenroro.GameMain
{
    public interface ITeamObject : IUnityComponent
    {
        TeamId TeamId { get; }
        bool IsTeamBase { get; }
    }
}
