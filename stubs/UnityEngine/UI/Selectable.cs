// Stand-in for UnityEngine.UI.Selectable: the base of the UI controls, with interactable.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        // Unity's IsInteractable also looks at parent CanvasGroups; here the control's own state is enough
        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }
    }
}
