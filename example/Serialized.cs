/*
 * Sets instance fields by name through reflection and builds test objects with those fields filled
 * in: a ScriptableObject asset, a plain class or struct, a component on a GameObject, or a child
 * GameObject. Set and Get both find their field through Find, which searches the runtime type and
 * then its base types.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Sets serialized fields by name, as Unity's serializer does when it loads an asset or a scene.
    /// </summary>
    public static class Serialized
    {
        private const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Fields and values alternate; a boxed struct is changed in place.
        /// </summary>
        public static T Set<T>(this T p_target, params object[] p_fieldsAndValues)
        {
            // Arguments are read in name/value pairs. With an odd count, the earlier pairs are set
            // and then reading the missing value throws IndexOutOfRangeException.
            for (int i = 0; i < p_fieldsAndValues.Length; i += 2)
            {
                // Each name must be a string, or the cast throws. SetValue throws when the value
                // doesn't fit the field's type.
                Find(p_target.GetType(), (string)p_fieldsAndValues[i]).SetValue(p_target, p_fieldsAndValues[i + 1]);
            }
            return p_target;
        }

        public static object Get(this object p_target, string p_field) => Find(p_target.GetType(), p_field).GetValue(p_target);

        public static T Asset<T>(string p_name, params object[] p_fieldsAndValues) where T : ScriptableObject
        {
            // CreateInstance already runs the asset's Awake and OnEnable, so these see the fields
            // before Set fills them.
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = p_name;
            return asset.Set(p_fieldsAndValues);
        }

        /// <summary>
        /// A serializable plain class or struct.
        /// </summary>
        public static T Value<T>(params object[] p_fieldsAndValues)
        {
            // The true argument allows a non-public parameterless constructor; a struct gets its
            // default value.
            object value = Activator.CreateInstance(typeof(T), true);
            // The value is held as an object, so Set writes into this one box and the cast below
            // unboxes the changed copy.
            value.Set(p_fieldsAndValues);
            return (T)value;
        }

        public static T Add<T>(this GameObject p_gameObject, params object[] p_fieldsAndValues) where T : Component
        {
            return p_gameObject.AddComponent<T>().Set(p_fieldsAndValues);
        }

        public static GameObject Child(this GameObject p_parent, string p_name, Vector3 p_localPosition = default, int p_layer = 0)
        {
            GameObject child = new GameObject(p_name);
            child.layer = p_layer;
            if (p_parent != null)
            {
                // Passing false keeps local values, so the localPosition set next is relative to
                // the parent. A null parent leaves the child at the scene root.
                child.transform.SetParent(p_parent.transform, false);
            }
            child.transform.localPosition = p_localPosition;
            return child;
        }

        private static FieldInfo Find(Type p_type, string p_field)
        {
            // GetField with these flags skips private fields declared on base types, so each base
            // type is searched in turn. A field on the nearer type wins over a base field of the
            // same name.
            for (Type type = p_type; type != null; type = type.BaseType)
            {
                // Falls back to the backing field of an auto-property, so such a property can be
                // set by its own name.
                FieldInfo field = type.GetField(p_field, FLAGS) ?? type.GetField($"<{p_field}>k__BackingField", FLAGS);
                if (field != null)
                {
                    return field;
                }
            }
            throw new MissingFieldException(p_type.Name, p_field);
        }
    }
}
