using System;
using System.Reflection;
using Game;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// A civilian's interact state, as on its animator: entered while it has turns of work left
    /// ("TurnsToFix", which EntityMaintenanceAction sets once it has started the interact
    /// animation), left when they are cleared. On entering, Mec_AssignToInterestPoint binds the
    /// unit to the interest point at its tile; the host prints what it found ([worker] lines).
    /// </summary>
    public static class WorkerInteract
    {
        public static void State(Entity _unit)
        {
            var config = _unit.GetComponent<EntityAnimationConfig>();
            var controller = (RuntimeAnimatorController)typeof(EntityAnimationConfig).GetField("animatorController", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(config);
            var movement = (RuntimeAnimatorController.State)typeof(RuntimeAnimatorController).GetMethod("FindState", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(controller, new object[] { 0, Animator.StringToHash("Movement") });
            RuntimeAnimatorController.State interact = controller.AddState("Interact", new AnimationClip { name = "Interact", length = 1f, wrapMode = WrapMode.Loop });
            movement.AddTransition("Interact", "TurnsToFix");
            interact.AddTransition("Movement", "TurnsToFix", false);
            interact.AddTransition("Die", "Die");
            interact.AddTransition("Hurt", "GetHurt");
            var before = ScriptableObject.CreateInstance<Report>();
            interact.behaviours.Add(before);
            interact.behaviours.Add(ScriptableObject.CreateInstance<Mec_AssignToInterestPoint>());
            interact.behaviours.Add(ScriptableObject.CreateInstance<Report>().Set("before", before));
        }

        /// <summary>Placed before Mec_AssignToInterestPoint, notes the unit's interest point; after it, prints what it became.</summary>
        [SharedBetweenAnimators] // the one after reads the note of the one before
        public sealed class Report : StateMachineBehaviour
        {
            public Report before;
            InterestPoint had;

            public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
            {
                Game.Unit unit = animator.GetComponentInParent<Game.Unit>();
                if (before == null) { had = unit.CivInterestPoint; return; }
                InterestPoint ip = unit.CivInterestPoint;
                Console.WriteLine("[" + unit.name.ToLowerInvariant() + "] " + unit.name + (ip != before.had ? " bound to interest point " + ip.name
                    : " enters its interact state: " + (ip != null ? "interest point " + ip.name + " is already its own" : "no free interest point at its tile")));
            }
        }
    }
}
