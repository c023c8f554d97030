/*
 * Holds a site's security settings: the login method, users, declared roles and security
 * constraints, each kept in step with its XML element. allAdmittedRoles narrows all declared roles
 * by every constraint covering a path. rescan deletes all constraints and rebuilds them by walking
 * the site tree from the parent. During that walk, addConstraint groups paths that share the same
 * admitted-role set into one constraint, using map.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace elrenor.sitestructure
{
    public class SiteSecurityNode : SiteDirectoryNode
    {

        /// <summary>
        /// A role list that is sorted when built. Equality and the sum-of-hashes code therefore
        /// ignore the original order, so {b, a} and {a, b} find the same map entry.
        /// </summary>
        private class HashableList : List<string>
        {
            public HashableList(List<string> t)
                : base(t)
            {
                this.Sort();
            }

            public override int GetHashCode()
            {
                int res = 0;
                foreach (string s in this) res += s.GetHashCode();
                return res;
            }

            public override bool Equals(object obj)
            {
                if (obj == null) return false;
                if (!(obj is HashableList)) return false;
                if (((HashableList)obj).Count != this.Count) return false;
                for (int i = 0; i < this.Count; i++) if (this[i] != (((HashableList)obj))[i]) return false;
                return true;
            }
        }

        private string _loginConfig;
        private XmlNode _loginConfigNode;
        public List<SiteUserNode> users = new List<SiteUserNode>();
        public List<SiteSecurityConstraintNode> constraints = new List<SiteSecurityConstraintNode>();
        private List<string> _roles = new List<string>();
        private List<XmlNode> rolenodes = new List<XmlNode>();
        /// <summary>
        /// Created only by rescan. addConstraint depends on rescan having run first.
        /// </summary>
        private Dictionary<HashableList, SiteSecurityConstraintNode> map;

        public string loginConfig
        {
            get { return _loginConfig; }
            // Updates both the cached value and the login-config element's text.
            set { _loginConfig = value; _loginConfigNode.InnerText = value; }
        }

        public SiteSecurityNode(XmlNode node, SiteRootNode parent)
            : base("security", node, parent)
        {
            users.Clear();
            _loginConfig = null;
            foreach (XmlNode nd in node.ChildNodes)
            {
                if (nd.Name == "login-config")
                {
                    _loginConfig = nd.InnerText;
                    _loginConfigNode = nd;
                }
                else if (nd.Name == "user")
                {
                    // Each user element needs name, password and roles attributes.
                    users.Add(new SiteUserNode(nd, this, nd.Attributes["name"].Value, nd.Attributes["password"].Value, nd.Attributes["roles"].Value));
                }
                else if (nd.Name == "security-role")
                {
                    // Repeated security-role names are kept once, with the first element recorded.
                    if (!_roles.Contains(nd.InnerText))
                    {
                        rolenodes.Add(nd);
                        _roles.Add(nd.InnerText);
                    }
                }
                else if (nd.Name == "security-constraint")
                {
                    constraints.Add(new SiteSecurityConstraintNode(nd, this));
                }
            }
            // With no login-config element, one holding "basic" is appended so that the setter
            // always has a node to write to.
            if (_loginConfig == null) 
            {
                _loginConfigNode = node.OwnerDocument.CreateElement("login-config");
                _loginConfigNode.InnerText = "basic";
                _loginConfig = "basic";
                node.AppendChild(_loginConfigNode);
            }
        }

        internal void addRole(string p)
        {
            if (!_roles.Contains(p))
            {
                _roles.Add(p);
                XmlNode nd = node.OwnerDocument.CreateElement("security-role");
                nd.InnerText = p;
                // Prepended, so new roles appear before the other children in the XML.
                node.PrependChild(nd);
                rolenodes.Add(nd);
            }
        }

        public string[] roles
        {
            get
            {
                return _roles.ToArray();
            }
        }

        /// <summary>
        /// Starts from every declared role and, for each constraint covering the path, keeps only
        /// the roles that constraint also lists. For example, roles {admin, user} with one matching
        /// constraint listing only admin leave {admin}.
        /// </summary>
        internal List<string> allAdmittedRoles(string path, bool directory)
        {
            List<string> admittedRoles = new List<string>();
            admittedRoles.AddRange(_roles);
            foreach (SiteSecurityConstraintNode constraint in constraints)
            {
                if (constraint.hasPath(path, directory))
                {
                    List<string> tlist = new List<string>(admittedRoles);
                    foreach (string role in admittedRoles)
                    {
                        if (!constraint.roles.Contains(role)) tlist.Remove(role);
                    }
                    admittedRoles = tlist;
                }
            }
            return admittedRoles;
        }

        /// <summary>
        /// Reuses the constraint already made for this exact role set, in any order. Otherwise it
        /// builds a new security-constraint element with an empty collection and one security-role
        /// per role. The path is then added as a pattern.
        /// </summary>
        internal void addConstraint(string path, List<string> admittedRoles)
        {
            SiteSecurityConstraintNode nd;
            HashableList roles = new HashableList(admittedRoles);
            if (map.ContainsKey(roles))
            {
                nd = map[roles];
            }
            else
            {
                // create a new XML "node"
                XmlNode n = node.OwnerDocument.CreateElement("security-constraint");
                XmlNode n2 = node.OwnerDocument.CreateElement("web-resource-collection");
                n.AppendChild(n2);
                foreach (string role in roles)
                {
                    XmlNode n3 = node.OwnerDocument.CreateElement("security-role");
                    n3.InnerText = role;
                    n.AppendChild(n3);
                }
                node.AppendChild(n);
                nd = new SiteSecurityConstraintNode(n, this);
                map[roles] = nd;
                constraints.Add(nd);
            }
            nd.addPattern(path);
        }

        /// <summary>
        /// Constraints are deleted before rebuilding. rebuildSecurity starts from the parent with
        /// all declared roles, and directories call addConstraint wherever their admitted roles
        /// shrink.
        /// </summary>
        public void rescan()
        {
            map = new Dictionary<HashableList, SiteSecurityConstraintNode>();
            foreach (SiteSecurityConstraintNode nd in constraints)
            {
                nd.delete();
            }
            constraints.Clear();
            _parent.rebuildSecurity(this, _roles);
        }

    }
}
