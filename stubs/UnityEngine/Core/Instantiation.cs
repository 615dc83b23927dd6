// Part of the UnityEngine stand-in (not Unity's code): the copy behind Object.Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject tree with its components. Copied fields: public instance fields that are not
    /// [NonSerialized] or readonly, of primitive, enum, string, the stand-in's structs, UnityEngine.Object references
    /// (pointed at the copy when they point inside the original), arrays and List&lt;T&gt; of those, and
    /// [Serializable] classes and structs, deeply (the stand-in's own [Serializable] classes with all their fields).
    /// Other fields keep the values the new component's constructor gives them.
    /// </summary>
    internal static class Instantiation
    {
        private const int MaxDepth = 10;
        private static readonly Assembly Engine = typeof(Object).Assembly;

        internal static Object Copy(Object original)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Unity's Object.Instantiate also copies other objects, such as ScriptableObjects
                // or materials; this stub throws for anything that is neither a GameObject nor a
                // component.
                throw new NotSupportedException("Instantiate copies GameObjects and components only");
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var created = new List<Component>();
            GameObject root = CopyTree(source, map, created);
            root.name = source.name + "(Clone)";
            // A template's root is inactive only because it is a template.
            root.SetActiveFlag(source.activeSelf || source.template);
            root.transform.localPosition = source.transform.position;
            root.transform.localRotation = source.transform.rotation;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, pair.Value, map, 0);
                    if (from is Behaviour b)
                    {
                        ((Behaviour)pair.Value).enabled = b.enabled;
                    }
                }
            }
            EngineLoop.Activate(created);
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<Component> created)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, isStatic = source.isStatic };
            copy.SetActiveFlag(source.activeSelf);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    Component made = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(made);
                    map[c] = made;
                    created.Add(made);
                }
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map, created);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            bool all = !(from is Object) && from.GetType().Assembly == Engine;
            for (Type t = from.GetType(); t != typeof(object) && !IsBase(t); t = t.BaseType)
            {
                BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
                foreach (FieldInfo field in t.GetFields(all ? flags | BindingFlags.NonPublic : flags))
                {
                    if ((all || (!field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly))
                        && TryCopy(field.GetValue(from), field.FieldType, map, depth, out object value))
                    {
                        field.SetValue(to, value);
                    }
                }
            }
        }

        private static bool IsBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ValueType);
        }

        /// <summary>False when values of the type are not copied.</summary>
        private static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (type.IsValueType && type.Assembly == Engine))
            {
                if (value is Object o && map.TryGetValue(o, out Object inCopy))
                {
                    copy = inCopy;
                }
                return true;
            }
            if (depth >= MaxDepth)
            {
                return false;
            }
            bool isList = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
            if ((type.IsArray && type.GetArrayRank() == 1) || isList)
            {
                Type element = isList ? type.GetGenericArguments()[0] : type.GetElementType();
                // An element that is itself a List or array passes this check until the depth
                // limit. Nested collections are therefore copied here, though Unity's serializer
                // does not copy them.
                if (!TryCopy(null, element, map, depth + 1, out _))
                {
                    return false;
                }
                if (value == null)
                {
                    return true;
                }
                var items = (IList)value;
                IList result = isList ? (IList)Activator.CreateInstance(type) : Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    TryCopy(items[i], element, map, depth + 1, out object item);
                    if (isList)
                    {
                        result.Add(item);
                    }
                    else
                    {
                        result[i] = item;
                    }
                }
                copy = result;
                return true;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(object).Assembly)
            {
                return false;
            }
            if (value != null)
            {
                const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                object made = type.IsValueType || type.GetConstructor(any, null, Type.EmptyTypes, null) == null
                    ? RuntimeHelpers.GetUninitializedObject(type)
                    : Activator.CreateInstance(type, true);
                CopyFields(value, made, map, depth + 1);
                copy = made;
            }
            return true;
        }
    }
}
