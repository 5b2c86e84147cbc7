// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
// Object.Instantiate: copies a GameObject, its children and their components. Field values are
// copied roughly as Unity's serializer would: values, strings and object references as they are
// (references into the copied hierarchy point at the copies), arrays, List<T> and [Serializable]
// classes copied anew; other containers and plain classes keep the copy's own initial value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly MethodInfo s_MemberwiseClone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        public static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            if ((object)srcGo == null && original is Component comp) srcGo = comp.gameObject;
            if ((object)srcGo == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(srcGo, map);
            foreach (KeyValuePair<Object, Object> kv in map)
                if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, kv.Key.GetType(), map, 0);
            clone.name = srcGo.name + "(Clone)";
            // Resources keeps loaded prefabs as inactive templates; their copies come out active.
            if (Resources.IsTemplate(srcGo)) clone.m_ActiveSelf = true;

            Transform src = srcGo.transform, dst = clone.transform;
            dst.m_LocalPosition = position.HasValue ? position.Value : src.position;
            dst.m_LocalRotation = rotation.HasValue ? rotation.Value : src.rotation;

            if (clone.activeInHierarchy) PlayerLoop.ActivateTree(clone);
            return original is Component c ? map[c] : clone;
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            Transform st = src.transform, dt = go.transform;
            map[st] = dt;
            dt.m_LocalPosition = st.m_LocalPosition;
            dt.m_LocalRotation = st.m_LocalRotation;
            dt.m_LocalScale = st.m_LocalScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_GameObject = go;
                go.m_Components.Add(cc);
                if (c is Behaviour b) ((Behaviour)cc).SetEnabledSilently(b.enabled);
                map[c] = cc;
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject cg = CloneTree(child.m_GameObject, map);
                cg.transform.m_Parent = dt;
                dt.m_Children.Add(cg.transform);
            }
            return go;
        }

        private static bool IsCoreType(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(GameObject);
        }

        private static FieldInfo[] FieldsOf(Type t)
        {
            FieldInfo[] fields;
            if (s_Fields.TryGetValue(t, out fields)) return fields;
            var list = new List<FieldInfo>();
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) list.Add(f);
            fields = list.ToArray();
            s_Fields[t] = fields;
            return fields;
        }

        private static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
                foreach (FieldInfo f in FieldsOf(t))
                {
                    object value;
                    if (TryCopy(f.GetValue(src), map, depth, out value)) f.SetValue(dst, value);
                }
        }

        private static bool TryCopy(object v, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = v;
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object o)
            {
                Object mapped;
                if (map.TryGetValue(o, out mapped)) copy = mapped;
                return true;
            }
            Type vt = v.GetType();
            if (v is Array arr)
            {
                Array a = Array.CreateInstance(vt.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    object e;
                    a.SetValue(TryCopy(arr.GetValue(i), map, depth, out e) ? e : arr.GetValue(i), i);
                }
                copy = a;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)v)
                {
                    object e;
                    list.Add(TryCopy(item, map, depth, out e) ? e : item);
                }
                copy = list;
                return true;
            }
            string ns = vt.Namespace ?? "";
            if (ns.StartsWith("System")) return !(v is IEnumerable);
            if (vt.IsDefined(typeof(SerializableAttribute), false) && depth < 8)
            {
                copy = s_MemberwiseClone.Invoke(v, null);
                CopyFields(v, copy, vt, map, depth + 1);
                return true;
            }
            return false;
        }
    }
}
