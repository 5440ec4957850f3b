/*
 * An attribute with one flag for indenting child members.
 */
using System;

namespace Solnelix
{
	public class ShowAsParentAttribute : Attribute
	{
		public bool indent;
		
		public ShowAsParentAttribute(bool _indentChildren = true)
		{
			this.indent = _indentChildren;
		}
	}
}
