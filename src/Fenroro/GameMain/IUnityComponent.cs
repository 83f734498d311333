/*
 * Exposes transform and gameObject under Unity's lowercase names, so a MonoBehaviour's inherited
 * members can satisfy it without extra code.
 */
using UnityEngine;

namespace Fenroro.GameMain
{
    public interface IUnityComponent
    {
        Transform transform { get; }
        GameObject gameObject { get; }
    }
}
