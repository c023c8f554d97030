using System;
using elrenor.library;
using System.Xml;
using System.Collections.Generic;

using elrenor;

namespace elrenor.sitestructure
{
	/// <summary>
	/// A page backed by an XML node; _admittedRoles holds the roles granted at this node.
	/// </summary>
	public class SiteNode : EntityWithProperties
	{
		protected string _name;
		protected XmlNode _node;
		protected SiteDirectoryNode _parent;
		protected List<string> _admittedRoles;

		public SiteNode(string name, XmlNode node)
		{
			_name = name;
			_node = node;
			_admittedRoles = new List<string>();
			_parent = null;
		}

		/// <summary>
		/// The name is made unique within parent; the XML node is not changed.
		/// </summary>
		public SiteNode(string name, XmlNode node, SiteDirectoryNode parent)
		{
			_name = parent.uniquifyName(name);
			_node = node;
			_admittedRoles = new List<string>();
			_parent = parent;
		}

		public XmlNode node
		{
			get { return _node; }
		}
		public SiteDirectoryNode parent
		{
			get { return _parent; }
		}

		public override string name
		{
			get { return _name; }
			set 
			{
				// Spaces become underscores, and the XML name attribute is written before
				// uniquifying. The attribute must already exist.
				string nn = value.Replace(' ', '_');
				_node.Attributes["name"].Value=nn;
				// only set the name if you are also in a directory
				// else it is your duty to ensure uniqeness
				if(_parent != null)
					nn = _parent.uniquifyName(nn);
				_name = nn;
			}
		}
		public virtual string content
		{
			get { return _node.InnerText; }
			set { _node.InnerText = value; }
		}

		public virtual List<string[]> allProperties
		{
			get
			{
				List<string[]> list = new List<string[]> ( new string[][]{
					new string[]{ "(Type)", typeName},
					new string[]{ "name", this._name},
					new string[]{ "path", this.path} } );
				// Directories and blocks expose no content row.
				if(!(this is SiteDirectoryNode) && !(this is SiteBlockNode))
				{
					list.Add(new string[]{"content",this.content});
				}
				return list;
			}
		}

		internal virtual bool isPropertyReadOnly(string p)
		{
			return p == "path" || p == "(Type)";
		}

		// normal pages 
		public virtual string typeName { get { return "Page"; } }

		public void delete()
		{
			// Needs a parent; calling this on a node without one throws NullReferenceException.
			_parent.removeNode(this);
		}

		public virtual string path { 
			// Each level appends "/" and its name, so page p in folder f gives the parent's path
			// plus "/f/p".
			get {return _parent.path + "/" + _name; }
		}
		// checks if this node is accessible by that role
		// result is consistent with the security constraints
		public virtual bool accessibleTo(string role)
		{
			// A role has access only if every ancestor admits it and this node lists it.
			return (_parent == null || _parent.accessibleTo(role)) && _admittedRoles.Contains(role);
		}
		// sets this node to be accesible/non-accessible in such a way that the result is consistent
		// with the security constraints
		public virtual void toggleAccessibleTo(string role)
		{
			// When an ancestor denies the role, the chain is opened upward and the role is granted
			// here without ever being removed. Otherwise the grant flips.
			if(_parent != null && !_parent.accessibleTo(role))
			{
				// recursively open entire chain if needed
				_parent.toggleAccessibleTo(role);
				if(!_admittedRoles.Contains(role))
					_admittedRoles.Add(role);
			}
			else
			{
				if(_admittedRoles.Contains(role))
					_admittedRoles.Remove(role);
				else
					_admittedRoles.Add(role);
			}
		}

		public virtual void initSecurity(SiteSecurityNode secNode)
		{
			_admittedRoles = secNode.allAdmittedRoles(this.path, false);
		}
		// this updates the node andall its children to match the given admission roles
		// it only changes what needs to be changed on the dom tree
		public virtual void rebuildSecurity(SiteSecurityNode secNode, List<string> admRoles)
		{
			// when we reach the leaves of a tree, it's time to build a security constraint
			// but only when different from the parent roles
			bool diff = false;
			// With admRoles [admin, user] and _admittedRoles [admin], diff is set and a constraint
			// for [admin] is added at this path.
			List<string> newRoles = new List<string>();
			foreach(string r in admRoles)
			{
				// check if changed
				if(!_admittedRoles.Contains(r))
				{
					// found one new role, we're deviating from parent security constraints
					diff = true;
				}
				else
				{
					// do not create a new teritory, use the parent constraint
					newRoles.Add(r);
				}
			}
			if(diff)
				secNode.addConstraint(this.path, newRoles);
		}
		public override string getRelativePathTo (string p)
		{
			SiteDirectoryNode n;
			if(this is SiteDirectoryNode)
				n = (SiteDirectoryNode)this;
			else
				n = _parent;

			// The root strips the leading character of p. From a page in /a/b, "/x" gives
			// "../../x".
			if(n is SiteRootNode)
				return p.Remove(0,1);
			return "../"+n._parent.getRelativePathTo(p);
		}

		/// <summary>
		/// name, path and content are computed; other keys come from properties or give null.
		/// </summary>
		public override string getProperty(string p)
		{
			if(p == "name")
				return this._name;
			if(p == "path")
				return path;
			if(p == "content")
				return _node.InnerText;
			if(properties.ContainsKey(p))
				return properties[p];
			return null;
		}
	}
}
