/*
 * Wraps the static Options save, load and revert calls as instance methods on a component.
 */
using UnityEngine;

public class OptionActions : MonoBehaviour
{
	public void Save()
	{
		Solnelix.Options.Options.Save();
	}
	
	public void Load()
	{
		Solnelix.Options.Options.Load();
	}
	
	public void Revert()
	{
		Solnelix.Options.Options.Revert();
	}
}
