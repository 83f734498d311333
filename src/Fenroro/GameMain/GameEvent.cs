using UnityEngine.Events;

namespace Fenroro.GameMain
{
    /// <summary>
    /// Concrete subclasses, because the Unity serializer cannot serialize generic UnityEvent types
    /// directly.
    /// </summary>
    public class GameEvent<T> : UnityEvent<T>
    {
    }

    public class GameEvent<T1, T2> : UnityEvent<T1, T2>
    {
    }

    public class GameEvent : UnityEvent
    {
    }
}
