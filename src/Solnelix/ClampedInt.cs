/*
 * Keeps a saved int between saved min and max wrappers. A change to the value, min or max
 * re-clamps the value through the pre-change event. Clamping is skipped while
 * InitialisationManager reports initialisation.
 */
using UnityEngine;
using System;

namespace Solnelix{
    [Serializable]
    public class ClampedInt{
        [GameSave, SerializeField]
        IntWrapper data = new IntWrapper();

        [GameSave, SerializeField]
        IntWrapper min = new IntWrapper();
        [GameSave, SerializeField]
        IntWrapper max = new IntWrapper();

        public ClampedInt() {
            data.onPreValueChanged += ClampValue;
            min.onPreValueChanged += ClampValue;
            max.onPreValueChanged += ClampValue;
        }

        void ClampValue(int _old, int _new) {
            if(InitialisationManager.Initialising == false){
                // Writing BaseValue raises no events, so the clamp does not re-enter itself. For
                // example, value 12 with max 10 becomes 10 before onValueChanged listeners read
                // it.
                data.BaseValue = Mathf.Clamp(data.BaseValue, Min.Value, Max.Value);
            }
        }

        public IntWrapper Current{
            get{
                return data;
            }
        }

        public IntWrapper Min{
            get{
                return min;
            }
        }
        public IntWrapper Max{
            get{
                return max;
            }
        }
    }
}
