/*
 * Schedules game reactions. Callers build a Reaction holding a coroutine and/or a completion
 * check, an owner and priorities, and pass it to AddReaction. AddReaction stamps it with an event
 * index, filters it against queued and running reactions by overwrite priority, and re-sorts the
 * queue. HandleReactions, run as a coroutine, takes the head of the sorted queue and runs each
 * reaction to completion while it sits in the Active list. It stops when the queue empties, the
 * game leaves InProgress, or the head cannot interrupt the running reaction. The Queue and Active
 * lists and the last handled owner are shared state read by sorting, the interruption checks and
 * the events fired around each reaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Solnelix;

/// <summary>
/// A unit of scheduled work: it needs a non-null owner and at least one of reaction or
/// isReactionFinished, or AddReaction or HandleReactions drops it.
/// </summary>
public class Reaction
{
    public string name = string.Empty;

    //add a string to store 'why' this is being added
    public string reactionType = string.Empty;

    /// <summary>
    /// Set by AddReaction to (frame count, rounded x, y, z of the origin point); AllowAddToList
    /// treats reactions with equal indexes as coming from the same event.
    /// </summary>
    public Vector4 eventIndex = Vector4.zero;

    //  Event stuff (called by some class to create a reaction to happen)

    public Action reactionStart;
    /// <summary>
    /// Coroutine run by HandleReactions; it is handed its own Reaction, so it can read owner or
    /// sourcePoint.
    /// </summary>
    public Func<Reaction, IEnumerator> reaction;
    /// <summary>
    /// Polled once per frame after the coroutine ends; the reaction stays in Active until this
    /// returns true.
    /// </summary>
    public Func<bool> isReactionFinished;
    /// <summary>
    /// Required: AddReaction drops reactions without an owner, and HandleReactions drops them if
    /// the owner's GameObject is inactive when their turn comes.
    /// </summary>
    public MonoBehaviour owner;
    /// <summary>
    /// Lower values go first: the queue sorts ascending, and a queued reaction starts over a
    /// running one only when its value is strictly below the running one's.
    /// </summary>
    public int primaryPriority;
    /// <summary>
    /// Tie-breaker within equal primary values; it is moved ahead of distance when the queue head
    /// belongs to the last handled owner.
    /// </summary>
    public int secondaryPriority;
    /// <summary>
    /// Compared only between reactions of the same owner; an entry marked None is never blocked,
    /// never blocks, and is never purged for another reaction.
    /// </summary>
    public OverwritePriority overwritePriority;
    /// <summary>
    /// Optional origin; when null, AddReaction stamps the owner's position instead, but sorting
    /// treats the reaction as infinitely far.
    /// </summary>
    public Vector3? sourcePoint;

    /// <summary>
    /// Returns the owner only when it is a T, otherwise null.
    /// </summary>
    public T OwnerAs<T>() where T : MonoBehaviour
    {
        if (owner == null)
        {
            return null;
        }

        if (owner is T)
        {
            return owner as T;
        }

        return null;
    }

    public void OutputDebug( string _prefix )
    {
        string name = this.name;

        // Unnamed reactions are labelled with the name of the method behind the reaction delegate.
        if (name == string.Empty)
        {
            name = reaction.Method.Name;
        }

        Debug.Log(
            _prefix + "Reaction: " + name +
            "\nOwner: " + owner.ToString() +
            "\nPrimary: " + primaryPriority +
            "\nSecondary: " + secondaryPriority +
            "\n"
                    );
    }
}

/// <summary>
/// One scene instance is reached through Instance; each Awake overwrites the static, and Reset
/// clears it.
/// </summary>
public class Reactions : MonoBehaviour
{
    public delegate IEnumerator HandleReaction(Reaction _reaction);

    private static Reactions instance;

    private bool reactionCausedByCutscene = false;
    public int eventIndex = 0;

    /// <summary>
    /// Owner of the reaction most recently started or finished; SortReactionQueue moves that
    /// owner's entries to the front of their primary-priority group.
    /// </summary>
    private MonoBehaviour lastOwnerCache = null;

    /// <summary>
    /// Re-sorted after every AddReaction and RemoveEntityReactions, so the first entry is the next
    /// to run; sorting replaces this list with a new one.
    /// </summary>
    List<Reaction> queue = new List<Reaction>();
    /// <summary>
    /// Reactions currently running, in start order; the last entry is CurrentReaction, and a
    /// reaction that starts while another runs is appended on top.
    /// </summary>
    List<Reaction> active = new List<Reaction>();

    bool allowReactionAdding = true;
    bool allowReactionHandling = true;

    private void Awake ()
    {
        instance = this;
    }

    // ADD REACTION ==================================================================

    public void AddReaction( Reaction _reaction )
    {
        // Null reactions, reactions arriving while adding is disabled, and ownerless reactions are
        // all dropped without notice.
        if (_reaction == null)
        {
            return;
        }

        if (!allowReactionAdding)
        {
            return;
        }

        if (_reaction.owner == null)
        {
            return;
        }

        Vector3 originPoint = Vector3.zero;

        if (_reaction.sourcePoint.HasValue)
        {
            originPoint = _reaction.sourcePoint.Value;
        }
        else if (_reaction.owner != null)
        {
            originPoint = _reaction.owner.transform.position;
        }

        // Example: on frame 120 with origin (2.4, 0, -3.6) the index is (120, 2, 0, -4), and any
        // reaction stamped on that frame at the same rounded spot gets the same index.
        _reaction.eventIndex = new Vector4( Time.frameCount, Mathf.RoundToInt(originPoint.x), Mathf.RoundToInt(originPoint.y), Mathf.RoundToInt(originPoint.z) );

        bool addToQueue = true;
        bool killQueueDuplicates = false;

        //  CHECK TO SEE IF WE SHOULD ADD TO THE QUEUE:
        //  Step 1: Is there a reaction from the same source happening with higher overwrite priority? If so, ditch what we are trying to add

        if (Queue.Exists(x => !AllowAddToList(_reaction, x)) || 
            Active.Exists(x => !AllowAddToList(_reaction, x)))
        {
            // One blocking entry in either list is enough to drop the new reaction; the duplicate
            // scan below still runs but then has no effect.
            addToQueue = false;
        }

        //  CHECK TO SEE IF WE SHOULD CLEAR OUT EXISTING QUEUE DUPES
        //  Step 1: Look in the Queue for a reaction from the same owner with a higher overwrite priority than our reaction. If there is such a reaction, delete it

        if (Queue.TrueForAll(x => {

            //  If the searched item is the lowest overwrite priority, don't predelete
            if (x.overwritePriority == OverwritePriority.None)
            {
                return true;
            }

            //  If our reaction is the lowest overwrite priority, predelete it
            if (_reaction.overwritePriority == OverwritePriority.None)
            {
                return false;
            }

            //  If the owners match and the searched item is a lesser priority, don't predelete
            if (_reaction.owner == x.owner && _reaction.overwritePriority > x.overwritePriority)
            {
                return true;
            }

            return false;
        }))
        {
            // TrueForAll is true for an empty queue and otherwise only when every queued entry is
            // None or a strictly lower entry of the same owner. For example, with queued entries
            // from owner A (lower) and owner B (not None), adding for A purges nothing.
            killQueueDuplicates = true;
        }

        //  ADD TO THE QUEUE
        if (addToQueue)
        {
            if (killQueueDuplicates)
            {
                // Removes only same-owner entries with a lower overwrite priority that is not None.
                List<Reaction> reactions = Queue.FindAll(x =>
                {
                    return x.owner == _reaction.owner &&
                    x.overwritePriority != OverwritePriority.None &&
                    x.overwritePriority < _reaction.overwritePriority;
                });

                Queue.RemoveAll(x => reactions.Contains(x));
            }

            // Added after the purge list was built, so the new entry itself is never removed.
            AddToReactionQueue(_reaction);
        }
    }

    /// <summary>
    /// Returns false, blocking _reaction, only when _x has the same owner, neither is None, and
    /// _reaction's overwrite priority is lower, or equal but with a different event index. Equal
    /// priorities with the same index pass, so several reactions raised on one frame at one spot
    /// can queue together.
    /// </summary>
    private bool AllowAddToList(Reaction _reaction, Reaction _x)
    {
        if (_x.overwritePriority == OverwritePriority.None)
        {
            return true;
        }

        if (_reaction.overwritePriority == OverwritePriority.None)
        {
            return true;
        }

        if (_reaction.owner == _x.owner)
        {
            if (_reaction.overwritePriority < _x.overwritePriority)
            {
                return false;
            }

            if (_reaction.overwritePriority == _x.overwritePriority && _reaction.eventIndex != _x.eventIndex)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Every insertion re-sorts the whole queue, so the new entry takes its sorted place at once.
    /// </summary>
    private void AddToReactionQueue( Reaction _reaction )
    {
        Queue.Add(_reaction);
        SortReactionQueue();
    }

    /// <summary>
    /// Only queued reactions are removed; one already in Active keeps running. The queue is
    /// re-sorted even when _entity is null.
    /// </summary>
    public void RemoveEntityReactions( Entity _entity )
    {
        if (_entity != null)
        {
            Queue.RemoveAll(x => x.owner == _entity);
        }

        SortReactionQueue();
    }

    // ==========================================================================

    public IEnumerator HandleReactions()
    {
        // Meant to run through StartCoroutine; each reaction's coroutine is started on this
        // component and awaited before the next head is taken. While handling is disabled it ends
        // at once without firing onAllReactionsEnded.
        if (!allowReactionHandling)
        {
            yield break;
        }

        // The loop runs only while the game state is InProgress; leaving that state stops handling
        // after the current reaction.
        while (Queue.Count > 0 && GameStateManager.Instance.CurrentGameState == GameState.InProgress)
        {
            // The head is read without being removed, so the checks below can leave it queued.
            Reaction r = GetNextInQueue();

            if ( Active.Contains (r))
            {
                //this can happen as the prioritys are updated async. basically our logic is proccessing
                //an active reaction, and when it finishes it will remove itself from this queue.
                break;
            }

            // Example: with a primary-2 reaction running, a head of primary 2 or 3 stops this loop
            // and stays queued, while a head of primary 1 starts on top of it.
            if (Active.Count > 0 && r.primaryPriority >= CurrentReaction.primaryPriority)
            {
                break;
            }

            // Removed before validation, so an unusable reaction is discarded rather than blocking
            // the head of the queue.
            Queue.Remove(r);

            bool enableReaction = true;

            // Reactions with neither a coroutine nor a finish check, no owner, or an owner
            // inactive in the hierarchy are dropped without any events.
            if (r == null || (r.reaction == null && r.isReactionFinished == null) || r.owner == null || r.owner.gameObject.activeInHierarchy == false)
            {
                enableReaction = false;
            }

            if (enableReaction)
            {
                // Pushed before the callbacks run, so CurrentReaction and IsReacting already see
                // it during reactionStart and onReactionStart.
                Active.Add(r);

                // Sorts done while this runs place this owner's queued entries first within their
                // primary group.
                lastOwnerCache = r.owner;
                
                //this callback exists to handle when we want to execute something immediately after this reaction is begun 
                if( r.reactionStart != null )
                {
                    r.reactionStart();
                }

                GlobalEventsManager.Instance.onReactionStart.Invoke();

                if (r.reaction != null)
                {
                    // The finish check is polled only after this coroutine has completed.
                    yield return StartCoroutine(r.reaction(r));
                }

                // With no finish check, the reaction ends as soon as its coroutine does.
                while(r.isReactionFinished != null && r.isReactionFinished() == false)
                {
                    yield return null;
                }

                // Recorded again at the end, since a reaction started in the meantime may have
                // replaced it.
                lastOwnerCache = r.owner;
                Active.Remove(r);

                GlobalEventsManager.Instance.onReactionEnd.Invoke();
            }
        }

        // Fired whenever the loop exits, including when it stopped because the head could not
        // interrupt the running reaction or the game left InProgress.
        GlobalEventsManager.Instance.onAllReactionsEnded.Invoke();
    }

    public void RemoveFromReactionQueue(MonoBehaviour _owner)
    {
    }

    public static Reactions Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// True while anything is queued or running, even when handling is disabled.
    /// </summary>
    public bool IsReacting
    {
        get
        {
            return Active.Count > 0 || Queue.Count > 0;
        }
    }

    /// <summary>
    /// False while handling is disabled. With a queued head, it is true when nothing runs or when
    /// the head's primary value is strictly below the running reaction's: running 3 with head 1
    /// gives true, and head 3 gives false.
    /// </summary>
    public bool IsInterupted
    {
        get
        {
            if (!AllowReactionHandling)
            {
                return false;
            }

            // GetNextInQueue gives null when the queue is empty.
            Reaction firstReaction = GetNextInQueue();

            if (firstReaction != null)
            {
                if (CurrentReaction != null)
                {
                    //  If the next reaction in the queue can interupt what we are doing, start it
                    if (CurrentReaction.primaryPriority > firstReaction.primaryPriority)
                    {
                        return true;
                    }

                    return false;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Gives the same answer as IsInterupted.
    /// </summary>
    public bool ShouldHandleReactions
    {
        get
        {
            //read only
            if( IsInterupted )
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// The most recently started reaction still in Active, or null when none runs.
    /// </summary>
    public Reaction CurrentReaction
    {
        get
        {
            if (Active.Count > 0)
            {
                return Active[Active.Count - 1];
            }

            return null;
        }
    }

    public MonoBehaviour CurrentOwner
    {
        get
        {
            if (CurrentReaction != null)
            {
                return CurrentReaction.owner;
            }

            return null;
        }
    }

    /// <summary>
    /// Gates AddReaction; while false, new reactions are dropped, not deferred.
    /// </summary>
    public bool AllowReactionAdding
    {
        get { return allowReactionAdding; }
        set { allowReactionAdding = value; }
    }

    /// <summary>
    /// Gates HandleReactions and IsInterupted; while false the queue can keep growing but nothing
    /// starts.
    /// </summary>
    public bool AllowReactionHandling
    {
        get { return allowReactionHandling; }
        set { allowReactionHandling = value; }
    }

    public Reaction GetNextInQueue()
    {
        // First() gives null on an empty queue.
        return queue.First();
    }

    /// <summary>
    /// Stable ascending sort on these keys in turn: primary priority; the last handled owner first;
    /// secondary priority, but only when the head so far belongs to that owner; distance from
    /// source to owner; the owner's attack actions; turn priority; instance ID; and secondary
    /// priority again. Any reference taken from Queue before the sort no longer tracks the queue.
    /// </summary>
    public void SortReactionQueue()
    {
        if (Queue.Count == 0)
        {
            return;
        }

        IOrderedEnumerable<Reaction> orderedQueue = queue.OrderBy(x => x.primaryPriority);
        
        if (lastOwnerCache != null)
        {
            // Example: two primary-1 reactions owned by A and B with A as last owner give keys -1
            // and 0, so A's runs first regardless of distance.
            orderedQueue = orderedQueue.ThenBy(x => x.owner == lastOwnerCache? -1f : 0f);
        }

        // FirstOrDefault evaluates the ordering built so far; that head decides, for the whole
        // queue, whether secondary priority outranks distance.
        if (orderedQueue.FirstOrDefault() != null && orderedQueue.FirstOrDefault().owner == lastOwnerCache )
        {
            orderedQueue = orderedQueue.ThenBy(x => x.secondaryPriority);
        }

        // A missing source point or owner gives float.MaxValue, placing that reaction after
        // measured ones; sources 3 and 5 units from their owners sort the 3 first.
        orderedQueue = orderedQueue.ThenBy(x => DistanceToReactionSource(x));
        // Null and non-entity owners score -1 on this key and on GetRank.
        orderedQueue = orderedQueue.ThenBy(x => GetAttackActions(x.owner));
        orderedQueue = orderedQueue.ThenBy(x => GetRank(x.owner));
        // When all earlier keys tie, instance IDs fix the order between different owners; null
        // owners get -1.
        orderedQueue = orderedQueue.ThenBy(x => x.owner == null ? -1 : x.owner.GetInstanceID());
        orderedQueue = orderedQueue.ThenBy(x => x.secondaryPriority);

        queue = orderedQueue.ToList();
    }

    private float CurrentOwnerSort ( Reaction _reaction )
    {
        if ( CurrentOwner != null && _reaction.owner == CurrentOwner )
        {
            return -1f;
        }

        return 0f;
    }

    /// <summary>
    /// Entity owners rank by TurnPriority; null and non-entity owners get -1.
    /// </summary>
    private int GetRank ( MonoBehaviour _x )
    {
        if ( _x == null )
        {
            return -1;
        }

        if ( _x is Entity )
        {
            return ( _x as Entity ).TurnPriority;
        }

        return -1;
    }

    //  DISTANCE SORT
    private float DistanceToAlienTile ( MonoBehaviour _x )
    {
        if ( _x == null )
        {
            return float.MaxValue;
        }

        Entity ent = _x as Entity;

        if ( ent != null && ent.Unit != null && ent.Unit.LastAlienTile )
        {
            return Vector3.Distance ( ent.Unit.LastAlienTile.transform.position, ent.transform.position );
        }

        return float.MaxValue;
    }

    //  DISTANCE SORT
    private float DistanceToInvestigateTile ( MonoBehaviour _x )
    {
        if ( _x == null )
        {
            return float.MaxValue;
        }

        Entity ent = _x as Entity;

        if ( ent != null && ent.Unit != null && ent.Unit.TileToInvestigate )
        {
            return Vector3.Distance ( ent.Unit.TileToInvestigate.transform.position, ent.transform.position );
        }

        return float.MaxValue;
    }

    /// <summary>
    /// Measures from the source point to where the owner stands now, not to the position stamped
    /// into eventIndex.
    /// </summary>
    private float DistanceToReactionSource(Reaction _reaction)
    {
        if (_reaction.sourcePoint == null || _reaction.owner == null)
        {
            return float.MaxValue;
        }

        return Vector3.Distance(_reaction.sourcePoint ?? Vector3.zero, _reaction.owner.transform.position);
    }

    /// <summary>
    /// Reads the entity's current attack-action count; null or non-entity owners give -1.
    /// </summary>
    private int GetAttackActions ( MonoBehaviour _monobehaviour )
    {
        if ( _monobehaviour == null )
        {
            return -1;
        }

        Entity entity = _monobehaviour as Entity;

        if( entity != null )
        {
            return entity.AttackActions.Current.Value;
        }

        return -1;
    }

    /// <summary>
    /// Returns the live list, so callers that add or remove entries directly skip the sort.
    /// </summary>
    public List<Reaction> Queue
    {
        get
        {
            return queue;
        }
    }

    public List<Reaction> Active
    {
        get
        {
            return active;
        }
    }

    public bool ReactionCausedByCutscene
    {
        get { return reactionCausedByCutscene; }
        set { reactionCausedByCutscene = value; }
    }

    /// <summary>
    /// Clears the static reference; Instance stays null until another Reactions component runs
    /// Awake.
    /// </summary>
    public static void Reset()
    {
        instance = null;
    }
}
