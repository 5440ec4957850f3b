/*
 * Int DataWrapper whose Add and Subtract change the base value and then fire the change events
 * with the previous value.
 */
using UnityEngine;
using System;

namespace Solnelix {
    [Serializable]
    public class IntWrapper : DataWrapper<int> {
        public IntWrapper(int _startValue = 0) {
            baseValue = _startValue;
        }

        public void Add(int _increase) {
            int oldVal = baseValue;
            baseValue += _increase;
            OnChange(oldVal);
        }

        public void Subtract(int _decrease) {
            int oldVal = baseValue;
            baseValue -= _decrease;
            OnChange(oldVal);
        }
    }
}
