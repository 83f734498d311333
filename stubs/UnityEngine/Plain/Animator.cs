// Stand-in for UnityEngine.Animator: parameters are stored and read back; no animation is played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> integers = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();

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
            // Any name is stored here, while Unity's Animator accepts only parameters defined in
            // its controller and warns about others.
            floats[StringToHash(name)] = value;
        }

        public void SetInteger(string name, int value)
        {
            integers[StringToHash(name)] = value;
        }

        public void SetBool(string name, bool value)
        {
            bools[StringToHash(name)] = value;
        }
    }
}
