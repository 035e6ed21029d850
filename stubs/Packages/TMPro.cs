// Stand-in for TextMeshPro's UI text and dropdown (TMPro), written for this port. Text is kept,
// not drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }

        public void SetText(string sourceText) { text = sourceText; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>
    /// Unlike TextMeshPro's dropdown, this one has no click, submit or cancel handling and no
    /// option list to open, so its value changes only when code sets it.
    /// </summary>
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private TMP_Text m_CaptionText;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public TMP_Text captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }
        public List<OptionData> options { get => m_Options ??= new List<OptionData>(); set { m_Options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged ??= new DropdownEvent(); set => m_OnValueChanged = value; }

        // Setting a new value (clamped to the options) shows it and fires onValueChanged; with no
        // options, or the same value, nothing happens.
        public int value { get => m_Value; set => SetValue(value); }

        private void SetValue(int input)
        {
            if (input == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
            onValueChanged.Invoke(m_Value);
        }

        protected override void Start() { base.Start(); RefreshShownValue(); }

        // Puts the chosen option's text into captionText.
        public void RefreshShownValue()
        {
            if (m_CaptionText == null) return;
            var options = this.options;
            m_CaptionText.text = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)].text : "";
        }
    }
}
