/*
 * Wraps a struct value with change events. Setting Value or SaveValue stores the new base value,
 * then OnChange fires onPreValueChanged and then onValueChanged with the old value and the current
 * Value. Reading Value passes the base value through onGetValue when that is set. BaseValue reads
 * and writes the raw field without events.
 */
using UnityEngine;
using System;

namespace Solnelix {
    [Serializable]
    public class DataWrapper<T> where T : struct {
        /// <summary> Called when basevalue is changed.</summary>
        public event Action<T, T> onPreValueChanged;
        /// <summary> Called when getting the basevalue./// </summary>
        public Func<T, T> onGetValue;
        /// <summary> Called when value is changed. </summary>
        public event Action<T, T> onValueChanged;

        [SerializeField]
        protected T baseValue = default(T);

        public T BaseValue {
            get {
                return baseValue;
            }
            set {
                baseValue = value;
            }
        }

        public T Value {
            get {
                if(onGetValue != null) {
                    return onGetValue(baseValue);
                }
                else {
                    return baseValue;
                }
            }
            set {
                T oldVal = baseValue;
                baseValue = value;
                OnChange(oldVal);
            }
        }
        [GameSave]
        protected T SaveValue {
            get {
                return baseValue;
            }
            set {
                T oldVal = baseValue;
                baseValue = value;
                OnChange(oldVal);
            }
        }

        public void OnChange(T _old) {
            if(onPreValueChanged != null) {
                // Value is read again for the second event, so onValueChanged sees any change a
                // pre-change listener made.
                onPreValueChanged(_old, Value);
            }
            if(onValueChanged != null) {
                onValueChanged(_old, Value);
            }
        }

        public void Update() {
            // The old and new values passed on are both the current Value, so nothing changes but
            // every subscriber is called.
            OnChange(Value);
        }
    }
}
