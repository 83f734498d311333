/*
 * Keeps at most one destination marker. Show creates it on first use and moves it to the point;
 * Hide destroys it and clears the reference, so a later Show builds a new one.
 */
using UnityEngine;
using Obtanix;

namespace Fenroro.GameMain
{
    public class PlayerDestinationEffectController : SingletonBehaviour <PlayerDestinationEffectController>
    {
        [SerializeField]
        PlayerDestinationEffect destEffectPrefab;

        PlayerDestinationEffect currentDestEffect;

        public void Show(Vector3 point)
        {
            if (currentDestEffect == null)
            {
                currentDestEffect = Instantiate(destEffectPrefab);
            }

            currentDestEffect.transform.position = point;
        }

        public void Hide()
        {
            if (currentDestEffect == null)
            {
                return;
            }

            Destroy(currentDestEffect.gameObject);
            currentDestEffect = null;
        }
    }
}
