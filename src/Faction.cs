using UnityEngine;

/// <summary>
/// An enum that specifies which faction this game object belongs to
/// </summary>
[System.Flags]
public enum Faction
{
    /// <summary>
    /// None has its own bit (1) rather than 0, so an empty mask is not the same as None.
    /// </summary>
    None = 1 << 0,
    Human = 1 << 1,
    Alien = 1 << 2,
    Mirage = 1 << 3,
}
