// Stand-in for Unity's UnityEngine.Object: names, instance ids, the "fake null" of destroyed
// objects, Instantiate (prefab assets are rebuilt from their definition), Destroy,
// DontDestroyOnLoad and FindObjectOfType.
using System;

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
            return Cloner.Instantiate(original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original);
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

    /// <summary>Instantiate: builds a prefab asset (the only kind the SDK copies) from its definition.</summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original)
        {
            if (original is null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (!(original is GameObject source) || source.m_Prefab == null)
            {
                throw new NotSupportedException("The stand-in instantiates prefab assets only, not " + original.name + ".");
            }
            GameObject copy = Prefab.Build(source.m_Prefab, false);
            copy.name = source.name + "(Clone)";
            SceneGraph.Enter(copy, null, true);
            return copy;
        }
    }
}
