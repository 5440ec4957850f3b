// Stand-in for UnityEngine.Component and Behaviour (plain engine stand-in): a component belongs to
// one GameObject and forwards the GameObject's lookups; a Behaviour can be enabled and disabled.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject owner;

        internal virtual void Bind(GameObject go) { owner = go; }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public bool CompareTag(string tag) { return owner.CompareTag(tag); }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(string type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { owner.GetComponents(results); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { owner.GetComponentsInChildren(includeInactive, results); }
        public void GetComponentsInChildren<T>(List<T> results) { owner.GetComponentsInChildren(results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return owner.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return owner.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { owner.BroadcastMessage(methodName, parameter, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { owner.BroadcastMessage(methodName, options); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying a Transform destroys its whole GameObject in this stub, whereas Unity
            // refuses to destroy a Transform and logs an error saying to destroy the GameObject
            // instead.
            if (this is Transform) { owner.DestroyNow(); return; }
            OnComponentDestroyed();
            owner.components.Remove(this);
            destroyed = true;
        }

        internal virtual void OnComponentDestroyed() { }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        internal bool awoken;
        internal bool enabledCalled;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (destroyed || gameObject == null || !gameObject.activeInHierarchy) return;
                if (value) Activate(); else Deactivate();
            }
        }

        internal void SetEnabledRaw(bool value) { enabledValue = value; }

        public bool isActiveAndEnabled { get { return enabledValue && IsAlive(this) && gameObject.activeInHierarchy; } }

        /// <summary>Awake once, then OnEnable if enabled; called when the object becomes active in the hierarchy.</summary>
        internal void Activate()
        {
            // An object that an earlier Awake of the same activation switched off wakes later, when it is switched on.
            if (destroyed || SceneManagement.SceneManager.IsBuilding || !gameObject.activeInHierarchy) return;
            if (!awoken)
            {
                awoken = true;
                OnAwake();
                if (destroyed || !gameObject.activeInHierarchy) return;
            }
            if (enabledValue && !enabledCalled)
            {
                enabledCalled = true;
                OnBecameEnabled();
            }
        }

        internal void Deactivate()
        {
            if (!enabledCalled) return;
            enabledCalled = false;
            OnBecameDisabled();
        }

        internal virtual void OnAwake() { }
        internal virtual void OnBecameEnabled() { }
        internal virtual void OnBecameDisabled() { }

        internal override void OnComponentDestroyed()
        {
            Deactivate();
            if (awoken) OnDestroyed();
        }

        internal virtual void OnDestroyed() { }
    }
}
