// Stand-in for Unity's UnityEngine.Object: names, instance ids, the "fake null" of destroyed
// objects, Instantiate (prefab assets are rebuilt from their definition, scene objects are cloned
// by copying their serialized fields), Destroy, DontDestroyOnLoad and FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId;
        private readonly int m_InstanceId = ++s_NextId;
        private string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public override string ToString()
        {
            return this ? name + " (" + GetType().FullName + ")" : "null";
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && !this;
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_Destroyed;
            bool bNull = b is null || b.m_Destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !(o is null) && !o.m_Destroyed;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent);
        }

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            PlayerLoop.QueueDestroy(obj, 0f);
        }

        /// <summary>Destroys the object once t seconds have passed on the stand-in clock.</summary>
        public static void Destroy(Object obj, float t)
        {
            PlayerLoop.QueueDestroy(obj, t);
        }

        /// <summary>The object's root survives PlayerLoop.Reset, as it would a scene load.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                SceneGraph.Kept.Add(go);
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in SceneGraph.ActiveObjects())
            {
                if (type.IsInstanceOfType(go))
                {
                    return go;
                }
                Component c = go.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }
    }

    /// <summary>Instantiate: builds prefab assets from their definition, clones scene objects.</summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original is null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                throw new NotSupportedException("Instantiate of " + original.GetType().Name + " is not supported by the stand-in.");
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            if (source.m_Prefab != null)
            {
                copy = Prefab.Build(source.m_Prefab, false);
                Pair(source, copy, map);
            }
            else
            {
                copy = CopyNode(source, map);
                foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                {
                    if (pair.Key is Component c && !(c is Transform))
                    {
                        CopyFields(c, (Component)pair.Value, map);
                    }
                }
            }
            copy.name = source.name + "(Clone)";
            SceneGraph.Enter(copy, parent, parent == null || parent.gameObject.m_InScene);
            return map[original];
        }

        private static void Pair(GameObject a, GameObject b, Dictionary<Object, Object> map)
        {
            map[a] = b;
            for (int i = 0; i < a.m_Components.Count && i < b.m_Components.Count; i++)
            {
                map[a.m_Components[i]] = b.m_Components[i];
            }
            for (int i = 0; i < a.transform.childCount && i < b.transform.childCount; i++)
            {
                Pair(a.transform.GetChild(i).gameObject, b.transform.GetChild(i).gameObject, map);
            }
        }

        private static GameObject CopyNode(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false);
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            var srt = (RectTransform)src.transform;
            var drt = (RectTransform)go.transform;
            drt.sizeDelta = srt.sizeDelta;
            drt.anchoredPosition = srt.anchoredPosition;
            drt.localPosition = srt.localPosition;
            drt.localScale = srt.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform)
                {
                    continue;
                }
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b)
                {
                    ((Behaviour)n).m_Enabled = b.m_Enabled;
                }
                go.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject cc = CopyNode(child.gameObject, map);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }

        /// <summary>Copies the serialized fields (as Unity would), remapping references into the copied tree.</summary>
        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializationRules.Fields(src.GetType(), true))
            {
                f.SetValue(dst, Remap(f.GetValue(src), map));
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object m) ? m : o;
                case UnityEventBase e:
                    return e.CloneFor(map);
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        arr.SetValue(Remap(a.GetValue(i), map), i);
                    }
                    return arr;
                case IList list:
                    var copy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        copy.Add(Remap(item, map));
                    }
                    return copy;
                default:
                    return value;
            }
        }
    }
}
