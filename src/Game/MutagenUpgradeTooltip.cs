/*
 * Supplies the tooltip text for a mutagen upgrade slot. Start finds or adds a Tooltip component
 * and hands it GetTooltip as a callback, so the text is built each time the tooltip asks for it.
 * GetTooltip checks the slot chain step by step and returns a short message at the first missing
 * piece. Otherwise it wraps the upgrade's translated name, tip, flavour and requirement line in
 * template and section tags for the Tooltip to lay out.
 */
namespace Game
{
    using System.Text;
    using Mutagen;
    using UnityEngine;

    public class MutagenUpgradeTooltip : MonoBehaviour
    {
        public MutagenUpgradeSlotUI slot;

        private Tooltip tooltip;

        private void Start()
        {
            tooltip = GetComponent<Tooltip>();
            if (tooltip == null)
            {
                tooltip = gameObject.AddComponent<Tooltip>();
            }
            tooltip.getTooltip = GetTooltip;
        }

        private string GetTooltip()
        {
            if (slot == null)
            {
                return "tooltip error - no slot ui :(";
            }
            if (slot.mutagenUpgradeSlot == null)
            {
                return "tooltip error - no slot :'(";
            }
            if (slot.mutagenUpgradeSlot.upgrade == null)
            {
                return "tooltip error - no upgrade :''(";
            }
            if (slot.mutagenUpgradeSlot.upgrade.tooltip == string.Empty)
            {
                return "Sam hasn't written a tooltip for this yet, what a dingus...";
            }
            // The effects list must be non-empty and have a unit on its first entry, although the
            // text built below does not read it.
            if (slot.mutagenUpgradeSlot.upgrade.effects.Count == 0)
            {
                return "Mutagen ugrade has no unit it affects!";
            }
            if (slot.mutagenUpgradeSlot.upgrade.effects[0].unit == null)
            {
                return "Mutagen ugrade has no unit it affects! (2)";
            }
            StringBuilder output = new StringBuilder();
            output.Append("<template=mutagen>");
            output.Append("<tooltip=name>");
            // A null part is skipped, which leaves its section tags empty instead of failing.
            if (slot.mutagenUpgradeSlot.upgrade.TranslatedName != null)
            {
                output.Append(slot.mutagenUpgradeSlot.upgrade.TranslatedName);
            }
            output.Append("</tooltip>");
            output.Append("<tooltip=mechanics>");
            if (slot.mutagenUpgradeSlot.upgrade.TranslatedTip != null)
            {
                output.Append(slot.mutagenUpgradeSlot.upgrade.TranslatedTip);
            }
            output.Append("</tooltip>");
            output.Append("<tooltip=flavour>");
            if (slot.mutagenUpgradeSlot.upgrade.TranslatedFlavour != null)
            {
                output.Append(slot.mutagenUpgradeSlot.upgrade.TranslatedFlavour);
            }
            output.Append("</tooltip>");
            output.Append("<tooltip=requirements>");
            output.Append(Requirements);
            output.Append("</tooltip>");
            output.Append("</template>");
            return output.ToString();
        }

        private string Requirements
        {
            get
            {
                // Only the first prerequisite is named. Slot and its slot object are not checked
                // here, so this property is read only after GetTooltip has passed those checks.
                if (slot.mutagenUpgradeSlot.prerequisites.Count > 0 && 
                        slot.mutagenUpgradeSlot.prerequisites[0] != null && 
                        slot.mutagenUpgradeSlot.upgrade != null)
                {
                    string output = LocaliseUtil.GetTerm("ui/mutagen/requires", false) + ": " + slot.mutagenUpgradeSlot.prerequisites[0].upgrade.TranslatedName;
                    // When ArePrerequistitesMet(15) is false, the line is wrapped in a colour tag;
                    // the trailing newline is added in both cases.
                    if (slot.mutagenUpgradeSlot.ArePrerequistitesMet(15) == false)
                    {
                        output = "<color=#e54464>" + output + "</color>";
                    }
                    return output + '\n';
                }
                else
                {
                    return string.Empty;
                }
            }
        }
    }
}
