/*
 * Float DataWrapper whose Add and Subtract change the base value and then fire the change events
 * with the previous value.
 */
using UnityEngine;
using System;

namespace Solnelix {
    [Serializable]
    public class FloatWrapper : DataWrapper<float> {
        public FloatWrapper(float _startValue = 0f) {
            baseValue = _startValue;
        }

        public void Add(float _increase) {
            float oldVal = baseValue;
            baseValue += _increase;
            OnChange(oldVal);
        }

        public void Subtract(float _decrease) {
            float oldVal = baseValue;
            baseValue -= _decrease;
            OnChange(oldVal);
        }
    }
}
