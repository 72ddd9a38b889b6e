// Stand-in for Unity's MonoBehaviour and its messages: Awake, OnEnable, Start, Update, OnDisable
// and OnDestroy found by reflection (private or public, most-derived declaration), coroutines
// (YieldInstruction, WaitForSeconds, AsyncOperation, nested IEnumerator) and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        /// <summary>True between OnEnable and OnDisable.</summary>
        internal bool m_EnabledState;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            PlayerLoop.s_Coroutines.Add(co);
            co.Advance();
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in PlayerLoop.s_Coroutines)
            {
                if (co.m_Owner == this)
                {
                    co.m_Done = true;
                }
            }
        }

        /// <summary>Calls the named method (private ones too) after time seconds on the stand-in clock.</summary>
        public void Invoke(string methodName, float time)
        {
            PlayerLoop.s_Invokes.Add(new PlayerLoop.PendingInvoke(this, methodName, PlayerLoop.s_Time + Math.Max(0f, time)));
        }

        public void CancelInvoke()
        {
            PlayerLoop.s_Invokes.RemoveAll(i => i.Target == this);
        }

    }

    /// <summary>Runs the Unity messages of behaviours as objects are added, activated and destroyed.</summary>
    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The parameterless instance method of that name declared lowest in the class chain.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            MethodInfo m = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            }
            s_Methods[(type, name)] = m;
            return m;
        }

        /// <summary>Calls the message if the behaviour has it; an exception is logged, as Unity does.</summary>
        internal static bool Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null)
            {
                return false;
            }
            try
            {
                m.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        /// <summary>Brings every behaviour of the tree in line with its object's active state.</summary>
        internal static void Refresh(GameObject go)
        {
            if (go.m_Destroyed || !go.m_InScene)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    RefreshBehaviour(mb);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            GameObject go = mb.m_GameObject;
            if (mb.m_Destroyed || go == null || !go.m_InScene)
            {
                return;
            }
            if (!mb.m_Awoken && go.activeInHierarchy)
            {
                mb.m_Awoken = true;
                PlayerLoop.s_Behaviours.Add(mb);
                Call(mb, "Awake");
            }
            bool shouldRun = mb.m_Awoken && mb.m_Enabled && !mb.m_Destroyed && go.activeInHierarchy;
            if (shouldRun && !mb.m_EnabledState)
            {
                mb.m_EnabledState = true;
                Call(mb, "OnEnable");
            }
            else if (!shouldRun)
            {
                Disable(mb);
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_EnabledState)
            {
                return;
            }
            mb.m_EnabledState = false;
            if (mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy)
            {
                mb.StopAllCoroutines();
            }
            Call(mb, "OnDisable");
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private object m_Wait;
        private int m_YieldFrame;
        private double m_ResumeAt;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        /// <summary>Resumes the coroutine if what it waits for is over; stops it with its object.</summary>
        internal void Tick()
        {
            if (m_Done)
            {
                return;
            }
            if (!m_Owner || !m_Owner.gameObject.activeInHierarchy)
            {
                m_Done = true;
                return;
            }
            if (Time.frameCount <= m_YieldFrame)
            {
                return;
            }
            bool ready;
            switch (m_Wait)
            {
                case WaitForSeconds _:
                    ready = PlayerLoop.s_Time >= m_ResumeAt - 1e-9;
                    break;
                case AsyncOperation op:
                    ready = op.isDone;
                    break;
                // Any other yielded value, including a Coroutine returned by StartCoroutine,
                // resumes on the next frame in this stub; Unity instead waits until a yielded
                // Coroutine has finished before resuming the outer one.
                default:
                    ready = true;
                    break;
            }
            if (ready)
            {
                Advance();
            }
        }

        internal void Advance()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_Done = true;
                    return;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    m_Done = m_Stack.Count == 0;
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Wait = yielded;
                m_YieldFrame = Time.frameCount;
                if (yielded is WaitForSeconds w)
                {
                    m_ResumeAt = PlayerLoop.s_Time + w.m_Seconds;
                }
                return;
            }
        }
    }
}
