// Stand-in for Unity's scene objects: GameObject, Component, Behaviour, Transform and
// RectTransform (every object's transform is a RectTransform), plus the scene's object graph
// (root objects, activation, Find, destruction).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_InScene;
        /// <summary>For a prefab asset loaded by Resources: its definition, rebuilt on Instantiate.</summary>
        internal JObject m_Prefab;
        private readonly RectTransform m_Transform;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            // Unity gives a new object a plain Transform, which becomes a RectTransform only when
            // one is added; here it is a RectTransform from the start.
            m_Transform = new RectTransform();
            Attach(m_Transform);
            m_InScene = inScene;
            if (inScene)
            {
                SceneGraph.Roots.Add(this);
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return m_InScene && !m_Destroyed && ActiveChain; }
        }

        /// <summary>Active itself and all its ancestors (scene or not).</summary>
        internal bool ActiveChain
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.gameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            m_ActiveSelf = value;
            Lifecycle.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return m_Transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb)
            {
                Lifecycle.RefreshBehaviour(mb);
            }
            return c;
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>The first T on this object or an active descendant, when this object is active.</summary>
        public T GetComponentInChildren<T>()
        {
            return (T)(object)SceneGraph.FindInChildren(this, typeof(T));
        }

        /// <summary>
        /// An active scene object by name, or by a path from a root object when the name has '/'.
        /// </summary>
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split('/');
                foreach (GameObject root in SceneGraph.Roots.ToArray())
                {
                    if (root.name != parts[0] || !root.activeInHierarchy)
                    {
                        continue;
                    }
                    Transform t = root.transform;
                    for (int i = 1; i < parts.Length && t != null; i++)
                    {
                        t = t.m_Children.Find(c => c.name == parts[i] && c.gameObject.m_ActiveSelf && !c.m_Destroyed);
                    }
                    if (t != null)
                    {
                        return t.gameObject;
                    }
                }
                return null;
            }
            foreach (GameObject go in SceneGraph.ActiveObjects())
            {
                if (go.name == name)
                {
                    return go;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject?.transform; }
        }

        public override string name
        {
            get { return m_GameObject?.name; }
            set { m_GameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T GetComponentInChildren<T>()
        {
            return m_GameObject.GetComponentInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (this is MonoBehaviour mb)
                {
                    Lifecycle.RefreshBehaviour(mb);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy; }
        }
    }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An out-of-range index throws ArgumentOutOfRangeException from the list, where Unity
            // throws a UnityException saying the child is out of bounds.
            return m_Children[index];
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            // worldPositionStays is ignored and no position changes; Unity, when it is true,
            // adjusts the local position, rotation and scale so that the world pose stays the
            // same.
            SceneGraph.Reparent(gameObject, parent);
        }

        /// <summary>A descendant by relative path ("A/B"), inactive ones included.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.m_Children.Find(c => c.name == part && !c.m_Destroyed);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchoredPosition { get; set; }
    }

    /// <summary>The scene: its root objects, re-parenting and destruction.</summary>
    internal static class SceneGraph
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly HashSet<GameObject> Kept = new HashSet<GameObject>();

        /// <summary>Active scene objects, depth first from the roots.</summary>
        internal static IEnumerable<GameObject> ActiveObjects()
        {
            var stack = new Stack<Transform>();
            for (int i = Roots.Count - 1; i >= 0; i--)
            {
                stack.Push(Roots[i].transform);
            }
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                GameObject go = t.gameObject;
                if (go.m_Destroyed || !go.m_ActiveSelf)
                {
                    continue;
                }
                yield return go;
                for (int i = t.m_Children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t.m_Children[i]);
                }
            }
        }

        internal static Component FindInChildren(GameObject go, Type type)
        {
            if (!go.ActiveChain)
            {
                return null;
            }
            Component c = go.GetComponent(type);
            if (c != null)
            {
                return c;
            }
            foreach (Transform child in go.transform.m_Children)
            {
                c = FindInChildren(child.gameObject, type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        internal static void Reparent(GameObject go, Transform parent)
        {
            Transform t = go.transform;
            if (t.m_Parent == parent)
            {
                return;
            }
            if (t.m_Parent != null)
            {
                t.m_Parent.m_Children.Remove(t);
            }
            else
            {
                Roots.Remove(go);
            }
            t.m_Parent = null;
            Enter(go, parent, parent == null ? go.m_InScene : parent.gameObject.m_InScene);
        }

        /// <summary>Puts a detached tree under parent (or at the root) and runs its lifecycle.</summary>
        internal static void Enter(GameObject go, Transform parent, bool inScene)
        {
            Transform t = go.transform;
            t.m_Parent = parent;
            if (parent != null)
            {
                parent.m_Children.Add(t);
            }
            else if (inScene)
            {
                Roots.Add(go);
            }
            SetInScene(go, inScene);
            Lifecycle.Refresh(go);
        }

        private static void SetInScene(GameObject go, bool inScene)
        {
            go.m_InScene = inScene;
            foreach (Transform child in go.transform.m_Children)
            {
                SetInScene(child.gameObject, inScene);
            }
        }

        /// <summary>
        /// Takes effect at once, as Unity's DestroyImmediate does: OnDisable and OnDestroy run and
        /// the objects are marked destroyed and detached before this returns, while Unity's Destroy
        /// waits until after the current Update loop.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c is MonoBehaviour mb)
                        {
                            Lifecycle.Disable(mb);
                        }
                    }
                }
                for (int i = all.Count - 1; i >= 0; i--)
                {
                    foreach (Component c in all[i].m_Components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                        {
                            Lifecycle.Call(mb, "OnDestroy");
                        }
                    }
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components)
                    {
                        c.m_Destroyed = true;
                    }
                    g.m_Destroyed = true;
                }
                Transform t = go.transform;
                if (t.m_Parent != null)
                {
                    t.m_Parent.m_Children.Remove(t);
                }
                else
                {
                    Roots.Remove(go);
                }
                return;
            }
            if (obj is Component comp)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted.");
                    return;
                }
                if (comp is MonoBehaviour mb)
                {
                    Lifecycle.Disable(mb);
                    if (mb.m_Awoken)
                    {
                        Lifecycle.Call(mb, "OnDestroy");
                    }
                }
                comp.m_Destroyed = true;
                comp.gameObject?.m_Components.Remove(comp);
                return;
            }
            obj.m_Destroyed = true;
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                Collect(child.gameObject, all);
            }
        }
    }
}
