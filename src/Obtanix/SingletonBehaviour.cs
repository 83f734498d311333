using UnityEngine;

namespace Obtanix
{
/// <summary>
/// シングルトンな<see cref="MonoBehaviour"/>の基底クラスです。
/// </summary>
/// <typeparam name="T">シングルトンクラスの型</typeparam>
public abstract class SingletonBehaviour<T> : InternalSingletonBehaviour<T>
    where T : SingletonBehaviour<T>
{
    protected SingletonBehaviour()
    {
    }

    /// <summary>
    /// <see cref="SingletonBehaviour{T}"/>のインスタンスを取得します。
    /// </summary>
    public static T Instance
    {
        get { return InternalInstance; }
    }

    /// <summary>
    /// <see cref="SingletonBehaviour{T}"/>のインスタンスが存在するかどうか取得します。
    /// </summary>
    public static bool HasInstance
    {
        get { return InternalSingletonBehaviour<T>.HasInstance; }
    }
}
}
