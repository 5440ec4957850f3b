using UnityEngine;
using Solnelix;
using Solnelix.Saving;
using Game.Abilities;

/// <summary>
/// A behaviour class for managing game-specific events and features
/// </summary>
[GameSave]
public class GameBehaviour : SolnelixBehaviour
{
	/// <summary>
	/// Used to initialize values before the game starts
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		// Every game behaviour registers with the initialisation manager on Awake, so subclasses
		// must call base.Awake().
		InitialisationManager.Instance.JunkBehaviours.Add(this);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Overrides exist only so subclasses can extend them; each one must still call the base
    /// version.
    /// </summary>
    public override void OnPostLoadFirst()
    {
        base.OnPostLoadFirst();
    }

    public override void OnPostLoad()
    {
        base.OnPostLoad();
    }
}
