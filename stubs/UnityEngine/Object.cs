// Stand-in for the Unity engine (UnityEngine): the base object with Unity's null, Instantiate and
// Destroy. Instantiate clones a GameObject tree as Unity does: a new instance of each component,
// then the fields Unity serializes (public or [SerializeField]) copied, with references into the
// source tree pointed at the clone and references to assets kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; } = "";

        static bool Dead(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other is null && Dead(this);

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static GameObject Instantiate(GameObject original) => Clone(original, null, null, Quaternion.identity);

        public static GameObject Instantiate(GameObject original, Transform parent) => Clone(original, parent, null, Quaternion.identity);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Clone(original, null, position, rotation);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, position, rotation);

        /// <summary>Destroys a GameObject with its children and components, or one component.
        /// Each woken behaviour gets OnDestroy.</summary>
        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once here. Unity destroys the object after the current
            // Update loop, so until then it still compares unequal to null.
            if (obj == null) return;
            if (obj is GameObject go)
            {
                Component[] all = go.GetComponentsInChildren<Component>(true);
                foreach (Component c in all) if (c is not Transform) Destroy(c);
                foreach (Transform t in all.OfType<Transform>())
                {
                    t.destroyed = t.gameObject.destroyed = true;
                    Component.Forget(t);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                // Only OnDestroy is sent here, while Unity first calls OnDisable on an enabled
                // behaviour of an active object.
                if (c.awoken) GameObject.Send(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                Component.Forget(c);
            }
            else obj.destroyed = true;
        }

        static GameObject Clone(GameObject original, Transform parent, Vector3? position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var (from, to) in map)
            {
                if (from is Component && from is not Transform) CopyFields(from, to, map);
            }
            if (parent != null) copy.transform.SetParent(parent, false);
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation;
            }
            copy.Wake();
            return copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer };
            go.SetActiveQuietly(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localEulerAngles = source.transform.localEulerAngles;
            foreach (Component c in source.components.ToArray())
            {
                if (c is Transform) continue;
                var fresh = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(fresh);
                map[c] = fresh;
            }
            foreach (Transform child in source.transform) CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        /// <summary>Copies what Unity serializes: public or [SerializeField] fields holding values,
        /// strings, Unity objects, or arrays and lists of them.</summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var field in SerializedFields(from.GetType()))
            {
                field.SetValue(to, Remap(field.GetValue(from), map));
            }
        }

        static IEnumerable<System.Reflection.FieldInfo> SerializedFields(Type type)
        {
            for (; type != null; type = type.BaseType)
            {
                foreach (var f in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    Type t = f.FieldType;
                    // Fields of [Serializable] class types are skipped here, so the clone keeps
                    // what its constructor set; Unity copies such fields too.
                    bool plain = t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
                    if (serialized && plain && !f.IsInitOnly) yield return f;
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(Remap(a.GetValue(i), map), i);
                    return array;
                case IList l when value is not string:
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var x in l) list.Add(Remap(x, map));
                    return list;
                default:
                    return value;
            }
        }
    }
}
