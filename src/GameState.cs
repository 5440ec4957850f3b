using UnityEngine;

/// <summary>
/// The idea behind this enum is to define what state the game is in.
/// </summary>
public enum GameState
{
    /// <summary>
    /// Remains state until win or loss conditions are fulfilled.
    /// </summary>
    InProgress,
    /// <summary>
    /// This state displays the win screen, should lock out player interaction.
    /// </summary>
    Victory,
    /// <summary>
    /// This state displays the loss screen, should lock out player interaction.
    /// </summary>
    Loss
}
