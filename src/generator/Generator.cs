using System.Collections.Generic;
using System.IO;
using System.Xml;

using elrenor.library;
using elrenor.parser;
using elrenor.sitestructure;

namespace elrenor.generator
{
    /// <summary>
    /// Writes a site tree into a destination folder from one template of the library. The
    /// template's index.xml names the index page, the page template and its parser, the optional
    /// security file and the resources installed into the site's root.
    /// </summary>
    class Generator
    {
        public Template template;
        public PageGenerator pageGenerator;

        private SiteRootNode _root;
        private string _destPath;
        private XmlElement _index;

        public Generator(Template t, SiteRootNode root, string destPath)
        {
            template = t;
            _root = root;
            _destPath = Path.GetFullPath(destPath);
            pageGenerator = new PageGenerator(this);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            using (FileStream fs = new FileStream(Path.Combine(template.path, "index.xml"), FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                doc.Load(fs);
            }
            _index = doc.DocumentElement;
        }

        public string indexName
        {
            get { return _index.GetAttribute("index"); }
        }

        public string pageTemplate
        {
            get { return Path.GetFullPath(Path.Combine(template.path, _index.GetAttribute("page"))); }
        }

        /// <summary>
        /// A fresh parser on each call, so a page written inside another page has its own state.
        /// </summary>
        public Parser pageTemplateParser
        {
            get { return parserByName(_index.GetAttribute("parse")); }
        }

        private Parser parserByName(string name)
        {
            Parser parser = Parser.byName(name);
            parser.pgen = pageGenerator;
            return parser;
        }

        public void generate()
        {
            generate(_root, _destPath);
            if (_index.HasAttribute("security"))
            {
                _root.security.rescan();
                installFile(Path.GetFullPath(Path.Combine(template.path, _index.GetAttribute("security"))),
                    Path.Combine(Path.Combine(_destPath, "WEB-INF"), "web.xml"),
                    new SecurityParser(_root.security), _root, null);
            }
            install(_index, template.path, _destPath, _root);
        }

        /// <summary>
        /// Pages, blocks and subdirectories come first, so the navigation finds an index page that
        /// one of them wrote and keeps its text.
        /// </summary>
        private void generate(SiteDirectoryNode dir, string destPath)
        {
            Directory.CreateDirectory(destPath);
            Navigation nav = new Navigation(dir, this, destPath);
            foreach (SiteNode nd in dir.children)
            {
                if (nd is SiteDirectoryNode)
                    generate((SiteDirectoryNode)nd, Path.Combine(destPath, nd.name));
                else if (nd is SiteBlockNode)
                    new BuildingBlock((SiteBlockNode)nd, this, destPath).generate(nav);
                else
                    installFile(pageTemplate, Path.Combine(destPath, nd.name + Path.GetExtension(indexName)), pageTemplateParser, nd, nav);
            }
            string index = Path.Combine(destPath, indexName);
            nav.generate(File.Exists(index) ? index : null);
        }

        /// <summary>
        /// Copies src to dest, or writes it through the parser when there is one; missing folders
        /// are made.
        /// </summary>
        public void installFile(string src, string dest, Parser parser, EntityWithProperties node, Navigation nav)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(dest));
            if (parser == null)
            {
                File.Copy(src, dest, true);
                return;
            }
            using (FileStream input = new FileStream(src, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (FileStream output = new FileStream(dest, FileMode.Create))
            {
                parser.parse(input, output, node, nav);
            }
        }

        /// <summary>
        /// Installs each resource child of element, &lt;resource file=".." [parse=".."]/&gt;, from
        /// basePath into destPath.
        /// </summary>
        public void install(XmlElement element, string basePath, string destPath, EntityWithProperties node)
        {
            foreach (XmlNode nd in element.ChildNodes)
            {
                if (nd.Name != "resource") continue;
                string file = nd.Attributes["file"].Value;
                installFile(Path.GetFullPath(Path.Combine(basePath, file)), Path.GetFullPath(Path.Combine(destPath, file)),
                    nd.Attributes["parse"] == null ? null : parserByName(nd.Attributes["parse"].Value), node, null);
            }
        }

        /// <summary>
        /// The links to a node from its directory: a directory's index page, a page's file, or
        /// each page of a building block.
        /// </summary>
        public IEnumerable<NavigationEntry> getNavigationEntry(SiteNode nd)
        {
            if (nd is SiteDirectoryNode)
                return new NavigationEntry[] { new NavigationEntry(nd.name, nd.name + "/" + indexName) };
            if (nd is SiteBlockNode)
                return new BuildingBlock((SiteBlockNode)nd, this, null).getNavigationEntry();
            return new NavigationEntry[] { new NavigationEntry(nd.name, nd.name + Path.GetExtension(indexName)) };
        }
    }
}
