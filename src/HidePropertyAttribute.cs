using System;

/// <summary>
/// Hide property attribute. When added to a MonoBehaviour it
/// will not be shown in the editor, eventhough it is a public
/// property.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property , AllowMultiple = true)]
public class HidePropertyAttribute : Attribute
{
	/// <summary>
	/// Names one property to hide. AllowMultiple lets a member carry several, one name each.
	/// </summary>
	public string propertyName = string.Empty;
	
	public HidePropertyAttribute( string _propertyName )
	{
		propertyName = _propertyName;
	}
}
