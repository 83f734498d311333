// Builder helpers for the scenes: objects, UI components, serialized fields, prefabs and blank art.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Small helpers that scene builders use to make what a scene file would hold.
    /// </summary>
    public static class Ui
    {
        /// <summary>
        /// A new GameObject, under parent if one is given.
        /// </summary>
        public static GameObject Make(string name, GameObject parent = null)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent.transform, false);
            }
            return go;
        }

        /// <summary>
        /// A new GameObject under parent with component T added.
        /// </summary>
        public static T Make<T>(string name, GameObject parent = null) where T : Component
        {
            return Make(name, parent).AddComponent<T>();
        }

        public static Text Text(string name, GameObject parent, string text = "")
        {
            var t = Make<Text>(name, parent);
            t.text = text;
            return t;
        }

        /// <summary>
        /// A Button with a child "Text" label; onClick, when given, is wired as the inspector would.
        /// </summary>
        public static Button Button(string name, GameObject parent, string label = "", UnityAction onClick = null)
        {
            var b = Make<Button>(name, parent);
            Text("Text", b.gameObject, label);
            if (onClick != null)
            {
                b.onClick.AddListener(onClick);
            }
            return b;
        }

        public static InputField InputField(string name, GameObject parent, string text = "")
        {
            var f = Make<InputField>(name, parent);
            f.text = text;
            return f;
        }

        public static Toggle Toggle(string name, GameObject parent, bool isOn = false)
        {
            var t = Make<Toggle>(name, parent);
            t.isOn = isOn;
            return t;
        }

        public static Slider Slider(string name, GameObject parent, float value = 0f)
        {
            var s = Make<Slider>(name, parent);
            s.value = value;
            return s;
        }

        public static Scrollbar Scrollbar(string name, GameObject parent, float value = 0f)
        {
            var s = Make<Scrollbar>(name, parent);
            s.value = value;
            return s;
        }

        public static Image Image(string name, GameObject parent, Sprite sprite = null)
        {
            var i = Make<Image>(name, parent);
            i.sprite = sprite ?? Sprite(name);
            return i;
        }

        /// <summary>
        /// Sets a field (any access level, declared in the type or a base type), as the inspector does
        /// for [SerializeField] private fields.
        /// </summary>
        public static void Set(object target, string field, object value)
        {
            FindField(target, field).SetValue(target, value);
        }

        /// <summary>
        /// The value of a field (any access level, declared in the type or a base type).
        /// </summary>
        public static object Get(object target, string field)
        {
            return FindField(target, field).GetValue(target);
        }

        /// <summary>
        /// The [Serializable] plain-class value of a field, created if it is still null
        /// (Unity's serializer never leaves one null).
        /// </summary>
        public static object Part(object target, string field)
        {
            var info = FindField(target, field);
            var value = info.GetValue(target);
            if (value == null)
            {
                value = Activator.CreateInstance(info.FieldType, true);
                info.SetValue(target, value);
            }
            return value;
        }

        /// <summary>
        /// A prefab asset (no messages, not found by Find; Instantiate makes live copies).
        /// </summary>
        public static GameObject Prefab(string name)
        {
            return EngineHost.CreatePrefab(name);
        }

        /// <summary>
        /// A blank placeholder asset of type T (an AudioClip, Sprite, ...), named.
        /// </summary>
        public static T Asset<T>(string name) where T : UnityEngine.Object
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = name;
            return asset;
        }

        public static Sprite Sprite(string name)
        {
            return Asset<Sprite>(name);
        }

        public static AudioClip Clip(string name)
        {
            return Asset<AudioClip>(name);
        }

        private static FieldInfo FindField(object target, string field)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, flags);
                if (info != null)
                {
                    return info;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
