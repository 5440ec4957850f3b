/*
 * Inspector attribute that stores a replacement display name for a field.
 */
using UnityEngine;

public class RenameFieldAttribute : PropertyAttribute
{
    public string name = string.Empty;

    public RenameFieldAttribute(string _name)
    {
        name = _name;
    }
}
