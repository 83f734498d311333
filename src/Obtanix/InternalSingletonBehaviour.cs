using UnityEngine;

namespace Obtanix
{
/// <summary>
/// Base of <see cref="SingletonBehaviour{T}"/>: keeps the one instance of T and runs its set-up once.
/// The instance is found lazily, so reading it before its own Awake sets it up at that moment:
/// <see cref="OnAwake"/>, then <see cref="OnInitialize"/>, each once. A second instance of T
/// destroys its own GameObject while the first is alive (as AdMob does); once the first is destroyed
/// (a scene load), the next one found takes its place.
/// </summary>
/// <typeparam name="T">シングルトンクラスの型</typeparam>
public abstract class InternalSingletonBehaviour<T> : MonoBehaviour
    where T : InternalSingletonBehaviour<T>
{
    private static T instance;

    private bool isSetUp;

    protected InternalSingletonBehaviour()
    {
    }

    /// <summary>
    /// The instance, set up if it was not yet; null when no active instance exists.
    /// </summary>
    protected static T InternalInstance
    {
        get
        {
            if (instance == null)
            {
                var found = FindObjectOfType<T>();
                if (found == null)
                {
                    return null;
                }
                found.SetUp();
            }
            return instance;
        }
    }

    /// <summary>
    /// Whether an instance exists. Never throws.
    /// </summary>
    public static bool HasInstance
    {
        get { return InternalInstance != null; }
    }

    /// <summary>
    /// Runs first, once, when the instance is set up.
    /// </summary>
    protected virtual void OnAwake()
    {
    }

    /// <summary>
    /// Runs right after <see cref="OnAwake"/>, once.
    /// </summary>
    protected virtual void OnInitialize()
    {
    }

    private void Awake()
    {
        SetUp();
    }

    private void SetUp()
    {
        if (isSetUp)
        {
            return;
        }
        isSetUp = true;

        if (instance != null && !ReferenceEquals(instance, this))
        {
            Destroy(gameObject);
            return;
        }
        // Set before the hooks run, so a hook that reads the instance gets this one.
        instance = (T)this;

        OnAwake();
        OnInitialize();
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(instance, this))
        {
            instance = null;
        }
    }
}
}
