/*
 * Models one directory of the generated site as a tree that mirrors an XML element. Child
 * directory, page and buildingblock elements become SiteNode children, and an index-page child
 * sets the navigation type. Every add or remove updates both the XML element and the in-memory
 * children so the two stay in step. Counts taken at load can be raised through the depth, pages
 * and directories properties, and fill then adds random directories and pages to reach them.
 * Security roles are passed down the tree by initSecurity and rebuildSecurity.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using elrenor.generator;
using elrenor.library;
using elrenor.util;
using log4net;

namespace elrenor.sitestructure
{
    public class SiteDirectoryNode : SiteNode
    {
        protected List<SiteNode> _children;
        /// <summary>
        /// Target sizes for fill. They start as the real counts measured by init.
        /// </summary>
        protected int _depth, _pages, _directories;
        protected NavigationType _navType;
        /// <summary>
        /// The navigation types fill may pick from. init sets it to just the current type.
        /// </summary>
        protected List<NavigationType> _navTypes;

        public SiteDirectoryNode(string name, XmlNode node, SiteDirectoryNode parent)
            : base(name, node, parent)
        {
            init(node);
        }

        // For the root node - since its "name" property is the empty string, we cannot supply a parent.
        public SiteDirectoryNode(string name, XmlNode node)
            : base(name, node)
        {
            init(node);
        }

        /// <summary>
        /// Runs after the base constructor. Building types and navigation types must already be
        /// loaded, because this reads NavigationType.all[0] and looks types up by short name. Child
        /// directories are built recursively, so the whole subtree exists before the counts below
        /// are taken.
        /// </summary>
        private void init(XmlNode node)
        {
            _children = new List<SiteNode>();
            _navType = NavigationType.all[0];
            navigationTypes = null;

            foreach (XmlNode n in node.ChildNodes)
            {
                if (n.Name == "directory")
                {
                    _children.Add(new SiteDirectoryNode(n.Attributes["name"].Value, n, this));
                }
                else if (n.Name == "index-page")
                {
                    _navType = NavigationType.getByShortName(n.InnerText);
                    // Resets the allowed list to only the type just chosen. If there are several
                    // index-page children, the last one wins.
                    navigationTypes = null;
                }
                else if (n.Name == "buildingblock")
                {
                    _children.Add(new SiteBlockNode(n.Attributes["name"].Value, n, BuildingBlockType.getByShortName(n.Attributes["type"].Value), this));
                }
                else if (n.Name == "page")
                {
                    _children.Add(new SiteNode(n.Attributes["name"].Value, n, this));
                }
            }

            _depth = countRealDepth();
            _pages = countRealPages();
            _directories = countRealDirectories();
        }

        private int countRealDirectories()
        {
            int r = 0;
            foreach (SiteNode nd in _children) if (nd is SiteDirectoryNode) r++;
            return r;
        }

        public NavigationType navigationType
        {
            get { return _navType; }

            set
            {
                if (value != null)
                {
                    _navType = value;
                    // Written into the element's own index-page child, which is made when it has none.
                    if (!_navTypes.Contains(_navType)) _navTypes = new List<NavigationType>(new NavigationType[] { _navType });
                    (_node.SelectSingleNode("index-page") ?? _node.AppendChild(_node.OwnerDocument.CreateElement("index-page"))).InnerText = value.shortName;
                }
            }
        }

        /// <summary>
        /// Setting null leaves only the current type. Setting a list that does not contain the
        /// current type switches to the list's first entry, which also rewrites the index-page
        /// element.
        /// </summary>
        public NavigationType[] navigationTypes
        {
            get
            {
                return _navTypes.ToArray();
            }

            set
            {
                if (value == null) _navTypes = new List<NavigationType>(new NavigationType[] { _navType });
                else
                {
                    _navTypes = new List<NavigationType>(value);
                    if (!_navTypes.Contains(_navType)) navigationType = _navTypes[0];
                }
            }
        }

        /// <summary>
        /// Returns the number of directory levels below this one. For example, a directory whose
        /// child has a subdirectory returns 2, and one with no subdirectories returns 0.
        /// </summary>
        private int countRealDepth()
        {
            int d = 0;
            foreach (SiteNode nd in _children) if (nd is SiteDirectoryNode)
                {
                    SiteDirectoryNode sd = (SiteDirectoryNode)nd;
                    int nd_d = sd.countRealDepth() + 1;
                    if (nd_d > d) d = nd_d;
                }
            return d;
        }

        /// <summary>
        /// Counts every child that is not a directory, so building blocks count as pages.
        /// </summary>
        private int countRealPages()
        {
            int r = 0;
            foreach (SiteNode nd in _children) if (!(nd is SiteDirectoryNode)) r++;
            return r;
        }

        public int depth
        {
            get
            {
                return _depth;
            }
            set
            {
                // Negative values are ignored here and in the two setters below.
                if (value >= 0) _depth = value;
            }
        }

        public int pages
        {
            get
            {
                return _pages;
            }
            set
            {
                if (value >= 0) _pages = value;
            }
        }

        public int directories
        {
            get
            {
                return _directories;
            }
            set
            {
                if (value >= 0) _directories = value;
            }
        }

        /// <summary>
        /// Adds only what is missing compared with the real counts. For example, pages 5 with 2
        /// real pages adds 3. If depth 2 is requested with no directories, one directory is forced;
        /// that child gets depth 1, forces one more directory, and the grandchild at depth 0 stops.
        /// Each new directory inherits the allowed navigation types and the page target. It
        /// inherits the directory target only while depth stays above 1.
        /// </summary>
        public void fill()
        {
            int p = _pages - countRealPages();
            int d = _depth;
            int dir = _directories - countRealDirectories();
            if (d > countRealDepth() && dir <= 0) dir = 1;
            RandomDistribution rd = new RandomDistribution();
            // With more than one allowed type, one is chosen at random, and the setter writes it
            // into index-page.
            if (_navTypes != null && _navTypes.Count > 1) navigationType = _navTypes[rd.generate(_navTypes.Count)];
            ILog log = LogManager.GetLogger("Sitegen.SiteDirectoryNode.fill");
            log.Debug("Generating " + dir + " directories, " + p + " pages, depth level " + d);
            while (dir-- > 0)
            {
                SiteDirectoryNode ndir = addDirectory();
                // The new directory's XML says "link". If "link" is not in the inherited list, the
                // navigationTypes setter switches it to the list's first type.
                ndir.navigationTypes = _navTypes.ToArray();
                ndir.depth = d - 1;
                if (d > 1) ndir.directories = directories;
                ndir.pages = pages;
                ndir.fill();
            }
            while (p-- > 0)
            {
                addNode();
            }
        }

        public List<SiteNode> children
        {
            get
            {
                return _children;
            }
        }

        public override List<string[]> allProperties
        {
            get
            {
                List<string[]> c = base.allProperties;
                // The current navigation type is added under the key "navigation", which
                // setProperty also accepts.
                c.Add(new string[] { "navigation", navigationType.shortName });
                return c;
            }
        }

        public override void setProperty(string name, string value)
        {
            // A "navigation" value changes the type and is also passed to the base class like any
            // other property.
            if (name == "navigation")
            {
                NavigationType t = NavigationType.getByShortName(value);
                if (t != null) navigationType = t;
            }
            base.setProperty(name, value);
        }

        public override string getProperty(string p)
        {
            if (p == "content") return "This is directory " + name + " using " + navigationType.name + " navigation.";
            return base.getProperty(p);
        }

        public override string typeName
        {
            get { return "Directory"; }
        }

        /// <summary>
        /// The XML child is removed first. The return value only reports whether the node was in
        /// children.
        /// </summary>
        public bool removeNode(SiteNode nd)
        {
            _node.RemoveChild(nd.node);
            return children.Remove(nd);
        }

        internal void addBlock(BuildingBlockType buildingBlockType)
        {
            // add node to the database model
            XmlNode nd = _node.OwnerDocument.CreateElement("buildingblock");
            nd.Attributes.Append(_node.OwnerDocument.CreateAttribute("name"));
            nd.Attributes.Append(_node.OwnerDocument.CreateAttribute("type"));
            // Both the name and the type attribute are set to the type's short name.
            nd.Attributes["name"].Value = buildingBlockType.shortName;
            nd.Attributes["type"].Value = buildingBlockType.shortName;
            _node.AppendChild(nd);

            // add node to the tree
            children.Add(new SiteBlockNode(buildingBlockType.shortName, nd, buildingBlockType, this));
        }

        internal void addNode()
        {
            XmlNode nd = _node.OwnerDocument.CreateElement("page");
            nd.Attributes.Append(_node.OwnerDocument.CreateAttribute("name"));
            nd.Attributes["name"].Value = "page";
            _node.AppendChild(nd);
            children.Add(new SiteNode("page", nd, this));
        }

        internal SiteDirectoryNode addDirectory()
        {
            // New directories are always named "directory" and start with the "link" index page.
            XmlNode nd = _node.OwnerDocument.CreateElement("directory");
            nd.Attributes.Append(_node.OwnerDocument.CreateAttribute("name"));
            nd.Attributes["name"].Value = "directory";

            XmlNode ip = _node.OwnerDocument.CreateElement("index-page");
            ip.InnerText = "link";
            nd.AppendChild(ip);

            _node.AppendChild(nd);
            SiteDirectoryNode sdn = new SiteDirectoryNode("directory", nd, this);
            children.Add(sdn);
            return sdn;
        }

        /// <summary>
        /// Each node stores the roles the security node admits for its path, then passes the call
        /// to its children.
        /// </summary>
        public override void initSecurity(SiteSecurityNode secNode)
        {
            _admittedRoles = secNode.allAdmittedRoles(path, false);
            foreach (SiteNode nd in _children)
            {
                nd.initSecurity(secNode);
            }
        }
        
        /// <summary>
        /// Keeps only the inherited roles this directory admits. If any inherited role is dropped,
        /// a constraint for this path is recorded with the remaining roles, and that narrowed set
        /// is what children receive.
        /// </summary>
        public override void rebuildSecurity(SiteSecurityNode secNode, List<string> admRoles)
        {
            bool changed = false;
            List<string> newAdmRoles = new List<string>();
            foreach (string role in admRoles) {
                if (!_admittedRoles.Contains(role)) changed = true;
                else newAdmRoles.Add(role);
            }
            if (changed) secNode.addConstraint(path, newAdmRoles);
            foreach (SiteNode nd in _children) {
                nd.rebuildSecurity(secNode, newAdmRoles);
            }
        }

        /// <summary>
        /// Collects child names that start with the given name, then tries the name, name1, name2
        /// and so on until one is free. With children "page" and "page1", "page" returns "page2".
        /// </summary>
        internal string uniquifyName(string _name)
        {
            List<string> conflicts = new List<string>();

            foreach (SiteNode nd in _children)
            {
                if (nd.name.StartsWith(_name))
                {
                    conflicts.Add(nd.name);
                }
            }

            string res = _name;
            int i = 0;
            while (conflicts.Contains(res))
            {
                res = _name + (++i).ToString();
            }

            return res;
        }

    }
}
