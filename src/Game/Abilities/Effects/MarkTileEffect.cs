using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Solnelix;


namespace Game.Abilities.Effects
{
	//Leave it up to the ability to define aoe, etc
	public class MarkTileEffect : AbilityEffect
	{
		/// <summary>
		/// Order only matters where a case reads a type; the code keys tiles by this type and, when
		/// ordering the list, treats Sound as the lowest priority.
		/// </summary>
		public enum InvestigateTypes
		{ Sound, BloodAndCorpses, EnemyPosition }
	
		[UnityEngine.SerializeField]
		private InvestigateTypes typeOfInvestigate = InvestigateTypes.Sound;
	
		[UnityEngine.SerializeField]
		private TargetType investigatingUnit = TargetType.PickTarget;	//People who sense

		/// <summary>
		/// For each tile in the AoE, records it in the investigating unit's tile dictionary and, if
		/// that changed, slots it into investigateTileList ordered by distance from the unit's
		/// current tile.
		/// </summary>
		public override IEnumerator OnActivate(Target _target)
		{
			// Declared outside the loop, so once set it carries over to later tiles even if a
			// later PickTarget or TriggerTarget is null.
			Entity investigatingEntity = null;
			yield return StartCoroutine(base.OnActivate(_target));

			List<GameObject> effectTargets = AoE.Targets(User, _target.targetGO.transform);
			foreach (GameObject go in effectTargets)
			{
				// Every AoE tile gets the same investigator; the switch is resolved again each
				// time but never depends on go.
				switch (investigatingUnit)
				{
					case TargetType.User:
						investigatingEntity = User;
						break;
					case TargetType.Attacker:
						investigatingEntity = User;
						break;
					case TargetType.Defender:
						investigatingEntity = _target.targetGO.GetComponent<Entity>();
						break;
					case TargetType.PickTarget:
						if (this.Ability.PickTarget

 == null)
						{
							break;
						}
						investigatingEntity = Ability.PickTarget.targetGO.GetComponent<Entity>();
						break;
					case TargetType.TriggerTarget:
						if (Ability.TriggerTarget

 == null)
						{
							break;
						}
						investigatingEntity = Ability.TriggerTarget.targetGO.GetComponent<Entity>();
						break;
				}


				//Actual effect code that will go to work over each effect target
				Tile tileToMark = go.GetComponent<Tile>();

                // Dead units, non-tiles and entities without a Unit are skipped, and
                // OnUpdatedInvestigate is not called for them.
                if ((investigatingEntity) && (tileToMark != null) && investigatingEntity.IsAlive && investigatingEntity.Unit)

                {
					bool tileListUpdated = false;

					//First... we need to try and mark this tile and see if it has changed	
                    Dictionary<Tile, InvestigateTypes> investigateTiles = investigatingEntity.Unit.investigateTileDict;
                    List<Entity> newUnitsSeen = new List<Entity>();

                    if (investigateTiles != null)
                    {
                        string bcString = string.Empty;
						switch (typeOfInvestigate)
						{

							case InvestigateTypes.Sound:
							{
								if (investigatingEntity.Unit.highlightSoundTile)
								{                                   
                                    // At most one Sound tile is kept: a new sound removes every
                                    // earlier Sound entry from both the dictionary and the list
                                    // before adding itself.
                                    if (!investigateTiles.ContainsKey(tileToMark))
                                    {
                                        tileListUpdated = true;
                                        // Null keys are also gathered, which purges tiles
                                        // destroyed since they were marked.
                                        if (investigateTiles.ContainsValue(InvestigateTypes.Sound))
                                        {
                                            List<Tile> tilesToReset = new List<Tile>();
                                            
                                            foreach (Tile t in investigateTiles.Keys)
                                            {
                                                if (t != null)
                                                {
                                                    if (investigateTiles[t] == InvestigateTypes.Sound)
                                                    {
                                                        tilesToReset.Add(t);
                                                    }
                                                }
                                                else
                                                {
                                                    tilesToReset.Add(t);
                                                }
                                            }

                                            // Removal happens in a second pass because removing
                                            // keys while enumerating Keys would throw.
                                            foreach(Tile t in tilesToReset)
                                            {
                                                investigateTiles.Remove(t);
                                                investigatingEntity.Unit.investigateTileList.Remove(t);
                                            }
                                            
                                        }
                                        investigateTiles.Add(tileToMark, typeOfInvestigate);

                                    }
								}
								break;
							}

							case InvestigateTypes.BloodAndCorpses:
							{
                                // Only exiled or inactive entities are filtered out; living ones
                                // are ignored below, so only Blood ("Remains" label) and Corpse
                                // count.
                                List<Entity> entitiesSeen = tileToMark.gridObject.GetRelativeGridObjectsWithComponentInParent<Entity>(IntVector2.zero, (Entity x) => { return !x.IsExiled && x.isActiveAndEnabled; });
								if (entitiesSeen != null)
								{
									foreach (Entity e in entitiesSeen)
									{
										if (e.IsAlive == false)
										{
											if (e.HasLabel("Remains"))
											{
												bcString = "Blood";
												// newUnitsSeen collects only remains or corpses this
												// unit has not seen yet; a tile with nothing new is
												// not marked again.
												if (!investigatingEntity.Unit.AllRemainsSeen.Contains(e))
												{
													newUnitsSeen.Add(e);
												}
											}
											else
											{
												bcString = "Corpse";
                                                if (!investigatingEntity.Unit.AllCorpsesSeen.Contains(e))
                                                {
                                                    Debug.Log("New Corpse Added");
                                                    newUnitsSeen.Add(e);
                                                }
											}
										}
									}
                                    //if there were some new entities that were seen by the unit then we'll add this tile to be investigated

                                    if (newUnitsSeen.Count > 0)
                                    {
                                        //if either the unit wants to highlight the blood tile he's seen or the corpse tile he's seen
                                        if ((bcString == "Blood" && investigatingEntity.Unit.highlightBloodTile) ||
                                            (bcString == "Corpse" && investigatingEntity.Unit.highlightCorpseTile))
                                        {
                                            //if the unit hasn't seen this tile to be investigated
                                            if (!investigateTiles.ContainsKey(tileToMark))
                                            {
                                                tileListUpdated = true;
                                                // bcString holds the type of the last dead entity
                                                // found, so a tile with both blood and a corpse is
                                                // judged only by whichever came last.
                                                investigateTiles.Add(tileToMark, typeOfInvestigate);
                                            }
                                            else if (investigateTiles[tileToMark] != typeOfInvestigate)
                                            {
                                                // Re-typing a tile removes it from the list so the
                                                // ordering step below puts it back in a new place.
                                                tileListUpdated = true;
                                                //remove tile from list so it gets re-added in calculated position in list
                                                investigatingEntity.Unit.investigateTileList.Remove(tileToMark);
                                                investigateTiles.Remove(tileToMark);
                                                investigateTiles.Add(tileToMark, typeOfInvestigate);
                                            }

                                        }
                                    }
								}
								break;
							}

							case InvestigateTypes.EnemyPosition:
							{
								// Enemy positions are added once and never replace an existing
								// entry of another type.
								if (!investigateTiles.ContainsKey(tileToMark))
								{
									tileListUpdated = true;
									investigateTiles.Add(tileToMark, typeOfInvestigate);
								}
								break;
							}

							default:
								break;
						}
					}
					//Now.. Update if this tiles was newly marked, marked over a tile of less or equal priority or is the main tile and add it to the unit's list
					if (tileListUpdated)
					{
                        //Don't' forget the first tile in the list. Remember, that needs to get updated too
                        Tile investigateTile = investigatingEntity.Unit.TileToInvestigate;
                        //if the tile is not the investigatingEntitys current tile
                        if (tileToMark != investigatingEntity.CurrentTile)
                        {
                            //if the tile can be investigated then we'll try to see if it can be added to the investigation list
                            if (tileToMark.CanBeInvestigated)
                            {
                                //if there is a next tile to be investigated (in some cases there won't be... example first investigate)
                                if (investigateTile != null)
                                {
                                    //I need to compare the distance between the tiles
                                    //what is the type associated with the other tile already in the list?
                                    InvestigateTypes tileToMarkInvType  = InvestigateTypes.Sound;
                                    // TryGetValue sets the default on a miss, so a tile absent
                                    // from the dictionary reads as Sound.
                                    investigateTiles.TryGetValue(tileToMark, out tileToMarkInvType);
                                    //what is the type associated with the tile at the top of the list?
                                    InvestigateTypes currentInvType = InvestigateTypes.Sound;
                                    investigateTiles.TryGetValue(investigateTile, out currentInvType);

                                    float distFromInvestigatingEntityToTopTile = Vector3.Distance(investigatingEntity.CurrentTile.transform.position, investigateTile.transform.position);
                                    float distFromInvestigatingEntityToMarkedTile = Vector3.Distance(investigatingEntity.CurrentTile.transform.position, tileToMark.transform.position);
                                    //the current markeed tile is closer than tile at the top of the list
                                    //put it to the top of the list
                                    if ((distFromInvestigatingEntityToMarkedTile < distFromInvestigatingEntityToTopTile) || (investigateTiles.ContainsKey(investigateTile) && currentInvType == InvestigateTypes.Sound && tileToMarkInvType != InvestigateTypes.Sound))
                                    {                                       
                                        investigatingEntity.Unit.investigateTileList.Insert(0, tileToMark);
                                    }
                                    //this tile marked is not the closest... go through the list to find where it should be inserted
                                    else 
                                    {                                                                                                     
                                        // Tiles are inserted before the first strictly farther
                                        // one; with equal distance they go after the other tile,
                                        // so the earlier mark stays ahead.
                                        foreach (Tile t in investigatingEntity.Unit.investigateTileList)
                                        {                                          
                                            //this is the distance from investigatingEntity to the tile we're currently on in the list
                                            float distTemp = Vector3.Distance(investigatingEntity.CurrentTile.transform.position, t.transform.position);
                                            //if the distance from the investigatingEntity to the tile we just found is GREATER than the tile we just marked...(i.e. insert first instance where this tile is close)
                                            if (distFromInvestigatingEntityToMarkedTile < distTemp)
                                            {
                                                //Insert this tile at this index
                                                investigatingEntity.Unit.investigateTileList.Insert(investigatingEntity.Unit.investigateTileList.IndexOf(t), tileToMark);
                                                // Each insert is followed by a break, because
                                                // changing the list breaks the foreach enumerator.
                                                break;
                                            }
                                            //if the distances are the same
                                            else if (distFromInvestigatingEntityToMarkedTile == distTemp)
                                            {
                                                //the tile we're adding could be the tile already in the list if we refreshed AoE
                                                if (tileToMark == t)
                                                {
                                                    investigatingEntity.Unit.investigateTileList.Insert(investigatingEntity.Unit.investigateTileList.IndexOf(t), tileToMark);
                                                }
                                                else
                                                {
                                                    //if the distance is the same, count as the tile is farther
                                                    investigatingEntity.Unit.investigateTileList.Insert(investigatingEntity.Unit.investigateTileList.IndexOf(t) + 1, tileToMark);
                                                }
                                                break;
                                            }
                                        }
                                       
                                        // Still not inserted means it is farther than every listed
                                        // tile, so it goes at the end.
                                        if (!investigatingEntity.Unit.investigateTileList.Contains(tileToMark))
                                        {
                                           
                                            investigatingEntity.Unit.investigateTileList.Add(tileToMark);
                                        }

                                    }                                   
                                }
                                //otherwise just add it to the list
                                else
                                {
                                    investigatingEntity.Unit.investigateTileList.Add(tileToMark);
                                }
                            }    
                        }
                        //it is the investigatingEntitys current tile
                        else
                        {
                            // When the marked tile is the unit's own tile, TileToInvestigate is
                            // appended instead, unless it is null or already listed.
                            if (investigateTile != null && !investigatingEntity.Unit.investigateTileList.Contains(investigateTile))
                            {
                                investigatingEntity.Unit.investigateTileList.Add(investigateTile);
                            }
                        }
                    }
                    // Called for every valid investigator even when nothing changed; newUnitsSeen
                    // is empty except for Blood and Corpse.
                    investigatingEntity.Unit.OnUpdatedInvestigate(newUnitsSeen);
                }
            }
		}

		
		#region Plain English
		public override string PlainEnglish
		{
			get
			{
				string plainEnglish = string.Empty;
				plainEnglish += this.DefaultDelayText + " the " + investigatingUnit.ToString() + " will mark " + AoE.PlainEnglish() + ", for investigation";
				return plainEnglish;
			}
		}
		#endregion
	}
}
