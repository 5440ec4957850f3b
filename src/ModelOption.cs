/*
 * Marks a model option as either a skin with a profile picture or an accessory with a prefab and
 * kind, and gives each option a prefixed unique id. OnEnable assigns the id, also in the editor,
 * and the id is serialized. In play mode, Start spawns the accessory under this object and
 * registers the first child particle system under optionName with the nearest Entity's animation
 * controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[AdvancedInspector.AdvancedInspector(false, false)]
[ExecuteInEditMode]
public class ModelOption : MonoBehaviour {
 
    public enum AccessoryType {
        Unspecified,
        Worn,
        Handheld
    }
  
    public enum ModelOptionType
    {
        Skin,
        Accessory
    }
    
    const string hashPrefix = "MO_";

    [AdvancedInspector.Inspect]
    public ModelOptionType modelOptionType;
    [AdvancedInspector.Inspect]
    public string optionName = "DefaultOption_0";

    [AdvancedInspector.Inspect]
    public string Hash {
        get {
            // Reading Hash on an option whose hash is still empty gives it the prefix plus a new
            // Guid.
            if (hash == string.Empty) {
                hash = hashPrefix + System.Guid.NewGuid();
            }

            return hash;
        }
    }
    
    [AdvancedInspector.Inspect("SkinSelected")] 
    public Sprite profilePicture;
    [AdvancedInspector.Inspect("AccessorySelected")] 
    public GameObject accessory;
    [AdvancedInspector.Inspect("AccessorySelected")] 
    public AccessoryType accessoryType;

    [SerializeField] private string hash = string.Empty;

    private void OnEnable() {
        if (string.IsNullOrEmpty(hash)) {

            // Collects every option under the root, inactive ones included, and passes a check
            // that is true when any of them already has the candidate id. Reading their Hash
            // during that check can give ids to options whose hash is still empty.
            List<ModelOption> options =
                new List<ModelOption>(transform.root.GetComponentsInChildren<ModelOption>(true));

            hash = JGUIDs.GetNewGUID(hashPrefix, (x) => { return options.Exists(y => y.Hash == x); });
        }
    }

    private void Start()
    {
        
        if (Application.isPlaying) {
            if (accessory && modelOptionType == ModelOptionType.Accessory) {
                var acc = GameObject.Instantiate(accessory);
                acc.transform.parent = transform;
                acc.transform.localPosition = Vector3.zero;
                acc.transform.localRotation = Quaternion.identity;
            }

            Entity entity = this.GetComponentInParent<Entity>();
            if (entity != null && entity.AniController != null) {
                ParticleSystem ps = gameObject.GetComponentInChildren<ParticleSystem>(true);
                if (ps != null) {
                    entity.AniController.AddParticleSystemToDict(optionName, ps);
                }
            }
        }
    }

    private bool AccessorySelected() {
        return modelOptionType == ModelOptionType.Accessory;
    }
    private bool SkinSelected() {
        return modelOptionType == ModelOptionType.Skin;
    }
}
