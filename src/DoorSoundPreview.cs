/*
 * Shows a sound-range preview while the cursor hovers over a door during the alien turn. Hover
 * enter sets the hover flag and tries to build a preview; hover exit clears the flag and destroys
 * any preview it holds. A preview is built only when the door is closed and unlocked, none exists
 * yet, and the selected entity stands on a tile on either side of the door and passes AllowEntity.
 * The soundPreview field holds at most one preview object at a time.
 */
using Solnelix;
using UnityEngine;

public class DoorSoundPreview : MonoBehaviour, IInteractable { 

	private GameObject soundPreview;
	private bool isHovered;
	private Door door;

	void Awake() {
		door = GetComponent<Door>();
	}

	public void OnHoverEnter() {
		isHovered = true;
		TryCreateSoundPreview();
	}

	public void OnHoverExit() {
		isHovered = false;
		TryDestroySoundPreview();
	}

	public void OnClick() { }

	private void TryCreateSoundPreview() {

        bool canComp = door != null && soundPreview == null && isHovered && door.CurrentState == Door.DoorState.Closed && !door.IsLocked && TurnManager.Instance.CurrentTurn == TurnManager.TurnType.Alien;
		if (canComp) {

			GameObject selectable = FindInteractableObjects.Instance.Selectable;
			if(selectable != null) {
				Entity ent = selectable.GetComponent<Entity>();

				if (ent) {
					// Both sides make the same preview call, and the first matching tile returns
					// at once, so each attempt generates at most one preview.
					foreach (GridObject sid in door.sideA) {
						if (ent.CurrentTile.gridObject.position == sid.position && AllowEntity(ent)) {

                            soundPreview = HearingSystem.Instance.GenerateSoundPreview(gameObject, door.DoorMiddle, door.audioRange, HearingSystem.SoundType.Standard, door.soundRangeEnum);

                            return;
						}
					}
					foreach (GridObject sid in door.sideB) {
						if (ent.CurrentTile.gridObject.position == sid.position && AllowEntity(ent)) {
							soundPreview = HearingSystem.Instance.GenerateSoundPreview(gameObject, door.DoorMiddle, door.audioRange, HearingSystem.SoundType.Standard, door.soundRangeEnum);

							return;
						}
					}
				}
			}			
		}
	}

    /// <summary>
    /// Rejects an entity that has an ability or action in use, or whose faction is not among the
    /// door's allowed faction flags.
    /// </summary>
    public bool AllowEntity(Entity _entity) {

        if (_entity.Abilities.AbilityInUse != null)
            return false;

        if (_entity.Actions.ActionInUse != null)
            return false;

        if (!EnumExtensions.HasFlag(door.AllowedFactions, _entity.Faction))
            return false;

        return true;
    }

    private void TryDestroySoundPreview() {
		if (soundPreview != null) {
			Destroy(soundPreview);
			soundPreview = null;
		}
	}
}
