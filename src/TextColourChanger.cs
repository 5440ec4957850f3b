/*
 * Fades a TextMeshPro label to a new colour over about one second, taking its own text component
 * when none is assigned.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class TextColourChanger : MonoBehaviour
{
	private void Start()
	{
		if (this.textMesh == null)
		{
			this.textMesh = base.GetComponent<TextMeshProUGUI>();
		}
	}

	public void SetColour(Color _colour)
	{
		base.StartCoroutine(this.SetColourCO(_colour));
	}

	public void SetAlpha(float _alpha)
	{
		Color color = this.textMesh.color;
		// _alpha is on a 0–255 scale, so 128 becomes about 0.5; the RGB channels stay as they are.
		Color colour = new Color(color.r, color.g, color.b, _alpha / 255f);
		this.SetColour(colour);
	}

	private IEnumerator SetColourCO(Color _desiredColour)
	{
		Color startingColour = this.textMesh.color;
		float t = 0f;
		while (t < 1f)
		{
			t += Time.deltaTime;
			this.textMesh.color = Color.Lerp(startingColour, _desiredColour, t);
			yield return null;
		}
		yield break;
	}

	private void Update()
	{
	}

	public TextMeshProUGUI textMesh;
}
