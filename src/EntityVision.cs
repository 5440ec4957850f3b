/*
 * Tracks what an entity can see: a cone-shaped set of tiles and the entities standing on them,
 * plus the camera-based cone visuals that draw it. UpdateVision moves the current VisionData into
 * the previous slot and builds a fresh one with CalculateVisionData. It then compares the two
 * entity lists to raise first-enter, enter and exit events, and finally brings the cone visuals
 * back in line. Awake subscribes to world and entity events (tile arrival, doors, range or angle
 * changes, death, exile, alert state) that start these updates. Cones are pooled GameObjects with
 * LOSSource cameras, coloured and depth-ordered by the unit's alert state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Collections;
using LOS;
using Game;
using Game.Abilities;
using Solnelix;
using static Game.Unit;


[RequireComponent(typeof(Entity))]
public class EntityVision : GameBehaviour
{
	[SerializeField, GameSave]
	bool canSee = true;
	/// <summary>
	/// Setting this runs UpdateVision with its default argument of true, so the entity lists and
	/// their events refresh at once.
	/// </summary>
	public bool CanSee {
		get { return canSee;}
		set {
			canSee = value;
			UpdateVision();
		}
	}

	[SerializeField, GameSave]
	Solnelix.FloatWrapper range = new Solnelix.FloatWrapper(7f);
	[SerializeField]
	Solnelix.FloatWrapper angle = new Solnelix.FloatWrapper(90f);
	/// <summary>
	/// Range and Angle raise onValueChanged, which Awake routes to ForceUpdateVision.
	/// </summary>
	public Solnelix.FloatWrapper Range {
		get { return range; }
	}
	public Solnelix.FloatWrapper Angle {
		get { return angle; }
	}
	[SerializeField, GameSave]
	bool revealFog = true;
	/// <summary>
	/// Setting this asks the fog manager to recalculate, passing false.
	/// </summary>
	public bool RevealFog {
		get { return revealFog; }
		set {
			revealFog = value;
			FogOfWarManager.Instance.Recalculate(false);
		}
	}

	/// <summary>
	/// When seeThroughLowWalls is false, CalculateVisionData splits the visible tiles into low and
	/// high lists; both flags also decide the cone cameras' culling mask.
	/// </summary>
	[SerializeField]
	bool seeThroughLowWalls;
	[SerializeField]
	bool seeThroughHighWalls;

	[SerializeField]
	bool showVisionCone;
	[SerializeField]
	bool debugLowVisionTiles;
	[SerializeField]
	bool debugHighVisionTiles;

	bool defaultConeShowState; //the 'default' state of whether or not to show the cone, based on the initial value of showVisionCone

	/// <summary>
	/// UpdateVision copies this reference into oldVisionData before replacing it with a newly built
	/// object, so the two always hold consecutive snapshots.
	/// </summary>
	[GameSave]
	VisionData lastVisionData = new VisionData();
	public VisionData LastVisionData {
		get { return lastVisionData; }
	}

	[GameSave]
	VisionData oldVisionData = new VisionData();
	public VisionData PreviousVisionData {
		get { return oldVisionData; }
	}

	/// <summary>
	/// Saved with the game so onFirstEnterVision fires only once for each entity, even across
	/// loads.
	/// </summary>
	[GameSave]
	List<Entity> entitiesEverInVision = new List<Entity>();


	/// <summary>
	/// Pool of cone objects; they are deactivated and reused, never destroyed here.
	/// </summary>
	List<GameObject> visionCones = new List<GameObject>();
	Entity user;

	[EnumFlags]
	TargetConfig.EffectTargetTypes visionTargets = TargetConfig.EffectTargetTypes.Friend | TargetConfig.EffectTargetTypes.Enemy | TargetConfig.EffectTargetTypes.IsAlive | TargetConfig.EffectTargetTypes.IsDead | TargetConfig.EffectTargetTypes.Tile;
	AoEConfig visionAoE;

	public bool ShowVisionCone {
		get {
			// The raw flag counts only while the user is alive and not invisible, and no cutscene
			// hides cones; a missing CutsceneManager counts as not hiding. The setter redraws the
			// cones.
			return showVisionCone &&
			user != null && user.IsAlive && !user.AniConfig.IsInvisible &&
			(CutsceneManager.Instance == null || CutsceneManager.Instance.Current == null || !CutsceneManager.Instance.CutscenePlaying || !CutsceneManager.Instance.Current.ShouldHideVisionCones) &&
			(CutsceneManager.Instance == null || !CutsceneManager.Instance.KeepVisionConesHidden);
		}
		set { 
			showVisionCone = value;
			UpdateVisionCone();
		}
	}

	protected override void Awake()
	{
		base.Awake();

		// Recorded before anything else can change showVisionCone, because UpdateVision later
		// treats it as the desired cone state.
		defaultConeShowState = showVisionCone;

		user = GetComponent<Entity>();

		visionAoE = new AoEConfig(TargetType.User, visionTargets, AoEConfig.AoEArea.VisionCone, Range.Value, new IntVector2(), Angle.Value, seeThroughLowWalls, seeThroughHighWalls);

		// When an entity that was in the previous snapshot reaches a tile, this reports whether it
		// is still in the latest one (move inside) or has left it (exit). No recalculation happens
		// here.
		GlobalEventsManager.Instance.onEntityReachedTile += (x, y, z) => {
			if(PreviousVisionData.entitiesInVision.Contains(x)){
				if(LastVisionData.entitiesInVision.Contains(x)){ 
					user.Events.onMoveInsideVision.Invoke(x);
				} else {
					user.Events.onExitVision.Invoke(x);
				}
			}
		};
		InitialisationManager.Instance.onUnitInitialise += ForceUpdateVision;
		GlobalEventsManager.Instance.onDoorStateChanged.AddListener(OnDoorOpen);
		range.onValueChanged += (x, y) => { ForceUpdateVision(); };
		angle.onValueChanged += (x, y) => { ForceUpdateVision(); };

		user.Events.onDeathInternal.AddListener(ForceUpdateVision);
		user.Events.onExile.AddListener(ForceUpdateVision);

		// UpdateVision invokes onUpdateVision after every recalculation, so each new result
		// redraws the cone.
		user.Events.onUpdateVision.AddListener(UpdateVisionCone);
		user.Events.onAlertStateChange.AddListener((x, y) => { UpdateVisionCone(); });
		user.Events.onAIStart.AddListener(TurnStartEvent);
	}

	/// <summary>
	/// At the start of the AI's turn, clearing IsDistracted redraws the cone through its setter;
	/// then any tile awaiting investigation and the last alien tile are checked again.
	/// </summary>
	void TurnStartEvent(){
		IsDistracted = false;

		if (user.Unit && user.Unit.TileToInvestigate != null) {
			user.Unit.CheckSpecificTile (user.Unit.TileToInvestigate, true);
		}

		if(user.Unit && user.Unit.LastAlienTile != null) {
			user.Unit.CheckSpecificTile(user.Unit.LastAlienTile, true);
		}
	}

	public override void OnPostLoad()
	{
		base.OnPostLoad();
		// Invoke finds the method by name, so this string must match ForceUpdateVision; the short
		// delay lets the loaded state settle first.
		Invoke("ForceUpdateVision", .01f);

		FogOfWarManager.Instance.DelayedRecalculate();
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		if (!InitialisationManager.Initialising) {
			// Outside initialisation, an entity that already saw a tile this one now occupies gets
			// a forced update; every other living, active entity gets an unforced one.
			UpdateAllVision(x => x.Vision && Enumerable.Count(x.Vision.LastVisionData.allVisionTiles.Intersect(user.CurrentTiles))>0 && x != user);

			GameObject interactableObject = FindInteractableObjects.Instance.Selectable;
			if(interactableObject){
				Entity objectEntity = interactableObject.GetComponent<Entity>();
				if(objectEntity && objectEntity.Commands)
					objectEntity.Commands.UpdateMoveArea();
			}
		}
	}

	public void ForceUpdateVision()
	{
		UpdateVision(true);
	}

	/// <summary>
	/// Updates the vision data associated with this entity. Optionally, can forcefully update vision (for doors, and other cases where the player may be able to see specific elements of the room)
	/// </summary>
	/// <param name="_forceUpdate">True = skip checks and calculate the vision data no matter what.</param>
	public void UpdateVision(bool _forceUpdate = true)
	{
		oldVisionData = lastVisionData;

		// Recalculates when forced, or when the cone is hidden but shown by default, the last data
		// held more than two tiles and at least one of them is visible in the fog.
		if (_forceUpdate || 
			(!ShowVisionCone && defaultConeShowState && lastVisionData.allVisionTiles.Count > 2 && lastVisionData.allVisionTiles.Find(x=>x.TileFOW.FOWState == TileVisibilityState.Visible) != null)
			) {
			lastVisionData = CalculateVisionData();

			if(lastVisionData.entitiesInVision.Count>0){
				foreach(Entity newEnt in lastVisionData.entitiesInVision){
					if(!entitiesEverInVision.Contains(newEnt)){
						user.Events.onFirstEnterVision.Invoke(newEnt);
						entitiesEverInVision.Add(newEnt);
					}
				}
			}

			// Entries are compared with the previous snapshot, so enter events fire only for
			// entities newly in view, and exits only for those that dropped out.
			if(lastVisionData.entitiesInVision.Count>0){
				foreach(Entity newEnt in lastVisionData.entitiesInVision){
					if(!oldVisionData.entitiesInVision.Contains(newEnt)){
						user.Events.onEnterVision.Invoke(newEnt);
						GlobalEventsManager.Instance.onEnterVision.Invoke(user, newEnt);
					}
				}
			}

			foreach(Entity oldEnt in oldVisionData.entitiesInVision){
				if(!lastVisionData.entitiesInVision.Contains(oldEnt)){
					user.Events.onExitVision.Invoke(oldEnt);
				}
			}

			user.Events.onUpdateVision.Invoke();
		}

		// The desired state is defaultConeShowState && CanSee. For example, with a default of true
		// and CanSee false, the cone is switched off. During initialisation the setter always
		// runs.
		if (ShowVisionCone != (defaultConeShowState && CanSee) || InitialisationManager.Initialising)
			ShowVisionCone = defaultConeShowState && CanSee;
	}

	/// <summary>
	/// Raises enter events for an entity already in the last snapshot, without recalculating.
	/// </summary>
	public void UpdateVisionForFactionChange(Entity entity){
		if(CanSeeEntity(entity)){
			user.Events.onEnterVision.Invoke(entity);
			GlobalEventsManager.Instance.onEnterVision.Invoke(user, entity);
		}
	}

	/// <summary>
	/// Returns empty data when the entity cannot see or is dead, and hides the cone in that case.
	/// When cones exist, their parent transform serves as the origin.
	/// </summary>
	private VisionData CalculateVisionData()
	{
		var data = new VisionData();

		if (CanSee && user.IsAlive) {
			Transform attacker = transform;

			if (VisionCones.Count > 0) {
				attacker = VisionCones.First().transform.parent;
			}

			// Forcing this to true makes the target set include tiles behind low walls; they are
			// split into low and high lists below.
			visionAoE.AllowThroughLowWalls = true;
			List<GameObject> targets = visionAoE.Targets(user, attacker);
			data.allVisionTiles = targets.ConvertAll(x => x.GetComponent<Tile>());
			data.allVisionTiles.RemoveAll(x => x == null);

			data.lowVisionTiles.AddRange(data.allVisionTiles);

			// Tiles for which AvoidsWall from the entity's position, with a height of 1.6, returns
			// true are dropped from the high list. Whatever remains is removed from the low list,
			// so each tile ends up in exactly one of the two lists.
			if (!seeThroughLowWalls) {
				data.highVisionTiles.AddRange(new List<Tile> (data.allVisionTiles));
				Vector3 pos = transform.position;
				data.highVisionTiles.RemoveAll(x=>{
					if(AoEConfig.AvoidsWall(x.transform.position, pos, seeThroughLowWalls, seeThroughHighWalls, 1.6f)){
						return true;
					}
					return false;
				});


				data.lowVisionTiles.RemoveAll(x=>data.highVisionTiles.Contains(x));
			}

			Entity ent = null;
			// we cant just add targets to visionTiles in the config, because the electronic trap detects scannables as well
			// if at some point this turns out to be a bad idea, we can add special cases for the electroTraps and Critters
			for (int i = 0; i < targets.Count; i++) {
				ent = targets[i].GetComponent<Entity>();
				if (ent != null &&
					ent != user &&
					ent.IsVisible &&
					!ent.HasLabel("Remains")) {
					if((Enumerable.Count(data.lowVisionTiles.Intersect(ent.CurrentTiles))>0) || (Enumerable.Count(data.highVisionTiles.Intersect(ent.CurrentTiles))>0 && ( !ent.HasLabel("short") || seeThroughLowWalls)))
					{
						data.entitiesInVision.Add(ent);
					}
				}
			}
		}
		else if (ShowVisionCone)
			ShowVisionCone = false;

		return data;
	}

	/// <summary>
	/// Static scratch reference shared by all instances, and reset to null after each use.
	/// </summary>
	private static List<Solnelix.GridObject> workingSet;

	/// <summary>
	/// When a door is opened, if the vision goes through the door then we need to update vision for the room on the other side that has now opened
	/// </summary>
	private void OnDoorOpen(Door _door)
	{
		bool needsUpdate = false;
		// Side A is checked first; side B only if A found nothing. Any tile in low vision, or the
		// user's own tile, triggers a forced update and a delayed fog recalculation.
		workingSet = _door.sideA;
		for (int i = 0; i < workingSet.Count; i++) {
			if (LastVisionData.lowVisionTiles.Contains(workingSet[i].tile) || (user.CurrentTile==workingSet[i].tile) )
			{
				needsUpdate = true;
				break;
			}
		}
		if(!needsUpdate) {
			workingSet = _door.sideB;
			for (int i = 0; i < workingSet.Count; i++) {
				if (LastVisionData.lowVisionTiles.Contains(workingSet[i].tile) || (user.CurrentTile==workingSet[i].tile))
				{
					needsUpdate = true;
					break;
				}
			}
		}

		if (needsUpdate) {
			UpdateVision(true);
			FogOfWarManager.Instance.DelayedRecalculate();
		}
		workingSet = null;
	}


	public void UpdateVisionCone()
	{
		// Every pooled cone is switched off first, and only the cones still needed are switched
		// back on.
		visionCones.ForEach(x => x.SetActive(false));

		if (ShowVisionCone)
		{
			LayerMask visionMask = new LayerMask();

			// The "Vision" layer is added only when neither wall type can be seen through.
			// Otherwise the mask stays 0 and no high-vision cone is made.
			if (!seeThroughHighWalls && !seeThroughLowWalls)
				visionMask = visionMask.Show("Vision");

			Color lowVisionColor = AlertState2Color(true);
			Color highVisionColor = AlertState2Color(false);
			
			// A colour with zero alpha means no cone for that layer.
			if (lowVisionColor.a > 0)
				GenerateVisionConeCams(false, Angle.Value, Range.Value, AlertState2CamDepth(true), visionMask, lowVisionColor, 0.25f);

			if (highVisionColor.a > 0 && visionMask != 0)
				GenerateVisionConeCams(true, Angle.Value, Range.Value, AlertState2CamDepth(false), visionMask, highVisionColor, 0.25f);
		}
	}

	private GameObject GetUnusedVisionCone()
	{
		// Returns the first inactive cone, or else creates one under the "VisionCones" child.
		// Callers must activate it straight away, or the next call returns the same object.
		for (int i = 0; i < visionCones.Count; i++) {
			if (!visionCones[i].gameObject.activeSelf)
				return visionCones[i];
		}

		GameObject visionCone = Instantiate(DefaultPrefabs.Instance.visionCone);
		visionCone.transform.Reset(transform.FindChildOrCreate("VisionCones"));
		visionCone.name = "VisionCone" + visionCones.Count;
		visionCones.Add(visionCone);

		return visionCone;
	}

	void GenerateVisionConeCams(bool _isHighVision, float _angle, float _range, float _depth, LayerMask _mask, Color _color, float _height)
	{
		// Uses 1 camera up to 120 degrees, 2 up to 240 and 3 beyond, splitting the angle evenly.
		// For example, at 180 degrees each camera gets 90, and the rotations are -90+45 = -45 and
		// -90+45+90 = 45.
		int visionConeCount = 1;
		if (Angle.Value > 120)
			visionConeCount++;
		if (Angle.Value > 240)
			visionConeCount++;

		for (int i = 0; i < visionConeCount; i++)
		{
			GameObject newVisionCone = GetUnusedVisionCone();
			newVisionCone.SetActive(true);

			// Access LOS source component
			var source = newVisionCone.GetComponent<LOSSource>();

			if (source != null)
			{
				source.name = (_isHighVision) ? "highVision" + i : "lowVision" + i;
				source.SourceCamera.farClipPlane = _range;
				source.SourceCamera.fieldOfView = _angle / visionConeCount;
				source.IsHighVisionSource = _isHighVision;
				source.SourceCamera.depth = _depth;
				source.SourceCamera.cullingMask = _mask;
				source.transform.localPosition = Vector3.up * _height;
				source.MaskColor = _color;
				source.MaskIntensity = (_isHighVision) ? .5f : .6f;
				newVisionCone.transform.localRotation = Quaternion.AngleAxis(-_angle / 2 + source.SourceCamera.fieldOfView / 2 + source.SourceCamera.fieldOfView * i, Vector3.up);
			}
		}
	}

	/// <summary>
	/// Counts tiles in both the low and the high lists.
	/// </summary>
	public bool CanSeeTile(Tile _tile)
	{
		return LastVisionData.allVisionTiles.Contains (_tile);
	}

	public bool CanSeeEntity(Entity _ent)
	{
		return _ent && LastVisionData.entitiesInVision.Contains (_ent);
	}

	public void EnableVision(bool _calcVision = true)
	{
		// Sets the field directly and bypasses the CanSee setter, so only _calcVision decides
		// whether vision is recalculated.
		canSee = true;
		for (int i = 0; i < visionCones.Count; i++) {
			var los = visionCones[i].GetComponent<LOSSource>();
			if (los != null) {
				los.enabled = true;
			}
		}
		if (_calcVision)
			UpdateVision (true);
	}

	public void DisableVision(bool _calcVision = true)
	{
		canSee = false;
		for (int i = 0; i < visionCones.Count; i++) {
			var los = visionCones[i].GetComponent<LOSSource>();
			if (los != null) {
				los.enabled = false;
			}
		}
		if (_calcVision)
			UpdateVision (true);
	}

	/// <summary>
	/// Gets the color of the vision cone, based on the alert state of the unit
	/// </summary>
	Color AlertState2Color(bool _low)
	{
		// A calm but distracted unit uses the suspicious colours. Having no Unit, or any other
		// state, gives magenta.
		if (user.Unit != null) {
			switch (user.Unit.alertState) {
				case AlertState.Calm:
					if (!IsDistracted)
						return (_low) ? VisionConeRendering.Instance.lowVisCalmColour : VisionConeRendering.Instance.calmColour;
					return (_low) ? VisionConeRendering.Instance.lowVisSuspiciousColour : VisionConeRendering.Instance.suspiciousColour;
				case AlertState.Suspicious:
					return (_low) ? VisionConeRendering.Instance.lowVisSuspiciousColour : VisionConeRendering.Instance.suspiciousColour;
				case AlertState.Alert:
					return (_low) ? VisionConeRendering.Instance.lowVisAlertColor : VisionConeRendering.Instance.alertColor;
			}
		}

		return Color.magenta;
	}

	float AlertState2CamDepth(bool _low)
	{
		// Low cones start at -0.5 and high ones at -1; Suspicious adds 1 and Alert adds 2. For
		// Alert that gives 1.5 for low and 1 for high.
		float dist = (_low) ? -.5f : -1;
		if (user.Unit != null) {
			switch (user.Unit.alertState) {
			case AlertState.Calm:
				break;
			case AlertState.Suspicious:
				dist++;
				break;
			case AlertState.Alert:
				dist = dist + 2;
				break;
			}
		}
		return dist;
	}

	public List<GameObject> VisionCones {
		get { return visionCones; }
	}

	public List<Entity> EnemiesInVision
	{
		get { 
			if (LastVisionData != null) {
				// Returns a filtered copy, so callers cannot change the snapshot through it.
				return new List<Entity>(LastVisionData.entitiesInVision).FindAll(x=> x.IsAlive && user.IsMyEnemy(x, true) && !x.HasLabel("Remains")); 
			}
			return new List<Entity>();
		}
	}

	public bool IsUnobstructed(Vector3 _myPosition, Entity _defender, Vector3 _defenderPosition, float _range)
	{
		// Low walls count as see-through when this entity sees through them, when the defender is
		// null, or when it lacks the "Short" label. High walls never do.
		return AoEConfig.AvoidsWall (_myPosition, _defenderPosition, seeThroughLowWalls || (_defender != null && !_defender.HasLabel("Short")) || (_defender == null), false, _range);
	}

	public static bool AssimilatedAlertTest(Entity _observer, Entity _observed)
	{
		// Returns false only when the observed entity is "assimilated" and the observer has a Unit
		// that is not on Alert.
		if (!_observed.HasLabel("assimilated"))
			return true;
		if (_observer.Unit == null)
			return true;
		if (_observer.Unit.alertState == AlertState.Alert)
			return true;
		return false;
	}

	[GameSave]
	bool isDistracted = false;
	public bool IsDistracted {
		get { return isDistracted; }
		set { 
			// The cone colour depends on this flag, so the setter redraws the cone.
			isDistracted = value;
			UpdateVisionCone();
		}
	}

	/// <summary>
	/// The predicate chooses, for each entity, whether its update is forced. Dead entities,
	/// inactive ones and those without vision are skipped.
	/// </summary>
	public static void UpdateAllVision(Predicate<Entity> _forceUpdate)
	{
		Entity ent;
		for (int i = 0; i < LifeformManager.Instance.allEntities.Count; i++) {
			ent = LifeformManager.Instance.allEntities[i];
			if (ent != null && ent.IsAlive && ent.Vision != null && ent.gameObject.activeInHierarchy) {
				ent.Vision.UpdateVision (_forceUpdate.Invoke (ent));
			}
		}
	}

	public void FlickerVision(float _flickerTime = 1f)
	{
		StartCoroutine(Co_FlickerVision(_flickerTime));
	}

	/// <summary>
	/// Toggles ShowVisionCone at random gaps of 0.1 to 0.3 seconds until the time runs out, then
	/// restores the starting value.
	/// </summary>
	IEnumerator Co_FlickerVision(float _flickerTime)
	{
		bool startingValue = ShowVisionCone;
		bool currentValue = ShowVisionCone;
		float t = 0;
		float timeBeforeNextFlicker = 0;

		while (t < _flickerTime) {
			t+=Time.deltaTime;
			timeBeforeNextFlicker -= Time.deltaTime;
			if (timeBeforeNextFlicker < 0) {
				// The global random state is saved and restored, so seeding it from the time does
				// not disturb other users of UnityEngine.Random.
				var state = UnityEngine.Random.state;
				UnityEngine.Random.InitState((int)(UnityEngine.Time.time*1000f));
				timeBeforeNextFlicker = UnityEngine.Random.Range (0.1f, .3f);
				UnityEngine.Random.state = state;
				currentValue = !currentValue;
				ShowVisionCone = currentValue;
			}
			yield return null;
		}
		ShowVisionCone = startingValue;
	}
}
