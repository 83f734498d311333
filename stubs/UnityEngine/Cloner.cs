// Part of the Unity engine stand-in: Instantiate's hierarchy copy and the serializer's non-null defaults.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Returned by CloneValue when the clone keeps the value its own constructor gave.
        static readonly object Keep = new object();

        public static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component component = original as Component;
            if (component != null)
            {
                go = component.gameObject;
            }
            if (go != null)
            {
                Dictionary<Object, Object> map = new Dictionary<Object, Object>();
                EngineHost.BeginDefer();
                try
                {
                    GameObject clone = CloneHierarchy(go, null, map);
                    clone.name = go.name + "(Clone)";
                    clone.transform.localPosition = position ?? go.transform.position;
                    clone.transform.localRotation = rotation ?? go.transform.rotation;
                    foreach (KeyValuePair<Object, Object> pair in map)
                    {
                        if (pair.Key is Component && !(pair.Key is Transform))
                        {
                            CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
                        }
                    }
                }
                finally
                {
                    EngineHost.EndDefer();
                }
                return map[original];
            }
            ScriptableObject so = original as ScriptableObject;
            if (so != null)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, so.GetType(), new Dictionary<Object, Object>(), 0);
                copy.name = so.name + "(Clone)";
                EngineHost.scriptableObjects.Add(copy);
                return copy;
            }
            // Unity also instantiates other assets, such as materials and meshes; here any Object
            // that is not a GameObject, a Component or a ScriptableObject throws.
            throw new NotSupportedException("Instantiate of " + original.GetType().FullName);
        }

        static GameObject CloneHierarchy(GameObject original, GameObject parentClone, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(original.name);
            clone.activeSelfValue = original.activeSelfValue;
            clone.tag = original.tag;
            clone.layer = original.layer;
            map[original] = clone;
            if (original.transform is RectTransform)
            {
                clone.AddComponent(typeof(RectTransform));
            }
            clone.transform.CopyLocalValuesFrom(original.transform);
            map[original.transform] = clone.transform;
            if (parentClone != null)
            {
                clone.transform.parentTransform = parentClone.transform;
                parentClone.transform.children.Add(clone.transform);
            }
            foreach (Component c in original.components.ToArray())
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = copy;
                EngineHost.AttachComponent(clone, copy);
            }
            foreach (Transform child in original.transform.children.ToArray())
            {
                CloneHierarchy(child.gameObject, clone, map);
            }
            return clone;
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(ScriptableObject);
        }

        // Copies every instance field: values and strings as they are, engine objects remapped into
        // the clone, arrays / List<T> / [Serializable] classes of serialized fields copied anew; other
        // references (events, subjects, dictionaries...) keep what the clone's constructor made.
        static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(InstanceFields))
                {
                    // Value types and strings are copied for every instance field, even private,
                    // readonly or [NonSerialized] ones; Unity's Instantiate copies only serialized
                    // fields and leaves the rest as the new object's constructor and initializers
                    // set them.
                    object value = CloneValue(field.GetValue(source), IsSerializedLike(field), map, depth);
                    if (value != Keep)
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        static object CloneValue(object value, bool serialized, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                // A serialized field that is null stays null in the clone; Unity's serializer
                // gives a serialized array, List<T> or [Serializable] class field an empty or new
                // value instead.
                return serialized ? null : Keep;
            }
            Object engineObject = value as Object;
            if (engineObject != null)
            {
                Object mapped;
                return map.TryGetValue(engineObject, out mapped) ? mapped : value;
            }
            Type type = value.GetType();
            if (type.IsValueType || value is string)
            {
                return value;
            }
            if (!serialized || depth > 10)
            {
                return Keep;
            }
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(CloneElement(source.GetValue(i), map, depth), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)value)
                {
                    copy.Add(CloneElement(element, map, depth));
                }
                return copy;
            }
            if (IsSerializablePlainClass(type))
            {
                object copy = CreatePlain(type);
                CopyFields(value, copy, type, map, depth + 1);
                return copy;
            }
            return Keep;
        }

        static object CloneElement(object element, Dictionary<Object, Object> map, int depth)
        {
            object copy = CloneValue(element, true, map, depth + 1);
            return copy == Keep ? element : copy;
        }

        static bool IsSerializedLike(FieldInfo field)
        {
            // Auto-property backing fields count as serialized here, so their arrays, lists and
            // [Serializable] objects are copied anew; Unity serializes such fields only when they
            // are marked with SerializeField.
            return !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false)
                && (field.IsPublic || field.IsDefined(typeof(SerializeField), true) || field.Name.EndsWith(">k__BackingField"));
        }

        static bool IsUnitySerialized(FieldInfo field)
        {
            return !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false)
                && (field.IsPublic || field.IsDefined(typeof(SerializeField), true));
        }

        static bool IsSerializablePlainClass(Type type)
        {
            string ns = type.Namespace ?? "";
            return type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(type) && !typeof(Object).IsAssignableFrom(type)
                && !ns.StartsWith("System") && !ns.StartsWith("Microsoft");
        }

        static object CreatePlain(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        // Unity's serializer never leaves a serialized array, List<T> or [Serializable] class field null.
        public static void FillSerializableDefaults(object obj)
        {
            FillDefaults(obj, 0);
        }

        static void FillDefaults(object obj, int depth)
        {
            if (depth > 10)
            {
                return;
            }
            for (Type t = obj.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(InstanceFields))
                {
                    if (!IsUnitySerialized(field))
                    {
                        continue;
                    }
                    Type fieldType = field.FieldType;
                    object value = field.GetValue(obj);
                    if (value != null)
                    {
                        if (IsSerializablePlainClass(value.GetType()))
                        {
                            FillDefaults(value, depth + 1);
                        }
                        continue;
                    }
                    if (fieldType.IsArray && fieldType.GetArrayRank() == 1)
                    {
                        field.SetValue(obj, Array.CreateInstance(fieldType.GetElementType(), 0));
                    }
                    else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        field.SetValue(obj, Activator.CreateInstance(fieldType));
                    }
                    else if (IsSerializablePlainClass(fieldType)
                        && fieldType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        object created = Activator.CreateInstance(fieldType, true);
                        field.SetValue(obj, created);
                        FillDefaults(created, depth + 1);
                    }
                }
            }
        }
    }
}
