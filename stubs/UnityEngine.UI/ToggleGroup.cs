// Stand-in for UnityEngine.UI.ToggleGroup (Unity UI): the enabled toggles of the group; turning one on turns the others off.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Group bookkeeping follows Unity's ToggleGroup apart from the missing membership check in
    /// NotifyToggleOn.
    /// </summary>
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        [System.NonSerialized] protected List<Toggle> m_Toggles = new List<Toggle>(); // not copied by Instantiate: toggles register when enabled

        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        protected override void Start()
        {
            EnsureValidState();
            base.Start();
        }

        protected override void OnEnable()
        {
            EnsureValidState();
            base.OnEnable();
        }

        /// <summary>
        /// The toggle is not checked for membership, so an unregistered toggle just turns every
        /// member off, where Unity throws an ArgumentException.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var t in m_Toggles.ToArray())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false;
                else t.SetIsOnWithoutNotify(false);
            }
        }

        public void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
        }

        /// <summary>Unity: with switch-off forbidden, one toggle must be on (the first), and at most one stays on.</summary>
        public void EnsureValidState()
        {
            if (!allowSwitchOff && !AnyTogglesOn() && m_Toggles.Count != 0)
            {
                m_Toggles[0].isOn = true;
                NotifyToggleOn(m_Toggles[0]);
            }
            var active = ActiveToggles().ToList();
            if (active.Count > 1)
            {
                var first = GetFirstActiveToggle();
                foreach (var t in active)
                    if (t != first) t.isOn = false;
            }
        }

        public bool AnyTogglesOn() => m_Toggles.Any(t => t.isOn);

        public IEnumerable<Toggle> ActiveToggles() => m_Toggles.Where(t => t.isOn);

        public Toggle GetFirstActiveToggle() => ActiveToggles().FirstOrDefault();

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool old = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            foreach (var t in m_Toggles.ToArray())
            {
                if (sendCallback) t.isOn = false;
                else t.SetIsOnWithoutNotify(false);
            }
            m_AllowSwitchOff = old;
        }
    }
}
