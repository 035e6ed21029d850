// Stand-in for Unity's UI controls (UnityEngine.UI Selectable, Button, Toggle, ToggleGroup,
// Slider), written for this port.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        // interactable and every CanvasGroup above allows interaction (ignoreParentGroups ends the walk).
        public virtual bool IsInteractable()
        {
            return m_Interactable && GroupsAllow(transform, g => g.interactable);
        }

        // Walks from t up the parents: an enabled CanvasGroup failing test forbids; a group with
        // ignoreParentGroups is the last one looked at.
        public static bool GroupsAllow(Transform t, Func<CanvasGroup, bool> test)
        {
            for (; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled) continue;
                    if (!test(group)) return false;
                    if (group.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }

        // True when a click here would get through the CanvasGroups above (as a raycast would).
        protected bool ReceivesClicks() => IsActive() && IsInteractable() && GroupsAllow(transform, g => g.blocksRaycasts);

        /// <summary>
        /// These handlers do nothing here: no colour tint or sprite swap and no selection of the
        /// object on press, both of which Unity's Selectable does.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick ??= new ButtonClickedEvent(); set => m_OnClick = value; }

        // A left click fires onClick while the button is active and interactable and no CanvasGroup
        // above stops clicks.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            // Unlike Unity's Button, which tests only IsActive and IsInteractable, a direct call
            // is also refused under an enabled CanvasGroup with blocksRaycasts off; a null
            // eventData is taken as a left click.
            if (!ReceivesClicks()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get => m_OnValueChanged ??= new ToggleEvent(); set => m_OnValueChanged = value; }
        public bool isOn { get => m_IsOn; set => Set(value); }
        public ToggleGroup group { get => m_Group; set => SetToggleGroup(value, true, IsActive()); }

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        protected override void OnEnable() { base.OnEnable(); SetToggleGroup(m_Group, false, true); }
        protected override void OnDisable() { SetToggleGroup(null, false, false); base.OnDisable(); }
        protected override void OnDestroy() { if (m_Group != null) m_Group.UnregisterToggle(this); base.OnDestroy(); }

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue, bool active)
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup != null && active) newGroup.RegisterToggle(this);
            if (newGroup != null && m_IsOn && active) newGroup.NotifyToggleOn(this);
        }

        // In an active group: turning on turns the others off; turning off the only toggle that is
        // on is refused unless the group allows switch-off (the toggle stays on and reports true).
        private void Set(bool value, bool sendCallback = true)
        {
            if (m_IsOn == value) return;
            // No checkmark graphic is faded in or out on a change, as Unity's Toggle does.
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        // A left click flips isOn while the toggle is active and interactable and no CanvasGroup above
        // stops clicks.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            // As with Button, Unity's Toggle does not test blocksRaycasts here.
            if (!ReceivesClicks()) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        [NonSerialized] private List<Toggle> toggles;

        private List<Toggle> Toggles => toggles ??= new List<Toggle>();
        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        protected override void Start() { EnsureValidState(); base.Start(); }
        protected override void OnEnable() { EnsureValidState(); base.OnEnable(); }

        public void RegisterToggle(Toggle toggle) { if (!Toggles.Contains(toggle)) Toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) { Toggles.Remove(toggle); }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            if (toggle == null || !Toggles.Contains(toggle))
                throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));
            foreach (var other in Toggles.ToArray())
            {
                if (other == toggle) continue;
                if (sendCallback) other.isOn = false; else other.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() => Toggles.Any(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => Toggles.Where(t => t.isOn).ToList();
        public Toggle GetFirstActiveToggle() => Toggles.FirstOrDefault(t => t.isOn);

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool old = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            foreach (var toggle in Toggles.ToArray())
                if (sendCallback) toggle.isOn = false; else toggle.SetIsOnWithoutNotify(false);
            m_AllowSwitchOff = old;
        }

        // Without switch-off one toggle must be on; never more than one.
        public void EnsureValidState()
        {
            if (!m_AllowSwitchOff && !AnyTogglesOn() && Toggles.Count != 0)
            {
                Toggles[0].isOn = true;
                NotifyToggleOn(Toggles[0]);
            }
            var first = GetFirstActiveToggle();
            foreach (var toggle in ActiveToggles())
                if (toggle != first) toggle.isOn = false;
        }
    }

    /// <summary>
    /// Unity's Slider also follows pointer drags and moves its fill and handle; this one does
    /// neither and has no whole-number rounding, so value changes only from code and is just
    /// clamped to the range.
    /// </summary>
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get => m_OnValueChanged ??= new SliderEvent(); set => m_OnValueChanged = value; }
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        public virtual float value { get => m_Value; set => Set(value); }

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float newValue = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_Value == newValue) return;
            m_Value = newValue;
            if (sendCallback) onValueChanged.Invoke(newValue);
        }
    }
}
