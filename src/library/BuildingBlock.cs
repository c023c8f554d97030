/*
 * Installs one building block of a site into an output directory, using the template's
 * buildingblocks folder named by the node's short type name. The constructor checks that this
 * folder exists. The block's index.xml is read once on first use, and its page elements drive both
 * the file installation in generate and the navigation entries from getNavigationEntry. Page files
 * are handed to the generator together with a wrapper node that answers property lookups for the
 * pages.
 */
using System;
using System.Collections.Generic;

using System.Xml;
using System.IO;

using elrenor.parser;

using elrenor.sitestructure;

using elrenor.generator;

namespace elrenor.library
{
  class BuildingBlock
  {
    /// <summary>
    /// Raised by the constructor when the template has no folder for the block's type; the message
    /// carries the full type name.
    /// </summary>
    public class Unsupported : Exception
    {
      public Unsupported(string name) : base("The building block "+name+" is not supported by this template.") {}
    }

    /// <summary>
    /// Wraps the block node so pages see its name and properties, except that "table" resolves to
    /// the fixed value below instead of the node's own property.
    /// </summary>
    class SQLAccessNode : EntityWithProperties
    {
      private SiteBlockNode _nd;
      public SQLAccessNode(SiteBlockNode nd)
      {
        _nd = nd;
      }

      public override string getProperty(string name)
      {
        if ("table" == name)
        {
          return "test_table";
        }

        return _nd.getProperty(name);
      }

      public override string getRelativePathTo(string p)
      {
        return _nd.getRelativePathTo(p);
      }

      public override string name
      {
        get
        {
          return _nd.name;
        }
        // Writes through to the wrapped node, so renaming here renames the site node itself.
        set
        {
          _nd.name = value;
        }
      }
    }

    private string destPath;
    private string basePath;

    private Generator generator;

    private SiteBlockNode _nd;

    private XmlDocument _doc;

    public BuildingBlock(SiteBlockNode nd,Generator g, string dp)
    {
      generator = g;

      destPath = dp;
      _nd = nd;

      // Resolves to template path/buildingblocks/shortTypeName, made absolute before the existence
      // check.
      basePath = Path.GetFullPath(Path.Combine(Path.Combine(generator.template.path, "buildingblocks"), nd.shortTypeName));

      if (!Directory.Exists(basePath))
      {
        throw new Unsupported(nd.typeName);
      }
    }

    /// <summary>
    /// Loaded on first access and cached for later calls, with external resolution switched off;
    /// access fails if index.xml cannot be opened.
    /// </summary>
    private XmlDocument doc
    {
      get
      {
        if (_doc == null)
        {
          using (FileStream infile = new FileStream(Path.GetFullPath(Path.Combine(basePath, "index.xml")), FileMode.Open, FileAccess.Read))
          {
            _doc = new XmlDocument();
            _doc.XmlResolver = null;
            _doc.Load(infile);
          }
        }
        return _doc;
      }
    }

    public void generate(Navigation nav)
    {
      // do AccessNode
      EntityWithProperties accessNd = new SQLAccessNode(_nd);

      string path, file;
      Parser parser;
      
      foreach (XmlNode nd in doc.DocumentElement.GetElementsByTagName("page"))
      {
        // copy and substitute the name
        path = Path.GetFullPath(Path.Combine(destPath, nd.Attributes["rename"] == null ? nd.Attributes["file"].Value : nd.Attributes["rename"].Value.Replace("%", _nd.name)));
        file = Path.GetFullPath(Path.Combine(basePath,nd.Attributes["file"].Value));

        // Reset on each pass so a page without a parse attribute is installed unparsed rather than
        // reusing the previous page's parser.
        parser = null;

        if (nd.Attributes["parse"] != null)
        {
          // create the parser and set the page generator
          parser = Parser.byName(nd.Attributes["parse"].Value);
          parser.pgen = generator.pageGenerator;
        }

        generator.installFile(file, path, parser, accessNd, nav);
      }

      // Once the pages are done, the whole index document goes to the generator's general install
      // step with the same paths and wrapper.
      generator.install(doc.DocumentElement, basePath, destPath, accessNd);
    }

    internal IEnumerable<NavigationEntry> getNavigationEntry()
    {
      List<NavigationEntry> list = new List<NavigationEntry>();

      foreach (XmlNode nd in doc.DocumentElement.GetElementsByTagName("page"))
      {
        // Titles are the node name, suffixed by the page's name attribute when present; targets
        // follow the same rename rule as generate, so links match the installed files.
        list.Add(new NavigationEntry(nd.Attributes["name"] == null ? _nd.name : _nd.name + nd.Attributes["name"].Value, nd.Attributes["rename"] == null ? nd.Attributes["file"].Value : nd.Attributes["rename"].Value.Replace("%", _nd.name)));
      }

      return list;
    }
  }
    
}
