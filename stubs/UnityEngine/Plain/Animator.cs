// Stand-in for UnityEngine.Animator: parameters are stored and read back; no animation is played.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int nameHash;

        public int fullPathHash
        {
            get { return nameHash; }
        }

        public int shortNameHash
        {
            get { return nameHash; }
        }

        public float normalizedTime
        {
            get { return 0f; }
        }

        public bool IsName(string name)
        {
            return Animator.StringToHash(name) == nameHash;
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> integers = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private int stateHash;

        public float speed { get; set; } = 1f;

        public bool applyRootMotion { get; set; }

        public static int StringToHash(string name)
        {
            // a stable hash (string.GetHashCode differs per process)
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        public void SetFloat(string name, float value)
        {
            floats[StringToHash(name)] = value;
        }

        public void SetFloat(int id, float value)
        {
            floats[id] = value;
        }

        // the damped form sets the target value at once
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            floats[StringToHash(name)] = value;
        }

        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            floats[id] = value;
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            float value;
            return floats.TryGetValue(id, out value) ? value : 0f;
        }

        public void SetInteger(string name, int value)
        {
            integers[StringToHash(name)] = value;
        }

        public void SetInteger(int id, int value)
        {
            integers[id] = value;
        }

        public int GetInteger(string name)
        {
            return GetInteger(StringToHash(name));
        }

        public int GetInteger(int id)
        {
            int value;
            return integers.TryGetValue(id, out value) ? value : 0;
        }

        public void SetBool(string name, bool value)
        {
            bools[StringToHash(name)] = value;
        }

        public void SetBool(int id, bool value)
        {
            bools[id] = value;
        }

        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            bool value;
            return bools.TryGetValue(id, out value) && value;
        }

        public void SetTrigger(string name)
        {
            bools[StringToHash(name)] = true;
        }

        public void ResetTrigger(string name)
        {
            bools[StringToHash(name)] = false;
        }

        public void Play(string stateName)
        {
            stateHash = StringToHash(stateName);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.nameHash = stateHash;
            return info;
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }
    }
}
