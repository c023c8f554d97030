/*
 * Loads building-block type descriptions from XML and keeps them in one static list for the whole
 * program. loadTypes reads each template's index.xml and builds a BuildingBlockType from every
 * buildingblock element. The list stays null until loadTypes runs, so all returns null and
 * getByShortName throws Unknown before then.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace elrenor.library
{
    public class BuildingBlockType
    {
        /// <summary>
        /// Read from the element's required name attribute. The constructor throws if it is absent.
        /// </summary>
        public string name;
        /// <summary>
        /// Filled from the "path" attribute, not a "shortName" attribute. It is the key used for
        /// de-duplication and lookup.
        /// </summary>
        public string shortName;
        public string description;
        public string type;
        /// <summary>
        /// Each entry is a two-element array {name, value} taken from a property child, in document
        /// order.
        /// </summary>
        public List<string[]> parameters;

        /// <summary>
        /// Shared by all lookups. It stays null until loadTypes runs, and each call to loadTypes
        /// replaces it.
        /// </summary>
        private static List<BuildingBlockType> _types = null;

        public BuildingBlockType(XmlNode node)
        {
            name = node.Attributes["name"].Value;
            type = node.Attributes["type"].Value;
            shortName = node.Attributes["path"].Value;
            parameters = new List<string[]>();
            // The default holds unless a description child is present. If several are present, the
            // last one wins.
            description = "No description available.";
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "description") description = child.InnerText;
                else if (child.Name == "property")
                {
                    parameters.Add(new string[] { child.Attributes["name"].Value, child.Attributes["value"].Value });
                }
            }
        }

        /// <summary>
        /// Templates are read in templatesList order, so the first template that defines a
        /// shortName wins. For example, if two templates both define "news", only the first
        /// template's entry is kept.
        /// </summary>
        public static void loadTypes(Library l)
        {
            _types = new List<BuildingBlockType>();
            Dictionary<string, bool> used = new Dictionary<string, bool>();
            foreach (Template t in l.templatesList)
            {
                XmlDocument doc = new XmlDocument();
                // Each template must have buildingblocks/index.xml under its path, or the
                // FileStream throws and loading stops part-way.
                using (FileStream fs = new FileStream(Path.GetFullPath(Path.Combine(Path.Combine(t.path, "buildingblocks"), "index.xml")), FileMode.Open, FileAccess.Read))
                {
                    doc.Load(fs);
                }
                foreach (XmlNode n in doc.DocumentElement.ChildNodes)
                {
                    if (n.Name == "buildingblock")
                    {
                        BuildingBlockType bbt = new BuildingBlockType(n);
                        if (!used.ContainsKey(bbt.shortName))
                        {
                            _types.Add(bbt);
                        }
                        // This is set after the check, so a repeat shortName is parsed but never
                        // added.
                        used[bbt.shortName] = true;
                    }
                }
            }
        }

        public static BuildingBlockType[] all
        {
            get
            {
                if (_types == null) return null;
                // Returns a new array, so callers cannot change the shared list through it.
                return _types.ToArray();
            }
        }

        /// <summary>
        /// Does a linear search and returns the first match. It throws Unknown both when nothing
        /// matches and when types were never loaded, so it never returns null.
        /// </summary>
        public static BuildingBlockType getByShortName(string sn)
        {
            if (_types != null) foreach (BuildingBlockType bbt in _types)
            {
                if (bbt.shortName == sn) return bbt;
            }
            throw new Unknown(sn);
        }

        public class Unknown : Exception
        {
            private string name;
            public Unknown(string n)
            {
                name = n;
            }
            public override string Message
            {
                get { return "Unknown building block type " + name; }
            }
        }

    }
}
