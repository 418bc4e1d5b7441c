/*
 * Works over an XML node tree: GetNode finds a named node at or below a start node, and Fetch
 * turns one node into a DDataRow for the container loaders.
 */
using UnityEngine;
using System;

namespace SynoVio.Table
{
    public class DTable : BaseData
    {
		/// <summary>
		/// Depth-first search that tests the node itself before its children, returning the first
		/// match in document order, or null if nothing matches or node is null.
		/// </summary>
		public System.Xml.XmlNode GetNode(System.Xml.XmlNode node, string name)
        {
            if (node != null && node.Name == name)
            {
                return node;
            }

            if (node != null && node.HasChildNodes)
            {
                System.Xml.XmlNodeList lNode = node.ChildNodes;
                for (int i = 0; i < lNode.Count; i++)
                {
                    System.Xml.XmlNode val = GetNode(lNode[i], name);
                    if (val != null)
                    {
                        return val;
                    }
                }
            }

            return null;
        }
        
        /// <summary>
        /// A null node gives null; a row whose Init fails is released and an
        /// InvalidOperationException is thrown.
        /// </summary>
        public DDataRow Fetch(System.Xml.XmlNode node)
        {
	        if (node != null)
	        {
		        DDataRow row = ScriptableObject.CreateInstance<DDataRow>();
				if(row.Init(node))
					return row;
				row.Release();
		        throw new InvalidOperationException();
	        }
	        return null;
        }
    }
}
