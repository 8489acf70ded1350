// Stand-in for the engine's UIBehaviour, EventSystem and BaseInputModule (UnityEngine.EventSystems): module selection and ticking, no raycasting.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        // Host-facing: what IsPointerOverGameObject answers (no UI raycasting here).
        public static bool HostPointerOverGameObject { get; set; }

        private BaseInputModule m_CurrentInputModule;

        public static EventSystem current
        {
            get
            {
                s_EventSystems.RemoveAll(e => e == null);
                return s_EventSystems.Count > 0 ? s_EventSystems[0] : null;
            }
            set
            {
                if (s_EventSystems.Remove(value))
                {
                    s_EventSystems.Insert(0, value);
                }
            }
        }

        public int pixelDragThreshold { get; set; } = 10;

        public bool IsPointerOverGameObject()
        {
            return HostPointerOverGameObject;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            if (m_CurrentInputModule != null)
            {
                m_CurrentInputModule.DeactivateModule();
                m_CurrentInputModule = null;
            }
            s_EventSystems.Remove(this);
            base.OnDisable();
        }

        /// <summary>
        /// Empty here; the engine records the focus state and exposes it as isFocused.
        /// </summary>
        protected virtual void OnApplicationFocus(bool hasFocus)
        {
        }

        // Ticks the active modules, switches to the first one that wants to run, else processes the current one.
        protected virtual void Update()
        {
            if (current != this)
            {
                return;
            }
            List<BaseInputModule> modules = new List<BaseInputModule>();
            foreach (BaseInputModule module in GetComponents<BaseInputModule>())
            {
                if (module.IsActive())
                {
                    modules.Add(module);
                    module.UpdateModule();
                }
            }
            BaseInputModule next = null;
            foreach (BaseInputModule module in modules)
            {
                if (module.IsModuleSupported() && module.ShouldActivateModule())
                {
                    next = module;
                    break;
                }
            }
            if (next == null && m_CurrentInputModule == null)
            {
                next = modules.Find(m => m.IsModuleSupported());
            }
            if (next != null && next != m_CurrentInputModule)
            {
                if (m_CurrentInputModule != null)
                {
                    m_CurrentInputModule.DeactivateModule();
                }
                m_CurrentInputModule = next;
                next.ActivateModule();
            }
            else if (m_CurrentInputModule != null)
            {
                m_CurrentInputModule.Process();
            }
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem
        {
            get { return GetComponent<EventSystem>(); }
        }

        public abstract void Process();

        public virtual bool IsModuleSupported()
        {
            return true;
        }

        public virtual bool ShouldActivateModule()
        {
            return isActiveAndEnabled;
        }

        public virtual void ActivateModule()
        {
        }

        public virtual void DeactivateModule()
        {
        }

        public virtual void UpdateModule()
        {
        }
    }
}
