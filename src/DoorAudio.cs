using UnityEngine;
using Solnelix;

/// <summary>
/// Holds one audio library per door action; each method plays nothing when its library is unset.
/// </summary>
public class DoorAudio : MonoBehaviour {
	public AudioLibrary openLib;
	public AudioLibrary closeLib;
	public AudioLibrary lockLib;
	public AudioLibrary unlockLib;

	/// <summary>
	/// Play the door open audio clip, at the door's position
	/// </summary>
	public void Open()
	{
		if (openLib != null)
		{
			// Each sound plays at the door's own position unless the overload with a position is
			// used.
			openLib.PlayWithEffects (gameObject.transform.position);
		}
	}

	/// <summary>
	/// Play the door open audio clip, at the passed location
	/// </summary>
	/// <param name="audioPosition">Audio position.</param>
	public void Open(Vector3 audioPosition)
	{
		if (openLib != null)
		{
			openLib.PlayWithEffects (audioPosition);
		}
	}

	/// <summary>
	/// Play the door close audio clip, at the door's position
	/// </summary>
	public void Close()
	{
		if (closeLib != null)
		{
			closeLib.PlayWithEffects (gameObject.transform.position);
		}
	}

	/// <summary>
	/// Play the door close audio clip, at the passed location
	/// </summary>
	/// <param name="audioPosition">Audio position.</param>
	public void Close(Vector3 audioPosition)
	{
		if (closeLib != null)
		{
			closeLib.PlayWithEffects (audioPosition);
		}
	}

	/// <summary>
	/// Play the door lock audio clip, at the door's position
	/// </summary>
	public void Lock()
	{
		if (lockLib != null)
		{
			lockLib.PlayWithEffects (gameObject.transform.position);
		}
	}

	/// <summary>
	/// Play the door lock audio clip, at the passed location
	/// </summary>
	/// <param name="audioPosition">Audio position.</param>
	public void Lock(Vector3 audioPosition)
	{
		if (lockLib != null)
		{
			lockLib.PlayWithEffects (audioPosition);
		}
	}

	/// <summary>
	/// Play the door unlock clip, at the door's position
	/// </summary>
	public void Unlock()
	{
		if (unlockLib != null)
		{
			unlockLib.PlayWithEffects (gameObject.transform.position);
		}
	}

	/// <summary>
	/// Play the door unlock audio clip, at the passed location
	/// </summary>
	/// <param name="audioPosition">Audio position.</param>
	public void Unlock(Vector3 audioPosition)
	{
		if (unlockLib != null)
		{
			unlockLib.PlayWithEffects (audioPosition);
		}
	}
}
