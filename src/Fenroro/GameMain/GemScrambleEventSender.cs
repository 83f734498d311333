/*
 * Forwards each trigger contact between this object's IGemOwner and another IGemOwner to
 * GemManager.Scramble, ignoring colliders without one and contacts with itself.
 */
using UnityEngine;

namespace Fenroro.GameMain
{
    [RequireComponent(typeof(IGemOwner))]
    [RequireComponent(typeof(Collider))]
    public class GemScrambleEventSender : MonoBehaviour
    {
        IGemOwner gemOwner;

        void Awake()
        {
            gemOwner = GetComponent<IGemOwner>();
            if (gemOwner == null)
            {
                throw new System.InvalidOperationException();
            }
        }

        void OnTriggerEnter(Collider collider)
        {
            var other = collider.GetComponent<IGemOwner>();
            if (other == null || other.Equals(gemOwner))
            {
                return;
            }

            // Both objects may report the same contact; GemManager's master-client check and
            // per-frame flag decide which call counts.
            Obtanix.SingletonBehaviour<GemManager>.Instance.Scramble(gemOwner, other);
        }
    }
}
