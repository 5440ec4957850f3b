using UnityEngine;

/// <summary>
/// Script holds all of the games prefab data.
/// </summary>
public class Prefabs : MonoBehaviour
{
    public GameObject investigateTilePrefab;

    private static Prefabs instance;
    public static Prefabs Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        // The last instance to wake replaces any earlier one; Instance is null before the first
        // Awake.
        instance = this;
    }
}
