using System;
using System.Collections.Generic;
using UnityEngine;
using Solnelix;

/// <summary>
/// Scene singleton that picks a target for an attacker from the enemies it can see.
/// </summary>
public class AimingSystem : MonoBehaviour 
{
    private static AimingSystem aimingSystem;

	void Awake()
	{
		// The last AimingSystem to wake becomes Instance.
		aimingSystem = this;
	}

    public static AimingSystem Instance
    {
        get
        {
			return aimingSystem;
        }
    }

	/// <summary>
	/// Sorts the given list in place, so the caller's list order changes.
	/// </summary>
	public Entity ChooseBestTarget(Entity _attacker, List<Entity> _tempTargetList) 
	{
        // List.Sort is unstable, so a shuffle makes the choice among fully tied targets random.
        _tempTargetList.Shuffle(); // shuffle the list each time to get any possible random entries
        _tempTargetList.Sort(delegate(Entity x, Entity y)
        {
            return TargetSort(_attacker, x, y);
        });

        // Empty list returns null.
        if (_tempTargetList.Count > 0)
            return _tempTargetList.First();

		return null;
	}

	public Entity ChooseBestTarget(Entity _attacker, bool _inAttackRangeOnly)
	{
		
		List<Entity> currentTargets = new List<Entity>(); // get a set of viable enemies depending on the value of _inAttackRangeOnly
		if(_attacker != null)
		{
			if (_inAttackRangeOnly == false)
			{
				if(_attacker.Vision != null)
					currentTargets = _attacker.Vision.EnemiesInVision; // get all vision-range targets
			}
			else
			{
				if(_attacker.Unit != null)
					currentTargets = _attacker.Unit.AttackableEnemiesInVision; // get all attackable targets
			}

		}

		currentTargets = FilterTargets (_attacker, currentTargets); // perform cleanup operations to eliminate nothingness and anything we shouldn't be shooting at

		return ChooseBestTarget (_attacker, currentTargets);
	}

	private List<Entity> FilterTargets( Entity _attacker, List<Entity> _currentTargets)
	{
		// A copy, so the source lists from Vision or Unit are not changed.
		List<Entity> targets = new List<Entity> (_currentTargets);
		targets.Remove (_attacker);

		targets = CullDeadAndExiled (targets);
		targets = LineOfSightCull (_attacker, targets);
		targets = FilterOutInvalidObjects (_attacker, targets);
		return targets;
	}

    private List<Entity> CullDeadAndExiled(List<Entity> _targets)
    {
        List<Entity> iteratableTemplate = new List<Entity>();
        List<Entity> newList = new List<Entity>();
        foreach(Entity target in _targets) // copies over the null objects for iterating
        {
            newList.Add(target);
            if(target != null)
                iteratableTemplate.Add(target);
        }

        // With no non-null entries, nulls are kept and the list comes back unchanged.
        if(iteratableTemplate.Count > 0)
        {
            iteratableTemplate = iteratableTemplate.FindAll(x => x.IsAlive == true && x.IsExiled == false); // remove dead and exiled


            foreach(Entity target in _targets) 
            {
                if(iteratableTemplate.Contains(target) == false) // remove the dead things from the list
                    newList.Remove(target);
            }
        }

        return newList;
    }

	private List<Entity> LineOfSightCull(Entity _attacker, List<Entity> _templateTargets) // gets rid of things without line of sight to the attacker
	{
        List<Entity> iteratableTemplate = new List<Entity>(); // will not contain nulls
        List<Entity> newList = new List<Entity>(); // template for the new cleaned up list
        foreach(Entity target in _templateTargets)
        {
            newList.Add(target);
            if(target != null)
                iteratableTemplate.Add(target);

            // A null target is dropped before target.gameObject is read.
            if(target == null || IsWithinLOS(target.gameObject, _attacker.gameObject) == false)
                    newList.Remove(target);
        }

        if(iteratableTemplate.Count > 0)
        {       
            // Keeps only enemies that are visible.
            iteratableTemplate.Filter(x => _attacker.IsMyEnemy(x, true) && x.IsVisible); 
            
            foreach(Entity target in _templateTargets) // reset the list back based on the validated results of the line of sight cull
            {
                if(iteratableTemplate.Contains(target) == false)
                    newList.Remove(target);
            }
        }

		return newList;
	}

    private List<Entity> FilterOutInvalidObjects(Entity _attacker, List<Entity> _enemies)
    {
        List<Entity> iteratableTemplate = new List<Entity> (_enemies);
        if (iteratableTemplate.Count > 0) 
        {
            foreach (Entity enemy in _enemies) {
                // Reads the component before the null check, so a null enemy throws here.
                GridObject gridObject = enemy.GetComponent<GridObject>(); // items that aren't units and aren't alive shouldn't be shot at -- removes bullets, debris, etc
                if (enemy != null && _attacker != null && _attacker != null && enemy != null) {
                    // Removes non-units and the attacker itself.
                    if (enemy.Unit == null || enemy == _attacker) {
                        iteratableTemplate.Remove(enemy);
                    }
                }
            }
        }

        return iteratableTemplate;
    }

	private bool IsWithinLOS(GameObject _defenderGO, GameObject _attackingGO) // method to determine line of sight by checking the vision of the unit
	{
		if (_defenderGO != null && _attackingGO != null)
		{
			Entity attacker = _attackingGO.GetComponent<Entity>();
			Entity defender = _defenderGO.GetComponent<Entity>();
			if (attacker != null && defender != null)
			{
				if (attacker.Vision != null)
				{
                    if(attacker.Vision.CanSeeEntity(defender) == true)
                        return true;
				}
			}
		}
		return false;
	}

    /// <summary>
    /// Nearest first; ties in distance go to lower current HP, then to higher max HP.
    /// </summary>
    private int TargetSort(Entity _attacker, Entity _x, Entity _y)
    {
        int compareResult = CompareDistance(_attacker, _x, _y);
        if(compareResult != 0)
            return compareResult;

        if(_x != null && _y != null)
        {
            compareResult = CompareHP(_x, _y);
            if(compareResult != 0)
                return compareResult;

            compareResult = CompareMaxHP(_x, _y);
            if(compareResult != 0)
                return compareResult;
        }

        return compareResult;
    }

    private int CompareDistance(Entity _attacker, Component _x, Component _y)
    {
        Vector3 attackerPos = _attacker.transform.position;
        // Positive when x is farther away, so nearer targets sort first.
        float comparedValue = Vector3.Distance(_x.transform.position, attackerPos) - Vector3.Distance(_y.transform.position, attackerPos);
        // Distances within 0.015 count as equal so the health tie breakers decide; with 5.00 and
        // 5.01, the 0.01 gap is a tie.
        if(comparedValue < -0.015f) // magic number to check for the two distances being very close together
        {
            return -1;
        }
        else if(comparedValue > 0.015f)
        {
            return 1;
        }

        return 0;
    }

    private int CompareHP(Entity _x, Entity _y)
    {
        int comparedValue = _x.Health.Current.Value - _y.Health.Current.Value;

        // Clamped to -1, 0 or 1; for 30 against 70 HP the -40 becomes -1, so the lower HP target
        // comes first.
        return Mathf.Clamp(comparedValue, -1, 1);
    }

    private int CompareMaxHP(Entity _x, Entity _y)
    {
        // Operands reversed, so for max HP 100 against 80 the value is 20 and becomes 1.
        int comparedValue = _y.Health.Max.Value - _x.Health.Max.Value; // reversed for higher priority on lower max HP targets

        return Mathf.Clamp(comparedValue, -1, 1);
    }
}
