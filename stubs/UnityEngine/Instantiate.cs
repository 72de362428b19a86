// Stand-in for the Unity engine (UnityEngine): Object.Instantiate, cloning hierarchies and serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // [Serializable] / [NonSerialized] are Unity's serialization rules here.

namespace UnityEngine
{
    // Copies what Unity would serialize: public and [SerializeField] fields of the game's types, all fields of the
    // stand-in engine types; arrays, lists and [Serializable] classes are copied by value, and references to
    // objects inside the cloned hierarchy are pointed at their clones.
    internal static class Cloner
    {
        private const int MaxDepth = 10;
        private static readonly Assembly _stubs = typeof(Object).Assembly;
        private static readonly Dictionary<Type, List<FieldInfo>> _fieldCache = new Dictionary<Type, List<FieldInfo>>();

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (original is not GameObject && original is not Component)
            {
                Object copy = (Object)Create(original.GetType());
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                (copy as ScriptableObject)?.Wake();
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original)._gameObject;
            GameObject clone = CloneTree(source, map);
            clone._name = source._name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                }
            }
            Transform t = clone._transform;
            if (parent is not null)
            {
                t._parent = parent;
                parent._children.Add(t);
            }
            if (position.HasValue)
            {
                t.SetPositionAndRotation(position.Value, rotation.Value);
            }
            else if (parent is null || worldSpace)
            {
                t.SetPositionAndRotation(source._transform.position, source._transform.rotation);
            }
            Lifecycle.Activate(clone);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source._name, source._transform is RectTransform, null);
            clone._activeSelf = source._activeSelf;
            clone.layer = source.layer;
            clone.tag = source.tag;
            map[source] = clone;
            map[source._transform] = clone._transform;
            clone._transform.CopyLocalFrom(source._transform);
            foreach (Component c in source._components)
            {
                if (c is Transform || c._destroyed)
                {
                    continue;
                }
                Component copy = (Component)Create(c.GetType());
                copy._gameObject = clone;
                if (c is Behaviour b)
                {
                    ((Behaviour)copy)._enabled = b._enabled;
                }
                clone._components.Add(copy);
                map[c] = copy;
                EngineLoop.Register(copy);
            }
            foreach (Transform child in source._transform._children)
            {
                GameObject childClone = CloneTree(child._gameObject, map);
                childClone._transform._parent = clone._transform;
                clone._transform._children.Add(childClone._transform);
            }
            return clone;
        }

        private static object Create(Type type) =>
            type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) is not null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo field in Fields(source.GetType()))
            {
                field.SetValue(target, CloneValue(field.GetValue(source), map, depth + 1));
            }
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object clone) ? clone : o;
                case string:
                    return value;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CloneValue(array.GetValue(i), map, depth), i);
                    }
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(CloneValue(item, map, depth));
                    }
                    return listCopy;
            }
            // Copies the value's runtime type and leaves null as null, unlike Unity, which,
            // outside [SerializeReference], serializes a [Serializable] class field as its
            // declared type and gives a null one a fresh instance.
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || (type.IsValueType && type.Assembly == _stubs) || depth > MaxDepth)
            {
                return value;
            }
            // Each occurrence becomes its own copy, so two fields that shared one instance no
            // longer share it after cloning, unlike Unity, which keeps that sharing for
            // [SerializeReference] fields.
            object copy = type.IsValueType ? RuntimeHelpers.GetUninitializedObject(type) : Create(type);
            CopyFields(value, copy, map, depth);
            return copy;
        }

        private static List<FieldInfo> Fields(Type type)
        {
            lock (_fieldCache)
            {
                if (_fieldCache.TryGetValue(type, out List<FieldInfo> fields))
                {
                    return fields;
                }
                fields = new List<FieldInfo>();
                for (Type t = type; t is not null && !IsBaseType(t); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (IsCopied(f))
                        {
                            fields.Add(f);
                        }
                    }
                }
                _fieldCache[type] = fields;
                return fields;
            }
        }

        private static bool IsBaseType(Type t) =>
            t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) ||
            t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(GameObject);

        private static bool IsCopied(FieldInfo f)
        {
            if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType))
            {
                return false;
            }
            bool engine = f.DeclaringType.Assembly == _stubs;
            if (f.IsDefined(typeof(SerializeReference), true))
            {
                return true;
            }
            if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))))
            {
                return false;
            }
            return IsCopiedType(f.FieldType, engine);
        }

        private static bool IsCopiedType(Type t, bool engine)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                // Nested collections such as int[][] or List<List<int>> pass this check and are
                // copied, unlike Unity, which does not serialize them.
                return t.GetArrayRank() == 1 && IsCopiedType(t.GetElementType(), engine);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsCopiedType(t.GetGenericArguments()[0], engine);
            }
            bool system = t.Namespace is not null && t.Namespace.StartsWith("System", StringComparison.Ordinal);
            if (t.IsValueType)
            {
                return t.Assembly == _stubs || (engine && !system) || ((t.Attributes & TypeAttributes.Serializable) != 0 && !system);
            }
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !system && !t.IsAbstract && !t.IsInterface;
        }
    }
}
