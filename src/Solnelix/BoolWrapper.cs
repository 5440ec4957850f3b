/*
 * DataWrapper for bool whose constructor sets the starting value without raising any change
 * events.
 */
using UnityEngine;
using System;

namespace Solnelix {
    [Serializable]
    public class BoolWrapper : DataWrapper<bool> {
        public BoolWrapper(bool _startValue = false) {
            baseValue = _startValue;
        }
    }
}
