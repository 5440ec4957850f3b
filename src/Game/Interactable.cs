/*
 * Forwards click and hover enter/exit calls from the IInteractable interface to UnityEvents that
 * are wired in the Inspector.
 */
using Solnelix;
using UnityEngine;
using UnityEngine.Events;

namespace Game {
    public class Interactable : MonoBehaviour, IInteractable {
        public UnityEvent onClick;
        public UnityEvent onHoverEnter;
        public UnityEvent onHoverExit;

        public void OnClick() {
            onClick.Invoke();
        }

        public void OnHoverEnter() {
            onHoverEnter.Invoke();
        }

        public void OnHoverExit() {
            onHoverExit.Invoke();
        }
    }
}
