// Part of the Unity engine stand-in: Component and Behaviour.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        // Set by the engine when the component is added; not copied by Instantiate.
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
            internal set { owner = value; }
        }

        public Transform transform
        {
            get { return owner.transformComponent; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return owner.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return owner.GetComponent(type);
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        // Copied by Instantiate like any other field of a component.
        bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                // Only a MonoBehaviour passes the change on to EngineHost for OnEnable or
                // OnDisable. Any other Behaviour here just stores the flag, unlike Unity, where a
                // built-in Behaviour also stops or resumes its engine work.
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null)
                {
                    EngineHost.BehaviourEnabledChanged(mb);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledValue && owner != null && owner.activeInHierarchy; }
        }
    }
}
