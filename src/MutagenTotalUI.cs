/*
 * Writes the available mutagen each frame in LateUpdate, after this frame's Update calls have
 * changed slots.
 */
using TMPro;
using UnityEngine;
using Game.Mutagen;

public class MutagenTotalUI : MonoBehaviour
{
    public TextMeshProUGUI text;

    private void LateUpdate()
    {
        MutagenManager manager = Singleton.GetSingletonOfType<MutagenManager>();

        if (manager != null && text != null)
        {
            text.text = manager.AvailableMutagen.ToString();
        }
    }
}
