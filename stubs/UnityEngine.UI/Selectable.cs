// Stand-in for UnityEngine.UI.Selectable (Unity UI): holds interactable; no transitions.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        public virtual bool IsInteractable() => m_Interactable;
    }
}
