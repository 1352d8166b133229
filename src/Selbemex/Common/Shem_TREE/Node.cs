/*
 * Integer-keyed tree node: each node records its depth in level, its parent, and its children by
 * key, and Dispose tears down the whole subtree below it.
 */
using System;
using System.Collections.Generic;

namespace SelbeMex.Common.Shem_TREE
{
	public class Node : IDisposable
	{
		public int level = 0;
		public Node Parent = null;
		public Dictionary<int, Node> Children = null;
		public int Value = -1;

		public bool hasfive = false;
		public int ikcount = 0;

		public Node()
		{
			level = 0;
			Value = -1;
			hasfive = false;
			Children = new Dictionary<int, Node>();
			Parent = null;


			 
		}
		public Node(int _level, int _Value)
		{
			this.level = _level;
			this.Value = _Value;
			this.hasfive = false;
			Children = new Dictionary<int, Node>();
			Parent = null;
		}
		public Node(int _level, int _Value, Node _Parent)
		{
			this.level = _level;
			this.Value = _Value;
			this.hasfive = false;
			Children = new Dictionary<int, Node>();
			Parent = _Parent;
		}

		/// <summary>
		/// Disposes every child first, then drops the links. Because Children becomes null, a
		/// second call does nothing, and FindNode stops at this node.
		/// </summary>
		public void Dispose()
		{
			if (Children != null) 
				{
				foreach (var _ch in Children.Values) _ch.Dispose();
				Children.Clear();
				Children = null;
				Value = 0;
				Parent = null;
				}
		}
	}
}
