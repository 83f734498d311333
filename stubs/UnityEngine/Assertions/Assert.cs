// Stand-in for UnityEngine.Assertions (src only imports the namespace): an empty Assert keeps the namespace.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
