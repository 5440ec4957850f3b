/*
 * Has an entity say a list of messages in order, one per SayNextMessage call, wrapping back to the
 * first when loopMessages is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnitMessageList : MonoBehaviour
{
	[SerializeField]
	private Entity entity;

	public bool loopMessages;

	[GameSaveAttribute]
	private int currentIndex;

	public string restrictTags = string.Empty;

	public List<string> messages = new List<string>();

	public bool overwriteOtherRestrictTags = true;

	private void Start()
	{
		this.currentIndex = 0;
		if (this.entity != null && this.entity.UI != null && this.overwriteOtherRestrictTags)
		{
			this.entity.UI.AddOtherRestricts = false;
		}
	}

	public void SayNextMessage()
	{
		if (this.entity && this.entity.IsAlive && this.currentIndex < this.messages.Count)
		{
			string str = this.messages[this.currentIndex];
			if (str != null && this.entity.UI != null)
			{
				this.entity.UI.SayMessage(str, this.restrictTags, 100, true);
			}
			this.currentIndex++;
			// Without looping, the index stays at Count and later calls say nothing. A null entry
			// is skipped but still uses up its slot.
			if (this.currentIndex >= this.messages.Count && this.loopMessages)
			{
				this.currentIndex = 0;
			}
		}
	}
}
