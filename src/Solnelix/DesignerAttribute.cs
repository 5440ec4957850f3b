/*
 * Attributes that only store data: DesignerAttribute holds a sort number, and ShowElementAttribute
 * holds an element name and index, all optional.
 */
using UnityEngine;

namespace Solnelix
{
	public class DesignerAttribute : System.Attribute
	{
		public int sort;

		public DesignerAttribute(int _sort = 0)
		{
			sort = _sort;
		}
	}
}

public class ShowElementAttribute : System.Attribute
{
	public int element;
	public string elementName = string.Empty;

	public ShowElementAttribute(string _name = "", int _element = 0)
	{
		elementName = _name;
		element = _element;
	}
}
