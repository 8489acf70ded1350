// Stand-in for the engine's UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction): persistent calls set by the host, runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        private sealed class PersistentCall
        {
            public Object target;
            public string methodName;
            public MethodInfo method;
            public bool hasStaticArgument;
            public object staticArgument;
        }

        private readonly List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        // Runtime listeners are not serialized, so Instantiate does not copy them.
        [NonSerialized] private readonly List<Delegate> m_RuntimeCalls = new List<Delegate>();

        // The event's argument type (null for a parameterless event).
        internal virtual Type ArgumentType { get { return null; } }

        public int GetPersistentEventCount()
        {
            return m_PersistentCalls.Count;
        }

        public Object GetPersistentTarget(int index)
        {
            return m_PersistentCalls[index].target;
        }

        public string GetPersistentMethodName(int index)
        {
            return m_PersistentCalls[index].methodName;
        }

        // Host-facing: wires a persistent call as the inspector would. The public method is found by name on the
        // target; it gets the event's argument if it takes one (dynamic), otherwise no argument.
        public void AddPersistentListener(Object target, string methodName)
        {
            AddPersistent(target, methodName, false, null);
        }

        // Host-facing: wires a persistent call with a fixed argument (the inspector's static argument modes).
        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            AddPersistent(target, methodName, true, argument);
        }

        private void AddPersistent(Object target, string methodName, bool hasStaticArgument, object argument)
        {
            MethodInfo zeroArgs = null;
            MethodInfo oneArg = null;
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (m.Name != methodName)
                {
                    continue;
                }
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0 && !hasStaticArgument)
                {
                    zeroArgs = m;
                }
                else if (ps.Length == 1 && oneArg == null)
                {
                    Type p = ps[0].ParameterType;
                    // Any fixed argument whose runtime type fits the parameter is accepted here;
                    // the engine's fixed-argument modes allow only int, float, string, bool or a
                    // UnityEngine.Object.
                    bool fits = hasStaticArgument
                        ? (argument == null ? !p.IsValueType : p.IsInstanceOfType(argument))
                        : ArgumentType != null && p.IsAssignableFrom(ArgumentType);
                    if (fits)
                    {
                        oneArg = m;
                    }
                }
            }
            MethodInfo method = oneArg ?? zeroArgs;
            if (method == null)
            {
                throw new ArgumentException("No public method " + methodName + " that fits this event on " + target.GetType().Name);
            }
            m_PersistentCalls.Add(new PersistentCall
            {
                target = target,
                methodName = methodName,
                method = method,
                hasStaticArgument = hasStaticArgument,
                staticArgument = argument
            });
        }

        internal void AddCall(Delegate call)
        {
            m_RuntimeCalls.Add(call);
        }

        internal void RemoveCall(Delegate call)
        {
            m_RuntimeCalls.RemoveAll(d => d.Target == call.Target && d.Method == call.Method);
        }

        // Persistent calls first, then runtime listeners; listeners added or removed meanwhile wait for the next Invoke.
        internal void InvokeCalls(object arg, Action<Delegate> runtime)
        {
            PersistentCall[] persistent = m_PersistentCalls.ToArray();
            Delegate[] calls = m_RuntimeCalls.ToArray();
            foreach (PersistentCall call in persistent)
            {
                if (call.target == null)
                {
                    continue;
                }
                object[] args = call.method.GetParameters().Length == 0
                    ? null
                    : new object[] { call.hasStaticArgument ? call.staticArgument : arg };
                call.method.Invoke(call.target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            foreach (Delegate call in calls)
            {
                runtime(call);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent()
        {
        }

        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            InvokeCalls(null, d => ((UnityAction)d)());
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        internal override Type ArgumentType { get { return typeof(T0); } }

        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokeCalls(arg0, d => ((UnityAction<T0>)d)(arg0));
        }
    }
}
