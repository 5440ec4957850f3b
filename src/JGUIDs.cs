using System;
using System.Collections.Generic;

/// <summary>
/// IDs are a prefix plus Guid.NewGuid text, e.g. "Unit_" followed by 36 characters.
/// </summary>
public class JGUIDs
{
    /// <summary>
    /// The shared set is never filled here; callers add IDs they use, or nothing is rejected.
    /// </summary>
    static HashSet<string> usedGUIDs = new HashSet<string>();

    /// <summary>
    /// Creates a new GUID.
    /// </summary>
    /// <param name="_prefix">Prefix added to the GUID.</param>
    /// <param name="_retryAttempts">
    /// How many times can the GUID-generation be restarted if incorrectly generated.
    /// </param>
    /// <returns>Returns a new GUID that is not contained in the "usedGUIDs"-HashSet.</returns>
    public static string GetNewGUID(string _prefix, int _retryAttempts = 50)
    {
        if (usedGUIDs == null)
            usedGUIDs = new HashSet<string>();

        return GetNewGUID(_prefix, usedGUIDs, _retryAttempts);
    }

    public static string GetNewGUID(string _prefix, HashSet<string> _current, int _retryAttempts = 50)
    {
        return GetNewGUID(_prefix, (x) => _current.Contains(x), _retryAttempts);
    }

    public static string GetNewGUID(string _prefix, Predicate<string> _exists, int _retryAttempts = 50)
    {
        // With zero or fewer retries the loop never runs and an empty string is returned.
        for (int i = 0; i < _retryAttempts; i++)
        {
            string g = _prefix + Guid.NewGuid().ToString();
            // A null predicate accepts the first generated ID.
            if (_exists == null || !_exists(g))
                return g;
        }

        UnityEngine.Debug.LogError("Failed to generate GUID");
        // Callers must handle an empty result after all retries collide.
        return string.Empty;
    }

    public static void Reset()
    {
        usedGUIDs = new HashSet<string>();
    }
}
