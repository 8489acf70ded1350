// Stand-in for the engine's Animator and animation data types (UnityEngine): a parameter store and the played state; no state machine runs.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        string paramName;
        internal int hash;

        public string name { get { return paramName; } set { paramName = value; hash = Animator.StringToHash(value); } }
        public int nameHash { get { return hash; } }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }

        internal AnimatorControllerParameter Copy()
        {
            return (AnimatorControllerParameter)MemberwiseClone();
        }
    }

    public struct AnimatorStateInfo
    {
        internal int shortHash, fullHash;
        internal float normalized, stateLength;

        public int shortNameHash { get { return shortHash; } }
        public int fullPathHash { get { return fullHash; } }
        public float normalizedTime { get { return normalized; } }
        public float length { get { return stateLength; } }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip clipRef;
        internal float clipWeight;

        public AnimationClip clip { get { return clipRef; } }
        public float weight { get { return clipWeight; } }
    }

    public class AnimationClip : Object
    {
        public float length { get; internal set; }
        public float frameRate { get; set; } = 60f;
    }

    public sealed class AnimationEvent
    {
        public string stringParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public AnimatorStateInfo animatorStateInfo { get; internal set; }
        public AnimatorClipInfo animatorClipInfo { get; internal set; }
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        static uint[] crcTable;

        // Parameter store; a copy made by Instantiate takes its own store on the first change.
        Animator storeOwner;
        List<AnimatorControllerParameter> parameterList = new List<AnimatorControllerParameter>();
        Dictionary<int, float> values = new Dictionary<int, float>();
        List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        int stateHash, statePathHash;
        float stateTime, lastTime, currentSpeed = 1f;

        public Animator()
        {
            lastTime = Time.time;
        }

        // CRC-32 of the name, as the engine does; stable across runs.
        public static int StringToHash(string name)
        {
            name = name ?? "";
            if (crcTable == null)
            {
                var table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                crcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            int hash = (int)(crc ^ 0xFFFFFFFFu);
            lock (names)
            {
                names[hash] = name;
            }
            return hash;
        }

        public float speed
        {
            get { return currentSpeed; }
            set
            {
                float now = Time.time;
                stateTime += (now - lastTime) * currentSpeed;
                lastTime = now;
                currentSpeed = value;
            }
        }

        /// <summary>
        /// Always 1 here, whatever the controller holds; the engine reports the number of layers in
        /// the controller.
        /// </summary>
        public int layerCount { get { return 1; } }
        public int parameterCount { get { return parameterList.Count; } }
        public AnimatorControllerParameter[] parameters { get { return parameterList.ToArray(); } }
        public AnimatorControllerParameter GetParameter(int index) { return parameterList[index]; }

        // Host-facing: declares a parameter as the controller asset would.
        public AnimatorControllerParameter AddParameter(string name, AnimatorControllerParameterType type)
        {
            Own();
            var p = Find(StringToHash(name));
            if (p == null)
            {
                p = new AnimatorControllerParameter { name = name, type = type };
                parameterList.Add(p);
            }
            return p;
        }

        // Host-facing: registers a state machine behaviour for GetBehaviour<T>.
        public void AddBehaviour(StateMachineBehaviour behaviour)
        {
            Own();
            behaviours.Add(behaviour);
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (var b in behaviours)
            {
                if (b is T t)
                {
                    return t;
                }
            }
            return null;
        }

        public void SetBool(string name, bool value) { Set(StringToHash(name), AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
        public void SetBool(int id, bool value) { Set(id, AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
        public void SetFloat(int id, float value) { Set(id, AnimatorControllerParameterType.Float, value); }
        public void SetInteger(int id, int value) { Set(id, AnimatorControllerParameterType.Int, value); }
        /// <summary>
        /// A trigger set here stays at 1 until ResetTrigger is called, because no transition
        /// consumes it as the engine's state machine would.
        /// </summary>
        public void SetTrigger(string name) { Set(StringToHash(name), AnimatorControllerParameterType.Trigger, 1f); }
        public void SetTrigger(int id) { Set(id, AnimatorControllerParameterType.Trigger, 1f); }
        public void ResetTrigger(string name) { Set(StringToHash(name), AnimatorControllerParameterType.Trigger, 0f); }
        public void ResetTrigger(int id) { Set(id, AnimatorControllerParameterType.Trigger, 0f); }

        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return Get(id) != 0f; }
        public float GetFloat(string name) { return Get(StringToHash(name)); }
        public float GetFloat(int id) { return Get(id); }
        public int GetInteger(string name) { return (int)Get(StringToHash(name)); }
        public int GetInteger(int id) { return (int)Get(id); }

        // Records the state; its normalized time counts from here at the animator's speed (length 1 s).
        public void Play(string stateName)
        {
            // Any state name is accepted and recorded. The engine warns when the layer has no
            // state with that name.
            stateHash = StringToHash(stateName);
            statePathHash = StringToHash("Base Layer." + stateName);
            stateTime = 0f;
            lastTime = Time.time;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // The layerIndex argument is ignored, so an out-of-range index still gives the one
            // recorded state, where the engine reports an invalid layer index.
            var info = new AnimatorStateInfo();
            info.shortHash = stateHash;
            info.fullHash = statePathHash;
            info.stateLength = 1f;
            info.normalized = stateTime + (Time.time - lastTime) * currentSpeed;
            return info;
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            // Always empty, unlike the engine, which lists the clips the layer is playing, with
            // their weights.
            return new AnimatorClipInfo[0];
        }

        AnimatorControllerParameter Find(int hash)
        {
            foreach (var p in parameterList)
            {
                if (p.nameHash == hash)
                {
                    return p;
                }
            }
            return null;
        }

        float Get(int hash)
        {
            float v;
            if (values.TryGetValue(hash, out v))
            {
                return v;
            }
            var p = Find(hash);
            if (p == null)
            {
                return 0f;
            }
            switch (p.type)
            {
                case AnimatorControllerParameterType.Float: return p.defaultFloat;
                case AnimatorControllerParameterType.Int: return p.defaultInt;
                case AnimatorControllerParameterType.Bool: return p.defaultBool ? 1f : 0f;
                default: return 0f;
            }
        }

        // A parameter that was not declared comes into being when first set.
        void Set(int hash, AnimatorControllerParameterType type, float value)
        {
            Own();
            if (Find(hash) == null)
            {
                // The engine instead warns that the parameter does not exist and leaves the
                // parameters unchanged.
                string name;
                lock (names)
                {
                    if (!names.TryGetValue(hash, out name))
                    {
                        name = hash.ToString();
                    }
                }
                var p = new AnimatorControllerParameter { name = name, type = type };
                p.hash = hash;
                parameterList.Add(p);
            }
            values[hash] = value;
        }

        void Own()
        {
            if (storeOwner == this)
            {
                return;
            }
            var copies = new List<AnimatorControllerParameter>();
            foreach (var p in parameterList)
            {
                copies.Add(p.Copy());
            }
            parameterList = copies;
            values = new Dictionary<int, float>(values);
            behaviours = new List<StateMachineBehaviour>(behaviours);
            storeOwner = this;
        }
    }
}
