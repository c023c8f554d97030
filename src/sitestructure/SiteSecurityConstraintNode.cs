/*
 * Represents one security-constraint element as a node under the security node. It holds the role
 * names from security-role children and one web-resource-collection whose url-pattern elements
 * list the paths covered. hasPath checks a path against those patterns, and addPattern adds a new
 * pattern to both the list and the XML.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace elrenor.sitestructure
{
    public class SiteSecurityConstraintNode : SiteDirectoryNode
    {
        public class WebResourceCollectionNode : SiteNode
        {
            /// <summary>
            /// Holds the url-pattern XML elements themselves, so reads and additions stay tied to
            /// the document.
            /// </summary>
            public List<XmlNode> patterns = new List<XmlNode>();

            public WebResourceCollectionNode(XmlNode node, SiteSecurityConstraintNode parent) : base("web-resource-collection", node, parent)
            {
                foreach (XmlNode nd in node.ChildNodes)
                {
                    if (nd.Name == "url-pattern")
                    {
                        patterns.Add(nd);
                    }
                }
            }
        }

        public WebResourceCollectionNode wrc;
        public List<string> roles = new List<string>();

        public SiteSecurityConstraintNode(XmlNode node, SiteSecurityNode parent) : base("security-constraint", node, parent)
        {
            roles.Clear();
            foreach (XmlNode n in node.ChildNodes) {
                if (n.Name == "web-resource-collection") {
                    // If more than one collection is present, the last one is kept.
                    wrc = new WebResourceCollectionNode(n, this);
                } else if (n.Name == "security-role") {
                    roles.Add(n.InnerText);
                }
            }
        }

        internal bool hasRole(string role)
        {
            return roles.Contains(role);
        }

        /// <summary>
        /// Checks for an exact match. A directory also matches its path followed by "/", so "/docs"
        /// as a directory matches the pattern "/docs/".
        /// </summary>
        internal bool hasPath(string path, bool directory)
        {
            if (wrc != null) {
                foreach (XmlNode n in wrc.patterns)
                {
                    // check to see if a path ends in / is for a directory. if it has no slash it's for a file. 

                    if (n.InnerText == path ||
                        (directory && (n.InnerText == path + "/")))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Requires a collection element. addConstraint creates one before building the constraint,
        /// so constraints it makes always have one.
        /// </summary>
        internal void addPattern(string path)
        {
            XmlNode n = node.OwnerDocument.CreateElement("url-pattern");
            n.InnerText = path;
            wrc.patterns.Add(n);
            wrc.node.AppendChild(n);
        }
    }
}
