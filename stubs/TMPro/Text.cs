// Stand-in for TextMesh Pro's text components and input field: they hold their text; nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set { value = value ?? ""; if (m_text == value) return; m_text = value; SetVerticesDirty(); }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public TMP_Text textComponent;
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
}
