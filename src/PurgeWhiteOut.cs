/*
 * Singleton that replays a white-out panel by re-activating it with its animation enabled; the
 * instance is only set once Start has run.
 */
using UnityEngine;

public class PurgeWhiteOut : MonoBehaviour
{
	public static PurgeWhiteOut Instance
	{
		get
		{
			return PurgeWhiteOut.instance;
		}
	}

	private void Start()
	{
		PurgeWhiteOut.instance = this;
	}

	public void TurnOnWhiteOutPanel()
	{
		// Deactivating first means the activation below happens again even if the panel was
		// already shown, and the animation is enabled before it.
		this.whiteOutPanel.SetActive(false);
		this.whiteOutAnimation.enabled = true;
		this.whiteOutPanel.SetActive(true);
	}

	private static PurgeWhiteOut instance;

	public GameObject whiteOutPanel;

	public Animation whiteOutAnimation;
}
