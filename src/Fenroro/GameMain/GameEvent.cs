using UnityEngine.Events;

namespace Fenroro.GameMain
{
    /// <summary>
    /// Subclasses to instantiate, as Unity declares the generic UnityEvent types abstract.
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
