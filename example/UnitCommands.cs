using System;
using Solnelix;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The fighting side of the host: right-clicks an enemy (the selected unit's attack command),
    /// presses an ability's number key and picks its target, and lists the ability bar.
    /// </summary>
    public static class UnitCommands
    {
        const float FrameTime = 1f / 30f;

        /// <summary>Right-clicks the unit named _name: the selected unit's command, an attack on an enemy.</summary>
        public static bool Attack(string _name)
        {
            if (!WorldCommands.Select(_name, 1)) return false;
            Settle();
            return true;
        }

        /// <summary>Presses the number key of ability bar slot _key; with a target name, left-clicks that target to pick it.</summary>
        public static bool Ability(string _key, string _target)
        {
            if (!int.TryParse(_key, out int key) || key < 0 || key > 9) return false;
            Input.Tap(KeyCode.Alpha0 + key);
            EngineLoop.Run(3, FrameTime);
            if (_target == null) return true;
            if (!WorldCommands.Select(_target)) return false;
            Settle();
            return true;
        }

        /// <summary>Prints the buttons of the ability bar: key, ability and whether it can be used now.</summary>
        public static void List()
        {
            AbilityBar bar = HUD.Instance != null ? HUD.Instance.abilityBar : null;
            int shown = 0;
            if (bar != null && bar.gameObject.activeInHierarchy)
            {
                foreach (EntityAbilityButton button in bar.Buttons)
                {
                    if (button == null || !button.gameObject.activeSelf || button.Ability == null) continue;
                    int number = (button.Ability.BarIndex + 1) % 10;
                    var main = (UnityEngine.UI.Button)typeof(EntityAbilityButton).GetField("mainButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(button);
                    Console.WriteLine("  " + number + "  " + button.Ability.DisplayName + " (" + button.Ability.APCost + " AP)"
                        + (button.Ability.IsCoolingDown ? " [cooling down: " + button.Ability.CurrentCooldown + " turns]" : "")
                        + (main != null && main.interactable ? "" : " [not usable now]"));
                    shown++;
                }
            }
            foreach (PassiveAbilityNode node in UnityEngine.Object.FindObjectsOfType<PassiveAbilityNode>())
                if (node.Ability != null) Console.WriteLine("  passive: " + node.Ability.DisplayName);
            if (shown == 0) Console.WriteLine("(no ability bar: select a unit of yours that has abilities)");
        }

        /// <summary>
        /// After the end-turn key: steps frames while the Human side's units take their turn
        /// through their AI, until the player's turn is back (at least three seconds, at most a
        /// minute, or until the game stops being in progress).
        /// </summary>
        public static void AfterEndTurn()
        {
            EngineLoop.Run(90, FrameTime);
            for (int i = 0; i < 1800 && TurnManager.Instance != null && GameStateManager.Instance != null
                && GameStateManager.Instance.CurrentGameState == GameState.InProgress && TurnManager.Instance.CurrentTurn != TurnManager.TurnType.Alien; i++)
                EngineLoop.Step(FrameTime);
        }

        /// <summary>
        /// Steps while a unit acts or reacts (walks, turns, attacks, hides, hears), at most thirty
        /// seconds, until three frames in a row pass with no one doing anything (an ability is idle
        /// for a frame between its pick and its effects, and a reaction to it may follow).
        /// </summary>
        internal static void Settle()
        {
            for (int i = 0, idle = 0; i < 900 && idle < 3; i++)
            {
                EngineLoop.Step(FrameTime);
                idle = TurnManager.Instance != null && TurnManager.IsSomeoneDoingSomething ? 0 : idle + 1;
            }
        }
    }
}
