/*
 * Fires the owning ability when the user reaches a tile inside triggerArea, placed around a
 * destination the unit remembers. On every reached tile, and on vision updates, UpdateTiles
 * rebuilds the area around that destination. The user must then also be among triggerArea's
 * targets, and it is reported as the only target.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Abilities.Triggers
{
    public class OnReachedDestinationTrigger : AbilityTrigger
    {

        [HideProperty("origin")]
        [SerializeField]
        AoEConfig triggerArea;

        public enum DestinationType
        {
            /// <summary>
            /// The only option; UpdateTiles switches on it.
            /// </summary>
            MarkedTile
        }

        [SerializeField]
        public DestinationType destination;

        List<Tile> areaTiles = new List<Tile>();

        protected override void Init()
        {
            base.Init();
            User.Events.onUpdateVision.AddListener(UpdateTiles);
            User.Events.onReachTile.AddListener(TriggerEntered);
        }

        void OnDestroy()
        {
            User.Events.onReachTile.RemoveListener(TriggerEntered);
        }

        void UpdateTiles()
        {
            // The list starts empty, so when no destination is found the area is empty and nothing
            // fires.
            areaTiles = new List<Tile>();
            Transform targetTransform = null;
            switch (destination)
            {
                case DestinationType.MarkedTile:
                    {
                        // LastAlienTile takes precedence; TileToInvestigate is used only when
                        // LastAlienTile is null.
                        if (User.Unit.LastAlienTile != null)
                            targetTransform = User.Unit.LastAlienTile.transform;
                        else if (User.Unit.TileToInvestigate != null)
                            targetTransform = User.Unit.TileToInvestigate.transform;
                        break;
                    }
            }
            if (targetTransform != null)
            {
                areaTiles = triggerArea.AreaTiles(User, targetTransform);
            }
        }

        void TriggerEntered(Tile _lastTile, Tile _newTile)
        {
            UpdateTiles();
            if (areaTiles.Contains(_newTile))
            {
                // Targets are taken around the user's own transform, while the tiles were taken
                // around the destination.
                List<GameObject> targetedObjects = triggerArea.Targets(User, User.transform);
                List<Target> targets = new List<Target>();
                if (targetedObjects.Contains(User.gameObject))
                {
                    targets.Add(new Target(User.gameObject, TargetType.TriggerTarget));
                    OnTrigger(targets);
                }
            }
        }

        public override string PlainEnglish
        {
            get
            {
                return "THIS NEEDS FILLED IN";
            }
        }

        public override TargetType[] ReturnedTargets
        {
            get
            {
                return new TargetType[] { TargetType.TriggerTarget };
            }
        }
    }
}
