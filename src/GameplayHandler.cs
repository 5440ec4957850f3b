/*
 * Applies Gameplay/Language changes to LocaliseUtil; on Awake it registers its OptionEvent methods
 * with Options unless a GraphicsHandler singleton sits on another GameObject.
 */
using UnityEngine;

using Solnelix.Options;

public class GameplayHandler : MonoBehaviour
{
	private void Awake()
	{
		GraphicsHandler h = Singleton.GetSingletonOfType<GraphicsHandler>();
		if(h != null)
			if(h.gameObject != gameObject)
				return;

		Options.AddListeners(this, GetType().GetMethods());
	}

	[OptionEvent("Gameplay/Language")]
	public void OnLanguageChange(string _value)
	{
		LocaliseUtil.SetLanguageFromCode(_value);
	}
}
