/*
 * Exposes a lock-on icon's tint to other code and relays clicks on the required Button as the
 * Clicked event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fenroro.GameMain
{
    /// <summary>
    /// ロックオンターゲットアイコン
    /// </summary>
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(Button))]
    public class LockonTargetIcon : MonoBehaviour
    {
        public Color Color
        {
            get { return this.image.color; }
            set { this.image.color = value; }
        }

        public readonly GameEvent Clicked = new GameEvent();

        private Image image;
        private Button button;

        /// <summary>
        /// RequireComponent guarantees both components exist, so these lookups are not
        /// null-checked.
        /// </summary>
        private void Awake()
        {
            this.image = GetComponent<Image>();
            this.button = GetComponent<Button>();
            this.button.onClick.AddListener(() => this.Clicked.Invoke());
        }
    }
}
