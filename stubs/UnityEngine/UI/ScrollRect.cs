// Stand-in for UnityEngine.UI.ScrollRect: a drag moves the scrolled content along the allowed axes; velocity is stored only.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IDragHandler
    {
        [SerializeField]
        private RectTransform m_Content;

        [SerializeField]
        private bool m_Horizontal = true;

        [SerializeField]
        private bool m_Vertical = true;

        [SerializeField]
        private Vector2 m_Velocity;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        // The content follows the pointer (canvas scale 1).
        public void OnDrag(PointerEventData eventData)
        {
            if (m_Content == null)
            {
                return;
            }
            var delta = eventData.delta;
            m_Content.localPosition += new Vector3(m_Horizontal ? delta.x : 0f, m_Vertical ? delta.y : 0f, 0f);
        }
    }
}
