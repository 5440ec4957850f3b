/*
 * At Awake, builds a button under this object for each mission that has a scene name and is shown
 * in the menu. The missions are copied, reversed and sorted by descending missionOrder. Because
 * each new button is moved to the front of its siblings, the buttons end up in ascending
 * missionOrder.
 */
using System;
using System.Collections.Generic;
using Solnelix;
using UnityEngine;

public class PrepareMissionButtons : MonoBehaviour
{
    // Values
    public GameObject missionButtonPrefab;

    private void Awake()
    {
        List<Mission> missions = new List<Mission>(CampaignProgress.Instance.missions);
        missions.Reverse();
        missions.Sort((Mission x, Mission y) =>
        {
            return y.missionOrder.CompareTo(x.missionOrder);
        });

        for (int i = 0; i < missions.Count; i++)
        {
            if (missions[i].sceneName != string.Empty && missions[i].showInMenu)
            {
                GameObject go = Instantiate(missionButtonPrefab, this.transform.position, this.transform.rotation);
                go.name = missions[i].missionName;
                go.transform.Reset(this.transform);
                go.transform.SetAsFirstSibling();

                // The prefab must carry a DebugMissionButton, whose Start then labels the button
                // with this mission's name.
                DebugMissionButton missionButton = go.GetComponent<DebugMissionButton>();
                missionButton.mission = missions[i];
            }
        }
    }
}
