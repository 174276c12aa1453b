// Stand-in for Unity: Component and Behaviour, the parts a GameObject is made of, and the state of their messages.
using System;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// A part of a GameObject. Its name is the GameObject's name. The lookups go to the GameObject.
    /// </summary>
    public class Component : Object
    {
        /// <summary>
        /// The GameObject a component is being added to, so that it is known in the constructor.
        /// </summary>
        [ThreadStatic]
        static GameObject sOwner;

        GameObject mGameObject;

        public Component()
        {
            mGameObject = sOwner;
            sOwner = null;
        }

        #region PROPERTIES

        public GameObject gameObject => mGameObject;

        public Transform transform => mGameObject.transform;

        /// <summary>True once Awake has been sent (the GameObject has been active).</summary>
        internal bool IsAwake { get; private set; }

        /// <summary>True between OnEnable and OnDisable.</summary>
        internal bool IsEnableSent { get; private set; }

        /// <summary>True once Start has been sent.</summary>
        internal bool IsStarted { get; set; }

        /// <summary>Whether the component counts as enabled; only a Behaviour can be switched off.</summary>
        internal virtual bool IsSwitchedOn => true;

        #endregion // PROPERTIES

        #region PUBLIC_METHODS

        public T GetComponent<T>()
        {
            return mGameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return mGameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return mGameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return mGameObject.GetComponentInParent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return mGameObject.GetComponentsInChildren<T>(includeInactive);
        }

        #endregion // PUBLIC_METHODS

        #region INTERNAL_METHODS

        /// <summary>
        /// Creates a component of the type for the GameObject, sending no message yet.
        /// </summary>
        internal static Component Create(Type type, GameObject owner)
        {
            sOwner = owner;
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            finally
            {
                sOwner = null;
            }
        }

        internal override string GetName()
        {
            return mGameObject.name;
        }

        internal override void SetName(string value)
        {
            mGameObject.name = value;
        }

        /// <summary>
        /// The GameObject became active in the hierarchy (or the component was added to an active
        /// one): Awake the first time, then OnEnable when the component is enabled.
        /// </summary>
        internal void Activate()
        {
            if (!IsAwake)
            {
                IsAwake = true;
                Player.SendMessage(this, "Awake");
            }
            SendEnableIfDue();
        }

        /// <summary>
        /// The GameObject became inactive: OnDisable when OnEnable was sent, and its coroutines stop.
        /// </summary>
        internal void Deactivate()
        {
            SendDisableIfDue();
            Player.StopCoroutines(this);
        }

        internal void SendEnableIfDue()
        {
            if (IsAwake && !IsEnableSent && !IsDestroyed && IsSwitchedOn && mGameObject.activeInHierarchy)
            {
                IsEnableSent = true;
                Player.SendMessage(this, "OnEnable");
            }
        }

        internal void SendDisableIfDue()
        {
            if (IsEnableSent)
            {
                IsEnableSent = false;
                Player.SendMessage(this, "OnDisable");
            }
        }

        #endregion // INTERNAL_METHODS
    }

    /// <summary>
    /// A component that can be enabled and disabled; a MonoBehaviour gets OnEnable and OnDisable
    /// when that changes on an active GameObject.
    /// </summary>
    public class Behaviour : Component
    {
        bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value)
                {
                    return;
                }
                mEnabled = value;
                if (value)
                {
                    SendEnableIfDue();
                }
                else
                {
                    SendDisableIfDue();
                }
            }
        }

        public bool isActiveAndEnabled => mEnabled && gameObject.activeInHierarchy;

        internal override bool IsSwitchedOn => mEnabled;
    }
}
