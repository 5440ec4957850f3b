/*
 * Marker attribute with no data; a plain Attribute rather than a PropertyAttribute.
 */
using System;
using UnityEngine;


public class UDictionaryDrawerAttribute : Attribute
{
    public UDictionaryDrawerAttribute()
    {

    }
}
