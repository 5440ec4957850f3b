using UnityEngine;

namespace Game
{
    /// <summary>
    /// Triggers a lift event: it raises a dialogue trigger and then calls the lift.
    /// </summary>
    public class LiftEvent : GameBehaviour
    {
        private LiftControl liftControl = null;

        private int switchesHit = 0;

        protected override void Awake()
        {
            base.Awake();

            liftControl = GetComponent<LiftControl>();
        }

        public void StartLiftEvent()
        {
            // The trigger fires only if a listener is attached; FinalSwitchHit and 100 are passed
            // as given.
            if (GlobalEventsManager.Instance.onPAEventTrigger != null)
                GlobalEventsManager.Instance.onPAEventTrigger.Invoke(DialogueSystem.TriggerEvents.FinalSwitchHit, 100);

            if (liftControl != null)
            {
                // Does nothing when there is no LiftControl on this object.
                liftControl.CallLift();
            }
        }
    }
}
