/*
 * Reveals a UI Text's existing string letter by letter. Start hides it. ShowText reactivates it
 * and starts a coroutine that clears the text, then lengthens the visible prefix each interval
 * until it matches the full message.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Solnelix
{
	public class TypewriterText : MonoBehaviour 
	{
		public Text text;
		public float timeBetweenLetters = 0.1f;

		void Start () 
		{
			HideText();
		}
		
		public void ShowText()
		{
			text.gameObject.SetActive(true);
			StartCoroutine(TypeWriter(text, text.text, timeBetweenLetters));
		}
		
		public void HideText()
		{
			text.gameObject.SetActive(false);
		}
		
		private IEnumerator TypeWriter(Text _text, string _message, float _timeBetweenLetters)
		{
			text.text = string.Empty;
			int count = 0;
			while(text.text != _message)
			{
				if(count > 0)
				{
					text.text = _message.Substring(0, count);
				}
				count++;
				
				yield return new WaitForSeconds(_timeBetweenLetters);
			}
		}
	}
}
