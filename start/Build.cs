// Small helpers for the start's scene and prefab builders: the objects the editor would hold, made
// in code. A builder runs inside Host's scene or prefab build, so Awake runs only once it is done.
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameStart
{
    public static class Build
    {
        public static GameObject Object(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
        {
            return Object(name, parent, active).AddComponent<T>();
        }

        /// <summary>A UI object: a RectTransform under parent.</summary>
        public static GameObject Ui(string name, Transform parent, bool active = true)
        {
            GameObject go = Object(name, parent, active);
            go.AddComponent<RectTransform>();
            return go;
        }

        public static Text Text(string name, Transform parent, string text = "")
        {
            var t = Ui(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static TextMeshProUGUI Tmp(string name, Transform parent, string text = "")
        {
            var t = Ui(name, parent).AddComponent<TextMeshProUGUI>();
            t.text = text;
            return t;
        }

        public static Image Image(string name, Transform parent, bool active = true)
        {
            return Ui(name, parent, active).AddComponent<Image>();
        }

        /// <summary>A button wired to call, as the editor's persistent listener would be.</summary>
        public static Button Button(string name, Transform parent, UnityAction call, string label = null)
        {
            GameObject go = Ui(name, parent);
            go.AddComponent<Image>();
            var b = go.AddComponent<Button>();
            if (call != null) b.onClick.AddListener(call);
            Text(name + "Label", go.transform, label ?? name);
            return b;
        }

        public static InputField Input(string name, Transform parent)
        {
            GameObject go = Ui(name, parent);
            go.AddComponent<Image>();
            var field = go.AddComponent<InputField>();
            field.textComponent = Text(name + "Text", go.transform);
            return field;
        }

        public static TMP_InputField TmpInput(string name, Transform parent)
        {
            return Ui(name, parent).AddComponent<TMP_InputField>();
        }

        public static Canvas Canvas(string name, Transform parent = null, bool active = true)
        {
            GameObject go = Ui(name, parent, active);
            return go.AddComponent<Canvas>();
        }
    
        static readonly Type[] fillable = { typeof(GameObject), typeof(Transform), typeof(RectTransform), typeof(Text), typeof(TextMeshProUGUI), typeof(Image), typeof(InputField), typeof(TMP_InputField), typeof(ScrollRect) };

        /// <summary>
        /// Gives each named field of the component (a GameObject, Transform, Text, Image, input field …)
        /// a child object named after the field, as the scene's references would be; a name written
        /// "!name" starts switched off.
        /// </summary>
        public static T Fill<T>(T c, params string[] fields) where T : Component
        {
            foreach (string entry in fields)
            {
                string name = entry.TrimStart('!');
                FieldInfo f = c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null || !fillable.Contains(f.FieldType)) throw new ArgumentException(c.GetType().Name + " has no UI field " + name);
                object value;
                if (f.FieldType == typeof(InputField)) value = Input(name, c.transform);
                else
                {
                    GameObject child = Ui(name, c.transform, !entry.StartsWith("!"));
                    value = f.FieldType == typeof(GameObject) ? child : f.FieldType == typeof(Transform) || f.FieldType == typeof(RectTransform) ? child.transform : (object)child.AddComponent(f.FieldType);
                }
                f.SetValue(c, value);
            }
            return c;
        }
    }
}
