/*
 * Makes an entity speak short lines when events fire: spotting a live enemy alien, seeing an alien
 * or human corpse, an enemy alien stopping close by but unseen, or being dead at the start of the
 * alien turn. Each handler unsubscribes once its line has started, so each line is tried until it
 * first succeeds. Every request passes AllowSpeech for state checks and a random chance, then
 * SayCo waits, rechecks and speaks. A static countdown shared by every speaker, lowered once per
 * turn, stops lines firing back to back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game;

namespace Game
{
    [RequireComponent(typeof(UIInfo))]
    public class EntitySpeech : MonoBehaviour
    {
        Entity user;

        public string alienSpotted = "AlienSpotted";
        public string alienNearby = "NearbyAlien";
        public string foundCorpse = "FoundCorpse";
        public string dying = "Dying";

        /// <summary>
        /// Shared by all instances. It is set when a line is spoken and blocks all speech while
        /// above zero.
        /// </summary>
        static int speakCountdown = 0;
        static int lastTurn = 0;

        void Awake()
        {
            user = GetComponent<Entity>();
        }

        void Start()
        {
            GlobalEventsManager.Instance.onStartTurn += OnStartTurn;
            GlobalEventsManager.Instance.onStartTurn += OnDying;

            user.Events.onEnterVision.AddListener(OnEnterVisionSpotAlien);
            user.Events.onEnterVision.AddListener(OnEnterVisionSpotAlienCorpse);
            user.Events.onEnterVision.AddListener(OnEnterVisionSpotHumanCorpse);

            // An empty nearby-line name skips the movement subscription entirely.
            if (alienNearby != string.Empty)
            {
                GlobalEventsManager.Instance.onEntityReachedTile += OnOtherMoved;
            }
        }

        void OnStartTurn(TurnManager.TurnType _turnType)
        {
            // With three speakers, the first to handle turn 4 lowers the countdown and records 4.
            // The others find 4 already recorded and skip.
            if (lastTurn != TurnManager.Instance.TurnsPassed)
            {
                lastTurn = TurnManager.Instance.TurnsPassed;
                speakCountdown--;
            }
        }

        void OnDying(TurnManager.TurnType _turnType)
        {
            if (_turnType != TurnManager.TurnType.Alien)
                return;

            // A float from Random.Range selects the overload that takes the delay before the
            // chance. The line is delayed 7 to 10 seconds and has a trigger chance of 15.
            if (!user.IsAlive && !user.IsExiled && TrySay(dying, UnityEngine.Random.Range(7f,10f), 15))
                GlobalEventsManager.Instance.onStartTurn -= OnDying;
        }

        private void OnEnterVisionSpotAlien(Entity _spottedUnit)
        {
            if (_spottedUnit == null)
                return;

            if (_spottedUnit.Faction != Faction.Alien)
                return;

            if (!user.IsMyEnemy(_spottedUnit))
                return;

            if (!_spottedUnit.IsAlive)
                return;

            if (_spottedUnit.IsExiled)
                return;

            if (TrySay(alienSpotted, 50))
                user.Events.onEnterVision.RemoveListener(OnEnterVisionSpotAlien);
        }

        private void OnEnterVisionSpotAlienCorpse(Entity _spottedUnit)
        {
            if (_spottedUnit.Faction != Faction.Alien)
                return;

            if (_spottedUnit.IsAlive)
                return;

            if (_spottedUnit.IsExiled)
                return;

            if (TrySay(foundCorpse, 20, "alienCorpse"))
                user.Events.onEnterVision.RemoveListener(OnEnterVisionSpotAlienCorpse);
        }

        private void OnEnterVisionSpotHumanCorpse(Entity _spottedUnit)
        {
            if (_spottedUnit == null)
                return;

            if (_spottedUnit.Faction != Faction.Human)
                return;

            if (_spottedUnit.IsAlive)
                return;

            if (_spottedUnit.IsExiled)
                return;

            if (TrySay(foundCorpse, 20, "humanCorpse"))
                user.Events.onEnterVision.RemoveListener(OnEnterVisionSpotHumanCorpse);
        }

        private void OnOtherMoved(Entity _entity, Tile _from, Tile _to)
        {
            if (_entity == null)
                return;

            if (_entity.Faction != Faction.Alien)
                return;

            if (!user.IsMyEnemy(_entity))
                return;

            if (user == null)
                return;

            if (!user.IsAlive)
                return;

            if (user.Unit == null)
                return;

            if (user.Unit.IsAnActor)
                return;

            // The line fires only for an enemy alien that stopped within 1.6 units and is absent
            // from the last vision result, yet has an unobstructed line within vision range. The
            // speaker must be a living non-actor unit.
            if (Vector3.Distance(this.transform.position, _to.transform.position) >= 1.6f)
                return;

            if (user.Vision.LastVisionData.entitiesInVision.Contains(_entity))
                return;

            if (!user.Vision.IsUnobstructed(user.transform.position, _entity, _entity.transform.position, user.Vision.Range.Value))
                return;

            if (TrySay(alienNearby, 100, string.Empty))
                GlobalEventsManager.Instance.onEntityReachedTile -= OnOtherMoved;
        }
        
        bool AllowSpeech(string _dialogueName, int _chanceToTrigger)
        {
            if (_dialogueName == string.Empty)
                return false;

            if (!this.gameObject.activeSelf)
                return false;

            if (!base.enabled)
                return false;

            if (InitialisationManager.Initialising)
                return false;

            if (user == null)
                return false;

            if (user.IsExiled)
                return false;

            if (!user.IsRendererVisible)
                return false;

            if (speakCountdown > 0)
                return false;

            // Range(0, 101) yields 0 to 100. A chance of 50 passes on 51 of 101 rolls, 100 always
            // passes, and 0 passes only on a roll of 0.
            if (UnityEngine.Random.Range(0, 101) > _chanceToTrigger)
                return false;

            return true;
        }

        bool TrySay(string _dialogueName, float _delay, int _triggerChance)
        {
            return TrySay(_dialogueName, _triggerChance, string.Empty, _delay);
        }

        bool TrySay(string _dialogueName, int _triggerChance, string _restrictTags = "", float _delay = 0)
        {
            if (!AllowSpeech(_dialogueName, _triggerChance))
                return false;

            StartCoroutine(SayCo(_dialogueName, _restrictTags, _delay));
            // Returns true once speech has started, so callers can unsubscribe.
            return true;
        }

        IEnumerator SayCo(string _dialogue, string _restrictTags, float _delay)
        {
            // After the delay and one more frame, the state checks run again with a certain
            // chance. A speaker that went off screen, was exiled or was beaten by another line
            // stays quiet, and the caller has already unsubscribed either way.
            yield return new WaitForSeconds(_delay);
            yield return null;
            
            if (!AllowSpeech(_dialogue, 100))
                yield break;

            // Setting the shared countdown silences every speaker until later turns lower it back
            // to zero.
            speakCountdown = Random.Range(5, 5);
            user.UI.SayMessage(_dialogue, _restrictTags, 100, false);
        }
    }
}
