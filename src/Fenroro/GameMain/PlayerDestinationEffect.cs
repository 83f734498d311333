/*
 * Bobs a child object between local heights 0 and 1, going up and back down every third of a
 * second.
 */
using UnityEngine;

namespace Fenroro.GameMain
{
    public class PlayerDestinationEffect : MonoBehaviour
    {
        [SerializeField]
        GameObject pingpongObject;

        void Update()
        {
            pingpongObject.transform.localPosition = Vector3.up * Mathf.PingPong(Time.time * 6f, 1f);
        }
    }
}
