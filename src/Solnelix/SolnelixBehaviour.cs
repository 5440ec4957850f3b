namespace Solnelix
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Subclass of MonoBehaviour with added features.
    /// </summary>
    public class SolnelixBehaviour : MonoBehaviour
    {   
        /// <summary>Index of behaviour.</summary>
        [HideInInspector]
        [SerializeField, GameSave()]
        protected int BEHAVIOUR_INDEX;

        [GameSave]
        protected bool isLoaded;

        public int BehaviourIndex
        {
            get { return BEHAVIOUR_INDEX; }
        }

        // Setup
        protected virtual void Awake()
        {

        }

        protected virtual void OnEnable()
        {

        }

        protected virtual void OnDisable()
        {

        }

        protected virtual void Start()
        {
            // If not loading from a save slot or from the menu.
            if (!LoadLevel.LoadingFromSlot && !LoadLevel.LoadingFromMenu && !InitialisationManager.Initialising && !isLoaded)
            {
                this.OnPostLoadFirst();
                this.OnPostLoad();
            }
        }

        // Reset is called when added in the editor
        void Reset()
        {
            SolnelixBehaviour[] siblingArray = GetComponents<SolnelixBehaviour>();
            List<SolnelixBehaviour> siblings = siblingArray.ToList();
            siblings.Remove(this);
            siblings.RemoveAll(x => !(x.GetType() == this.GetType()));
            BEHAVIOUR_INDEX = siblings.Count > 0 ? siblings.Highest(x => x.BehaviourIndex).BehaviourIndex + 1 : 0;
        }

        // Post laod is called after a GameObject of this components type is loaded.
        public virtual void OnPostLoadFirst()
        {

        }
        /// <summary>Called after loading from a game save.</summary>
        public virtual void OnPostLoad()
        {
            this.isLoaded = true;
        }
    }
}
