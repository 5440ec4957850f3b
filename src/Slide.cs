/*
 * Serializable data for one slide: a sprite and a display time defaulting to -1, drawn in the
 * inspector through AdvancedInspector attributes and read through read-only properties.
 */
using UnityEngine;
using AdvancedInspector;
using System;

[AdvancedInspector.AdvancedInspector(false, false)]
[ExpandableAttribute]
[Serializable]
public class Slide
{
  [Inspect]
  [SerializeField]
  public Sprite slideSprite;
  
  [Inspect]
  [SerializeField]
  float displayTime = -1;

  public Sprite SlideSprite
  {
    get { return slideSprite; }
  }

  public float DisplayTime
  {
    get { return displayTime; }
  }
}
