/*
 * Holds one variant of a map: a set of root GameObjects toggled together, a Resources subfolder
 * with its baked lightmap textures, and its baked light probes. SchemeManager enables one Scheme's
 * objects while disabling the others, then loads that Scheme's lightmaps and probes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using AdvancedInspector;

/// <summary>
/// Represents a Scheme Change on a Map
/// </summary>
[Serializable]
[AdvancedInspector(false, false)]
[Expandable]
public class Scheme
{
    [SerializeField]
    [Inspect (InspectorLevel.Basic)]
    [Descriptor( "Scheme Parent Objects", "The root objects of this scheme.")]
    private List<GameObject> parentObjects;

    [SerializeField]
    [Inspect (InspectorLevel.Basic)]
    [Descriptor( "", "The folder this scheme's lightmaps will be stored in (Resources/Lightmaps/<LevelName>/<thisString>).")]
    private string resourcesFolderName;

    [SerializeField]
    private LightProbes bakedProbes;

    public void EnableSchemeObjects()
    {
        parentObjects.ForEach(x => x.SetActive(true));
    }

    public void DisableSchemeObjects()
    {
        parentObjects.ForEach(x => x.SetActive(false));
    }

    public void LoadLightmaps()
    {
        string pathToAssets = "Lightmaps/";
        string finalPath;

        Scene scene = SceneManager.GetActiveScene();
        finalPath = pathToAssets + scene.name + "/" + resourcesFolderName;

        // The new array keeps the current lightmap count; a missing texture file loads as null in
        // its slot.
        int numberOfMaps = LightmapSettings.lightmaps.Length;
        LightmapData[] newLitmapData = new LightmapData[numberOfMaps];
        for (int i = 0; i < numberOfMaps; i++)
        {
            newLitmapData[i] = new LightmapData();
            
            // Example: in active scene Ward with folder Night, slot 0 loads
            // Lightmaps/Ward/Night/Lightmap-0_comp_dir and Lightmap-0_comp_light.
            newLitmapData[i].lightmapDir = Resources.Load(finalPath + "/Lightmap-" + i + "_comp_dir") as Texture2D;
            newLitmapData[i].lightmapLight = Resources.Load(finalPath + "/Lightmap-" + i + "_comp_light") as Texture2D;
        }

        LightmapSettings.lightmaps = newLitmapData;
    }

    public void LoadLightProbes()
    {
        LightmapSettings.lightProbes = bakedProbes;
    }
}
