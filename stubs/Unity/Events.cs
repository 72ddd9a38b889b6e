// Stand-in for Unity's UnityEngine.Events: UnityAction, UnityEvent and UnityEvent<T0> with
// persistent calls (bound by a prefab, called by reflection) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        private sealed class PersistentCall
        {
            internal Object Target;
            internal string Method;
        }

        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void AddPersistentCall(Object target, string method)
        {
            m_PersistentCalls.Add(new PersistentCall { Target = target, Method = method });
        }

        /// <summary>Calls each persistent method with no argument, or with the event's argument.</summary>
        protected void InvokePersistent(object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (!call.Target)
                {
                    continue;
                }
                MethodInfo method = null;
                object[] callArgs = null;
                foreach (MethodInfo m in call.Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (m.Name != call.Method)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    // Unity picks between the no-argument and one-argument forms by the mode saved
                    // with each persistent call; here the runtime argument decides: a
                    // one-parameter method that accepts it (or any one-parameter method when it is
                    // null) wins, otherwise a no-parameter method of that name is called.
                    if (args.Length == 1 && ps.Length == 1 && (args[0] == null || ps[0].ParameterType.IsInstanceOfType(args[0])))
                    {
                        method = m;
                        callArgs = args;
                        break;
                    }
                    if (ps.Length == 0)
                    {
                        method = m;
                        callArgs = null;
                    }
                }
                if (method == null)
                {
                    Debug.LogError("UnityEvent: no method " + call.Method + " on " + call.Target.GetType().FullName);
                    continue;
                }
                try
                {
                    method.Invoke(call.Target, callArgs);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_Calls.Add(call);
        }

        /// <summary>Removes the runtime listeners only; persistent calls stay, as in Unity.</summary>
        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction call in m_Calls.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            m_Calls.Add(call);
        }

        /// <summary>Removes the runtime listeners only; persistent calls stay, as in Unity.</summary>
        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in m_Calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}
