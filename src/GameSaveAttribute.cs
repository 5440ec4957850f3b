/*
 * Empty marker attribute that the save components here put on classes and properties.
 */
using System;
using UnityEngine;
using Solnelix;

public class GameSaveAttribute : System.Attribute {}
