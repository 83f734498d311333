/*
 * Owns at most one lock-on effect at a time. Show replaces any current effect with a fresh copy of
 * the prefab, parented here and aimed at the target, and Hide destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenroro.GameMain;
using Obtanix;

namespace Fenroro.GameMain
{
    public class LockonEffectController : SingletonBehaviour<LockonEffectController>
    {

        [SerializeField]
        private LockonEffect prefab;

        private LockonEffect effect;

        public void Show(Transform target)
        {
            if (this.effect != null)
            {
                Hide();
            }

            this.effect = Instantiate(this.prefab);
            this.effect.gameObject.SetActive(true);
            // Passing false for worldPositionStays keeps the prefab's local layout under this
            // parent.
            this.effect.transform.SetParent(transform, false);

            this.effect.Initialize(target);
        }

        public void Hide()
        {
            if (this.effect == null) return;

            Destroy(this.effect.gameObject);
            this.effect = null;
        }
    }
}
