// Stand-in for UnityEngine.EventSystems.EventSystem: no device and no raycasts; holds the selected object.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem sCurrent;
        [System.NonSerialized] private GameObject mSelected;

        /// <summary>The last enabled EventSystem (null when there is none).</summary>
        public static EventSystem current
        {
            get => sCurrent != null ? sCurrent : null;
            set => sCurrent = value;
        }

        public GameObject currentSelectedGameObject => mSelected != null ? mSelected : null;

        public bool alreadySelecting { get; private set; }

        /// <summary>No pointer reaches the UI in the stand-in: always false.</summary>
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;

        public void SetSelectedGameObject(GameObject selected) => mSelected = selected;
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) => mSelected = selected;

        protected override void OnEnable()
        {
            base.OnEnable();
            sCurrent = this;
        }

        protected override void OnDisable()
        {
            if (sCurrent == this) sCurrent = null;
            base.OnDisable();
        }
    }
}
