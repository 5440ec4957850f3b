/*
 * On Awake, builds an option box from prefabs. First it places one layout under this object and
 * configures it with the layout data. Then it creates one button per entry in the button list,
 * parents each to the layout's button parent and hands it that entry. If either prefab is unset,
 * it logs a warning and builds nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiOptionBox : MonoBehaviour {
    [SerializeField]
    MultiOptionBoxLayout layoutPrefab = null;
    [SerializeField]
    MultiOptionBoxLayoutData layoutData = null;

    [SerializeField]
    MultiOptionBoxButton buttonPrefab = null;
    [SerializeField]
    List<MultiOptionBoxButtonData> boxButtons = null;

    void Awake() {
        if (!layoutPrefab || !buttonPrefab) {
            Debug.LogWarning("Missing 'buttonPrefab' or missing 'layoutPrefab'.");
            return;
        }

        MultiOptionBoxLayout mobl = Instantiate(layoutPrefab, transform);
        mobl.transform.localScale = Vector3.one;
        // Places the layout at this object's origin.
        mobl.transform.localPosition = Vector3.zero;
        mobl.transform.localRotation = Quaternion.identity;
        mobl.PrepareLayout(layoutData);

        foreach(MultiOptionBoxButtonData boxButton in boxButtons) {
            // Resetting scale, position and rotation puts each button at its parent's origin at
            // unit size before the layout arranges it.
            MultiOptionBoxButton mobb = Instantiate(buttonPrefab, mobl.ButtonParent.transform);
            mobb.transform.localScale = Vector3.one;
            mobb.transform.localPosition = Vector3.zero;
            mobb.transform.localRotation = Quaternion.identity;
            mobb.PrepareButton(boxButton);
        }
    }
}
