/*
 * Reacts to each start-turn event after the first by playing a turn sound, animating three overlay
 * rects through the HandleScreenOverlays singleton and toggling that singleton's buttons. A
 * coroutine can reveal the message letter by letter, and a helper builds random character strings.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CalculatingMovesUI : MonoBehaviour
{
	public GameObject ui;
	public Text text;
	public string message;

	public AudioLibrary AITurnStart;
	public AudioLibrary playerTurnStart;

	/// <summary>
	/// The first start-turn event only clears this flag, so nothing changes on screen for it.
	/// </summary>
	[GameSaveAttribute]
	bool isFirstTurn = true;

	void Start()
	{
		ui.gameObject.SetActive(false);
		GlobalEventsManager.Instance.onStartTurn += OnTurnStart;
	}
	
	public void OnTurnStart(TurnManager.TurnType _turn)
	{
		if (isFirstTurn == true)
		{
			isFirstTurn = false;
			return;
		}
		switch (_turn)
		{
			case TurnManager.TurnType.Alien:
				if (playerTurnStart != null)
					playerTurnStart.PlayClipDirect();

				StartCoroutine(HandleScreenOverlays.Instance.Contract(HandleScreenOverlays.Instance.humanTurnRect));
				StartCoroutine(HandleScreenOverlays.Instance.Contract(HandleScreenOverlays.Instance.humanTurnBackgroundTop));
				StartCoroutine(HandleScreenOverlays.Instance.Contract(HandleScreenOverlays.Instance.humanTurnBackgroundBottom));
				HandleScreenOverlays.Instance.DisplayButtons(true);

				break;
			case TurnManager.TurnType.Human:
				if (AITurnStart != null)
					AITurnStart.PlayClipDirect();
				
				StartCoroutine(HandleScreenOverlays.Instance.Expand(HandleScreenOverlays.Instance.humanTurnRect));
				StartCoroutine(HandleScreenOverlays.Instance.Expand(HandleScreenOverlays.Instance.humanTurnBackgroundTop));
				StartCoroutine(HandleScreenOverlays.Instance.Expand(HandleScreenOverlays.Instance.humanTurnBackgroundBottom));

				HandleScreenOverlays.Instance.DisplayButtons(false);
				text.text = message;

				break;
		}
	}

	/// <summary>
	/// With message "Hi" the label shows "", then "H", then "Hi", 0.05 s apart, and then the loop
	/// ends. The clamp keeps Substring in range, and an empty message stops on the first pass.
	/// </summary>
	IEnumerator CalculatingMoves()
	{
		int normal = (0);

		while (true)
		{
			text.text = message.Substring(0, normal);
			normal++;

			normal = Mathf.Clamp(normal, 0, message.Length);

			if (text.text.Length == message.Length)
			{
				break;
			}
			yield return new WaitForSeconds(0.05f);
		}
	}

	/// <summary>
	/// Random.Range with int bounds excludes the upper one, so every index stays inside chars. Zero
	/// or negative counts return an empty string.
	/// </summary>
	string RandomDigits(int count = 0)
	{
		if (count <= 0)
		{
			return string.Empty;
		}

		string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ123456789!\"£$%^&*()_";
		StringBuilder builder = new StringBuilder();

		for (int i = 0; i < count; i++)
		{
			builder.Append(chars[(Random.Range(0, chars.Length))]);
		}

		return builder.ToString();
	}
}
