/*
 * Holds the variations of one dialogue category and hands out a random one whose restrict tags fit
 * a filter. A unique variation is removed once it is drawn.
 */
using System.Collections.Generic;
using System.Xml;
using Solnelix;

public class DialogueCategory
{
	private List<DialoguePool> dialogueVariations = new List<DialoguePool>();

	public TurnManager.TurnType turnType = TurnManager.TurnType.Human;

	public void AddVariation(string _title, XmlNode _node, TurnManager.TurnType _turnType, string _audioFile)
	{
		DialoguePool dialoguePool = new DialoguePool();
		dialoguePool.turnType = _turnType;
		dialoguePool.dialogueAudio = _audioFile;
		dialoguePool.ParseCommands(_node);
		dialoguePool.DebugCommands();
		this.dialogueVariations.Add(dialoguePool);
	}

	/// <summary>
	/// An empty filter passes only variations without restrict tags, because Allowed needs every
	/// tag group to be found in the filter.
	/// </summary>
	public DialoguePool ConsumeVariation(string _tagFilter = "")
	{
        DialoguePool dialoguePool = this.dialogueVariations.FindAll(x => x.Allowed(_tagFilter)).Rand<DialoguePool>();
        if (dialoguePool != null && dialoguePool.IsUnique)
        {
            this.dialogueVariations.Remove(dialoguePool);
        }
		return dialoguePool;
	}
}
