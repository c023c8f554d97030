/*
 * Builds a directory's index page and navigator from a navigation type's files in the template.
 * The type's index.xml is loaded lazily into doc. Two nested parsers expand navigation-element
 * blocks once per entry: one works on XML templates and the other on line-based text templates.
 * Each entry is either "Up one level" or comes from the generator for a child node. generate and
 * text both run these parsers against the directory node and share the same loaded document.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using elrenor.sitestructure;
using elrenor.generator;
using elrenor.parser;
using log4net;

namespace elrenor.library
{
    class Navigation
    {
        /// <summary>
        /// The directory whose index is being built. Parsers use it as the property source.
        /// </summary>
        private SiteDirectoryNode _nd;
        private Generator generator;
        private NavigationType type;
        private string basePath;
        private string destPath;
        private XmlDocument doc;

        /// <summary>
        /// Expands navigation-element templates inside XML. Other tags go to the base XmlParser.
        /// </summary>
        private class NavigationParser : XmlParser
        {
            private Navigation nav;

            /// <summary>
            /// Only "text" selects the line-based parser. Any other name, including the default
            /// "xml", gets the XML parser.
            /// </summary>
            public static Parser getByName(Navigation n, string s)
            {
                if (s == "text") return new NavigationTextParser(n);
                return new NavigationParser(n);
            }

            public NavigationParser(Navigation n)
            {
                nav = n;   
            }

            protected override void parseTag(XmlElement child, EntityWithProperties nd)
            {
                if (child.Name == "navigation-element")
                {
                    navigationElements(child, nd);
                    return;
                }

                base.parseTag(child, nd);
            }

            /// <summary>
            /// Builds the entry list: first "Up one level" (left out for the site root), then every
            /// entry the generator gives for each child. For each entry, the template element is
            /// deep-cloned and traversed with that entry as its properties. The clone's element
            /// children are then moved in front of the template, so entries appear in list order.
            /// Non-element children of the clone, such as bare text, are dropped.
            /// </summary>
            private void navigationElements(XmlElement l, EntityWithProperties nd)
            {
                List<NavigationEntry> list = new List<NavigationEntry>();
                if (nd is SiteDirectoryNode)
                {
                    if (!(nd is SiteRootNode)) list.Add(new NavigationEntry("Up one level", ".."));
                    foreach (SiteNode s in ((SiteDirectoryNode)nd).children)
                    {
                        foreach (NavigationEntry e in nav.generator.getNavigationEntry(s))
                        {
                            list.Add(e);
                        }
                    }
                    foreach (NavigationEntry e in list) 
                    {
                        XmlNode node = l.CloneNode(true);
                        traverse((XmlElement)node, e);
                        // Children are copied out first because removing them while enumerating
                        // ChildNodes would change the collection being walked.
                        List<XmlNode> t = new List<XmlNode>();
                        foreach (XmlNode ch in node.ChildNodes)
                        {
                            if (ch is XmlElement) t.Add(ch);
                        }
                        foreach (XmlNode ch in t) {
                            node.RemoveChild(ch);
                            l.ParentNode.InsertBefore(ch, l);
                        }
                    }
                }
                // The template element is always removed, even when nd is not a directory and
                // nothing was expanded.
                l.ParentNode.RemoveChild(l);
            }
        }

        private class NavigationTextParser : TextParser
        {
            private Navigation nav;

            public NavigationTextParser(Navigation n)
            {
                nav = n;
            }

            /// <summary>
            /// Base directives take priority. Only a line the base class did not handle is checked
            /// for the #navigation-element marker.
            /// </summary>
            protected override bool execute(string line, TextReader sr, TextWriter sw, EntityWithProperties nd)
            {
                if (!base.execute(line, sr, sw, nd))
                {
                    string[] t = line.Split(new char[] { ' ' });
                    if (t[0] == "#navigation-element")
                    {
                        StringWriter sWriter = new StringWriter();
                        // Collects every line up to the next line that starts with
                        // #navigation-element. That closing marker is consumed and not kept.
                        while (true)
                        {
                            string s = sr.ReadLine();
                            if (s.StartsWith("#navigation-element")) break;
                            sWriter.WriteLine(s);
                        }
                        sWriter.Flush();
                        navigationElements(sWriter.ToString(), sw, nd); 
                        return true;
                    }
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Produces the same entry list as the XML parser. The collected block is then replayed
            /// once per entry. Lines starting with '#' (at least two characters) run as directives
            /// with the entry as properties. Plain lines have each replacers key swapped for its
            /// value before they are written.
            /// </summary>
            private void navigationElements(string s, TextWriter sw, EntityWithProperties nd)
            {
                List<NavigationEntry> list = new List<NavigationEntry>();
                if (nd is SiteDirectoryNode)
                {
                    if (!(nd is SiteRootNode)) list.Add(new NavigationEntry("Up one level", ".."));
                    foreach (SiteNode s2 in ((SiteDirectoryNode)nd).children)
                    {
                        foreach (NavigationEntry e in nav.generator.getNavigationEntry(s2))
                        {
                            list.Add(e);
                        }
                    }
                    foreach (NavigationEntry e in list)
                    {
                        StringReader t = new StringReader(s);
                        string l = t.ReadLine();
                        while (l != null)
                        {
                            if (l.Length > 1 && l[0] == '#') base.execute(l, t, sw, e);
                            else
                            {
                                foreach (string k in replacers.Keys)
                                {
                                    l = l.Replace(k, replacers[k]);
                                }
                                sw.Write(l);
                                sw.WriteLine();
                                // Cleared after each plain line, so whatever replacers holds
                                // applies to one output line only.
                                replacers.Clear();
                            }
                            l = t.ReadLine();
                        }
                    }
                }
            }
        }

        public Navigation(SiteDirectoryNode nd, Generator g, string dp)
        {
            generator = g;
            _nd = nd;
            destPath = dp;
            type = nd.navigationType;

            // Files for the type live in <template>/navigation/<type shortName>. The type is
            // captured here, so later changes to the node's type do not affect this instance.
            basePath = Path.GetFullPath(Path.Combine(Path.Combine(generator.template.path, "navigation"), type.shortName));
        }

        /// <summary>
        /// Parses the first "text" child of the type's index.xml inline against the directory and
        /// returns the resulting inner XML. Returns an empty string when there is no such child.
        /// </summary>
        public string text
        {
            get
            {
                if (doc == null) loadDoc();
                foreach (XmlNode nd in doc.DocumentElement.ChildNodes)
                {
                    if (nd.Name == "text")
                    {
                        NavigationParser parser = new NavigationParser(this);
                        XmlElement node = (XmlElement)nd;
                        parser.parseInline(node, _nd);
                        return node.InnerXml;
                    }
                }
                return "";
            }
        }

        private void loadDoc()
        {
            using (FileStream fs = new FileStream(Path.GetFullPath(Path.Combine(basePath, "index.xml")), FileMode.Open, FileAccess.Read))
            {
                doc = new XmlDocument();
                doc.Load(fs);
            }
        }

        /// <summary>
        /// Order matters. Any existing index page is read, deleted and stored as the node's
        /// pageText before any install call runs, so the page template can use it. Then come the
        /// optional navigator file, the type's other files, and finally the page template written
        /// under the index name.
        /// </summary>
        public void generate(string existingIndexPageFP)
        {
            string text = null;
            if (doc == null) loadDoc();
            string fileName = generator.indexName;
            if (existingIndexPageFP != null)
            {
                StreamReader sr = new StreamReader(new FileStream(existingIndexPageFP, FileMode.Open, FileAccess.Read, FileShare.Read));
                text = sr.ReadToEnd();
                sr.Close();
                File.Delete(existingIndexPageFP);
                _nd.setProperty("pageText", text);
            }
            if (doc.DocumentElement.GetElementsByTagName("rename-index").Count > 0) {
                // A rename-index element replaces the generator's default index file name with its
                // "to" attribute.
                fileName = doc.DocumentElement["rename-index"].Attributes["to"].Value;
            }
            if (doc.DocumentElement.GetElementsByTagName("navigator").Count > 0) {
                generator.installFile(
                    Path.GetFullPath(Path.Combine(basePath, doc.DocumentElement["navigator"].Attributes["file"].Value)),
                    Path.GetFullPath(Path.Combine(destPath, doc.DocumentElement["navigator"].Attributes["file"].Value)),
                    NavigationParser.getByName(this, doc.DocumentElement["navigator"].Attributes["parse"] == null ? "xml" : doc.DocumentElement["navigator"].Attributes["parse"].Value),
                    _nd, this);
            }
            generator.install(doc.DocumentElement, basePath, destPath, _nd);
            generator.installFile(
                generator.pageTemplate,
                Path.GetFullPath(Path.Combine(destPath, fileName)),
                generator.pageTemplateParser, 
                _nd, this);
        }
    }
}
