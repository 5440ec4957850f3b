/*
 * Plays a footstep sound chosen by floor material and restriction tags. The material is the room's
 * floor, unless the first Tile found at the step position says otherwise. The first FootstepConfig
 * with that material whose restrictions are all satisfied supplies the AudioLibrary, which plays
 * through the config's own AudioSource or the default one.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Solnelix;

namespace Solnelix
{
    [System.Serializable]
    public class FootstepConfig
    {
        public TileMaterials.Materials material;
        public List<string> restriction;
        public AudioLibrary audioLibrary;
        public AudioSource audioSource;
    }
}

public class FootstepManager : MonoBehaviour
{
    public AudioSource defaultAudioSource;
    public List<FootstepConfig> Footsteps;

    public void DoFootstep(Room room, Vector3 _footstepPos, string _restriction)
    {
        // No footsteps play while a cutscene is being skipped.
        if(Cutscene.current != null && Cutscene.current.Skipping)
        {
            return;
        }

        var actualRestriction = new List<string>();

        char[] split = { ' ', ',' };

        if(_restriction != string.Empty)
        {
            // Tags are split on spaces and commas with empty pieces dropped, so "wet, heavy"
            // becomes wet and heavy.
            actualRestriction = new List<string>(_restriction.Split(split, System.StringSplitOptions.RemoveEmptyEntries));
        }
        
        FootstepConfig config = null;

        TileMaterials.Materials desiredMaterial = room.floorMaterial;

        Tile realTile = Solnelix.Grid.Instance.GetGridObjectsWithComponent<Tile>(_footstepPos).First();

        if(realTile.tileMaterial != room.floorMaterial)
        {
            desiredMaterial = realTile.tileMaterial;
        }

        foreach(FootstepConfig configuration in Footsteps)
        {
            if(configuration.material == desiredMaterial)
            {
                // Every restriction entry must appear among the given tags, and an empty entry
                // counts as met when at least one tag is given. Entries must be distinct, because
                // Dictionary.Add rejects duplicate keys.
                if(configuration.restriction.Count > 0)
                {
                    var boolDic = new Dictionary<string, bool>();

                    foreach(var restEntMatch in configuration.restriction)
                    {
                        boolDic.Add(restEntMatch, false);
                        if(actualRestriction.Count > 0)
                        {
                            foreach(var realRest in actualRestriction)
                            {
                                if(restEntMatch == string.Empty || restEntMatch == realRest)
                                {
                                    boolDic[restEntMatch] = true;
                                    break;
                                }
                            }
                        }
                    }

                    // With restrictions [wet], the tags "wet heavy" match; with no tags, wet stays
                    // false and the next config is tried.
                    if(!boolDic.ContainsValue(false))
                    {
                        config = configuration;
                        break;
                    }
                }
                else
                {
                    // A config with no restrictions matches any tags, so list order decides which
                    // of several same-material configs is picked.
                    config = configuration;
                    break;
                }
            }
        }

        if(config != null)
        {
            AudioSource actualSource = config.audioSource != null ? config.audioSource : defaultAudioSource;

            config.audioLibrary.PlayWithEffects(_footstepPos, actualSource);
        }
    }
}
