/*
 * Lists the shapes a gizmo can be drawn as: solid or wire sphere and cube.
 */
namespace ExitGames.Client.GUI
{
    public enum GizmoType
    {
        WireSphere,
        Sphere,
        WireCube,
        Cube
    }
}
