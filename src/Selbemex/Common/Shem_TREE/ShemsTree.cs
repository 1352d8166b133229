/*
 * Builds and queries an integer-keyed tree of Node objects whose root sits at level 0. AddfNode
 * starts a new root and gives it its first level, and AddNode attaches keys under the node reached
 * by a key path. The Find methods walk such a path through FindNode and return the children of the
 * node where it ends. A path like {3, 7} means root child 3, then its child 7, at level 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace SelbeMex.Common.Shem_TREE
{
	public class ShemsTree
	{
		public Node root;
		
		/// <summary>
		/// Replaces any existing root even if adding then fails. A duplicate key throws inside
		/// Dictionary.Add, which leaves the keys added before it in place and makes the method
		/// return false.
		/// </summary>
		public bool AddfNode(List<int> Keys)
		{
			bool ret = true;
			try
				{
					root = new Node(); root.level = 0;
					foreach(var _key in Keys)
					{
						root.Children.Add(_key, new Node(root.level + 1, _key, root));
					}

				}
			catch{ret = false;}
				
				return ret;
		}
		/// <summary>
		/// A null parent gives null, and a node whose Children is null comes back as is. The method
		/// descends only when Level equals Keys.Count; otherwise it returns parent itself. Each
		/// step takes child Keys[step] and stops once that child's level equals Level, so {3, 7}
		/// with Level 2 returns root, 3, 7. A missing key is caught and yields the deepest node
		/// reached.
		/// </summary>
		public Node FindNode(int Level, List<int> Keys, int step, Node parent)
		{

			Node node = parent;
			if (node == null) return node; ;
			if (node.Children == null) return node;
			try
			{

				if(Level == Keys.Count)
				{
					int _step = step;
					int parentkey = -1;
					if(step<Keys.Count)
					{
						parentkey = Keys[step];
						Node _parentNode = node.Children[parentkey];
						if(_parentNode.level==Level)
						{
							return _parentNode;
						}
						return FindNode(Level, Keys, step + 1, _parentNode);
					}
					
				}
				return node;
			}
			catch
			{
				return node;

			}
		}
		/// <summary>
		/// Adding stops silently at the first duplicate key and keeps the earlier ones. If FindNode
		/// gives null, the caught error makes the method return null.
		/// </summary>
		public Node AddNode(List<int> Keys, List<int> fKey, int Level, Node parent)
		{
			Node parentNode = FindNode(Level, fKey, 0, parent); 
			try
				{
					foreach (var _key in Keys)
					{
						parentNode.Children.Add(_key, new Node(parentNode.level + 1, _key, parentNode));
					}

				}
			catch{
				
			}
				
			return parentNode;
		}

		public List<int> FindKeyOnLevelByKey(int Level, List<int> Keys, Node parent)
		{
			Node parentNode = FindNode(Level, Keys, 0, parent);
			if (parentNode == null) return null;
			var res = new List<int>();

			foreach (var _it in parentNode.Children.Values)
			{
				if (_it != null) 
					res.Add(_it.Value);
			}
			return res;
		}
		public List<Node> FindOnLevelByKey(int Level, List<int> Keys, Node parent)
		{
			Node parentNode = FindNode(Level, Keys, 0, parent);
			if (parentNode == null) return null;
			var res = new List<Node>();

			foreach (var _it in parentNode.Children.Values)
			{
				res.Add(_it);
			}
			return res;
		}
		public List<Node> FindByKey(int key)
		{
			int Level = 1;
			List<int> _keys = new List<int>() {key };
			Node parentNode = FindNode( Level, _keys, 0, root);
			if (parentNode == null) return null;
			var res = new List<Node>();

			foreach (var _it in parentNode.Children.Values)
			{
				res.Add(_it);
			}
			return res;
		}
		public List<Node> FindByKey(int key1, int key2)
		{
			int Level = 2;
			List<int> _keys = new List<int>() { key1, key2 };
			Node parentNode = FindNode(Level, _keys, 0, root);
			if (parentNode == null) return null;
			var res = new List<Node>();

			foreach (var _it in parentNode.Children.Values)
			{
				res.Add(_it);
			}
			return res;
		}
		public List<Node> FindByKey(int key1, int key2, int key3)
		{
			int Level = 3;
			List<int> _keys = new List<int>() { key1, key2, key3 };
			Node parentNode = FindNode(Level, _keys, 0, root);
			if (parentNode == null) return null;
			var res = new List<Node>();

			foreach (var _it in parentNode.Children.Values)
			{
				res.Add(_it);
			}
			return res;
		}
	}
}
