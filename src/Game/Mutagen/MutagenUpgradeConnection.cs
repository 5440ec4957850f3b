/*
 * Each frame, shows the unlocked image only when both linked slots are effectively active (flagged
 * and with prerequisites met), and the locked image otherwise.
 */
using UnityEngine.UI;
using UnityEngine;
using Game.Mutagen;
using Game.Abilities;
using TMPro;

namespace Game.Mutagen
{
public class MutagenUpgradeConnection : MonoBehaviour
{
    #region Variables
    public Image lockedConnection, unlockedConnection;
    public MutagenUpgradeSlot mutagenUpgradeSlot1, mutagenUpgradeSlot2;

    #endregion

    // Update is called once per frame
    void Update()
    {
        // Both slot fields must be assigned, since they are dereferenced every frame.
        if (mutagenUpgradeSlot1.IsActive() && mutagenUpgradeSlot2.IsActive())
        {
            lockedConnection.enabled = false;
            unlockedConnection.enabled = true;
        }
        else
        {
            lockedConnection.enabled = true;
            unlockedConnection.enabled = false;

        }
    }
}
}
