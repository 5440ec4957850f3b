// Stand-in for UnityEngine.EventSystems.UIBehaviour (plain engine stand-in): the MonoBehaviour base
// of the UI components, with the overridable Awake and Start that UI subclasses extend.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void Start() { }

        /// <summary>True while the component is enabled on an object active in the hierarchy.</summary>
        public virtual bool IsActive() { return isActiveAndEnabled; }

        /// <summary>
        /// Instantiate copies an engine component's fields as they are, which would leave a clone
        /// sharing its events with the original. An event read through here belongs to this
        /// component alone: a clone starts with an empty one (listeners added in code are not
        /// copied, as in Unity).
        /// </summary>
        internal T OwnEvent<T>(ref T _event, ref int _owner) where T : new()
        {
            if (_owner != GetInstanceID() || _event == null)
            {
                _event = new T();
                _owner = GetInstanceID();
            }
            return _event;
        }
    }
}
