namespace Solnelix
{
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// A collection of extension functions for xml nodes.
    /// </summary>
    public static class XmlDocumentExtensions
    {
        /// <summary>
        /// Gets all child nodes matching name.
        /// </summary>
        /// <returns>All child nodes matching name.</returns>
        /// <param name="_node">The attached node.</param>
        /// <param name="_name">The name to search for.</param>
        public static List<XmlNode> ChildNodesWithName(this XmlNode _node, string _name)
        {
            // Only direct children are checked, not deeper descendants; the match is
            // case-sensitive and an empty list is returned if none match.
            List<XmlNode> nodes = new List<XmlNode>();
            foreach (XmlNode node in _node.ChildNodes)
            {
                if (node.Name == _name)
                {
                    nodes.Add(node);
                }
            }

            return nodes;
        }
    }
}
