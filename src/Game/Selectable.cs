/*
 * Forwards command, select and deselect calls from ISelectable to UnityEvents, and the command
 * event carries the target GameObject. UnityGameObjectEvent is a serializable subclass so that
 * this one-argument event can appear in the Inspector.
 */
using System;
using Solnelix;
using UnityEngine;
using UnityEngine.Events;

namespace Game {
    [Serializable]
    public class UnityGameObjectEvent : UnityEvent<GameObject> {
    }

    public class Selectable : MonoBehaviour, ISelectable {
        //Parameter is target object.
        public UnityGameObjectEvent onCommand = new UnityGameObjectEvent();
        public UnityEvent onSelect = new UnityEvent();
        public UnityEvent onDeselect = new UnityEvent();

        public void OnCommand(GameObject _target) {
            onCommand.Invoke(_target);
        }

        public void OnSelect() {
            onSelect.Invoke();
        }

        public void OnDeselect() {
            onDeselect.Invoke();
        }
    }
}
