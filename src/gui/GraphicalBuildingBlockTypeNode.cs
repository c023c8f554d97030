/*
 * Builds tree nodes for every type in BuildingBlockType.all, grouped under one parent node per
 * type string, and each child node keeps its BuildingBlockType so a selected node leads back to
 * it.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using elrenor.library;

namespace elrenor.gui
{
	class GraphicalBuildingBlockTypeNode : TreeNode
	{
		public BuildingBlockType type;
		public GraphicalBuildingBlockTypeNode(BuildingBlockType t) : base()
		{
			Text = t.name;
			ToolTipText = t.description;
			type = t;
		}
		public static TreeNode[] allAvailable
		{
			get
			{
				List<TreeNode> list = new List<TreeNode>();
				// SortedDictionary keeps the groups in alphabetical order of type string, and each
				// read of allAvailable builds a fresh set of nodes.
				SortedDictionary<string, List<GraphicalBuildingBlockTypeNode>> sorter = new SortedDictionary<string, List<GraphicalBuildingBlockTypeNode>>();

				foreach(BuildingBlockType t in BuildingBlockType.all)
				{
					if(!sorter.ContainsKey(t.type))
						sorter[t.type] = new List<GraphicalBuildingBlockTypeNode>();
					sorter[t.type].Add(new GraphicalBuildingBlockTypeNode(t));
				}
				foreach(string key in sorter.Keys)
				{
					TreeNode node = new TreeNode(key);
					node.Nodes.AddRange(sorter[key].ToArray());
					list.Add(node);
				}
				return list.ToArray();
			}
		}
	}
}
