/*
 * Base class for dialogue steps. Subclasses override DoCommand as a coroutine and resolve the
 * actors they act on with FindEntityActors, which maps comma-separated names such as "Actor0,
 * Actor2" to entries of the list passed to SetOverrideActors.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class DialogueCommand
{
    #region Properties
    [GameSave]
    public string data = string.Empty;

    [GameSave]
    public List<Entity> spokenEntityActors = new List<Entity>();

    [GameSave]
    public int turnStarted = -1;

    /// <summary>
    /// Stays null until SetOverrideActors is called, and while it is null, FindEntityActors returns
    /// an empty list.
    /// </summary>
    [GameSave]
    private List<Entity> overrideEntityActors;


    /// <summary>
    /// DelayCommand reads IsInterrupted from this pool.
    /// </summary>
    public DialoguePool pool;
    #endregion
    
    #region Invocations
    public virtual IEnumerator DoCommand()
    {
        yield break;
    }

    public List<Entity> FindEntityActors(string _actorname)
    {
        List<Entity> entities = new List<Entity>();

        string[] split = _actorname.Split(',');

        for (int i = 0; i < split.Length; i++)
        {
            // Removing spaces makes "Actor 1" match in the same way as "Actor1".
            string word = split[i].Replace(" ", string.Empty);
            string actorString = "Actor";

            if (overrideEntityActors != null && word.Contains(actorString))
            {
                string number = word.Replace(actorString, string.Empty);

                int index = -1;

                // If the rest of the word does not parse, TryParse sets index to 0, so a bare
                // "Actor" resolves to the first override actor.
                int.TryParse(number, out index);

                // Indices outside the list are skipped; for example, "Actor5" adds nothing when
                // there are three override actors.
                if (index >= 0 && index < overrideEntityActors.Count)
                {
                    entities.Add(overrideEntityActors[index]);
                }
            }
        }
        
        return entities;
    }

    public void SetOverrideActors(List<Entity> _overrideActors)
    {
        // Keeps the caller's list itself, so later changes to that list change which entities the
        // names resolve to.
        this.overrideEntityActors = _overrideActors;
    }
    #endregion
}
