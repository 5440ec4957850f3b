/*
 * Serializable data for one unit card: a name, a profile picture and an upgrade tree background
 * sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitCardInfo
{
    public string name;

    public Sprite profilePicture;
    public Sprite upgradeTreeBackground;
}
