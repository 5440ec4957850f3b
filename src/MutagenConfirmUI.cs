/*
 * Snapshots the mutagen slot setup when this UI starts, and forwards save and revert to the
 * manager so edits can be confirmed or rolled back. Without a manager, both do nothing.
 */
using Game.Mutagen;
using UnityEngine;

public class MutagenConfirmUI : MonoBehaviour
{
    private void Start()
    {
        SaveConfiguration();
    }

    public void SaveConfiguration()
    {
        MutagenManager manager = Singleton.GetSingletonOfType<MutagenManager>();

        if (manager != null)
        {
            manager.SaveSlotConfiguration();
        }
    }

    public void RevertConfiguration()
    {
        MutagenManager manager = Singleton.GetSingletonOfType<MutagenManager>();

        if (manager != null)
        {
            manager.RevertSlotConfiguration();
        }
    }
}
