// Stand-in for UnityEngine.UI's controls that a player works through the console device: Button,
// Toggle, InputField and Dropdown, with their events.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;

        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        /// <summary>With no target graphic set, takes the graphic on its own object, as the editor does when the control is added.</summary>
        protected override void Awake() { if (targetGraphic == null) targetGraphic = GetComponent<Graphic>(); }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        /// <summary>
        /// This Button handles no pointer or submit events, so onClick fires only when something
        /// calls Invoke on it; Unity's Button raises it on click and submit.
        /// </summary>
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool value;

        public bool isOn
        {
            get { return value; }
            set { if (this.value == value) return; this.value = value; onValueChanged.Invoke(value); }
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        /// <summary>
        /// No editing happens in this stub, so onEndEdit fires only when something calls Invoke on
        /// it; Unity's InputField raises it when editing ends.
        /// </summary>
        public SubmitEvent onEndEdit = new SubmitEvent();
        public Text textComponent;
        string value = "";

        public string text
        {
            get { return value; }
            set
            {
                value = value ?? "";
                if (this.value == value) return;
                this.value = value;
                if (textComponent != null) textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>A list of options with one chosen; the caption shows the chosen option's text.</summary>
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        public Text captionText;
        public DropdownEvent onValueChanged = new DropdownEvent();
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        int m_Value;

        public List<OptionData> options
        {
            get { return m_Options; }
            set { m_Options = value ?? new List<OptionData>(); RefreshShownValue(); }
        }

        /// <summary>The chosen index, kept within the options; a change raises onValueChanged.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                int v = Mathf.Clamp(value, 0, Math.Max(0, m_Options.Count - 1));
                if (v == m_Value) return;
                m_Value = v;
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (string o in options) m_Options.Add(new OptionData(o));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text : "";
        }
    }
}
