/*
 * Root of the site tree, backed by the whole XML document whose web-app element it wraps. It is
 * built from a fresh document or one loaded from a stream, picks up a security child element if
 * one is present, and creates, replaces or removes that element on demand. store refreshes the
 * security node before writing the document back out.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;

using elrenor.library;

namespace elrenor.sitestructure
{
  public class SiteRootNode : SiteDirectoryNode
  {
    protected SiteSecurityNode _secNode;
    protected XmlDocument _doc;

    public SiteRootNode(XmlDocument doc) : base("Site Root",doc.DocumentElement)
    {
      _secNode = null;
      _doc = doc;

      // Only direct children are checked; if several security elements exist, the last one is
      // kept.
      foreach (XmlNode nd in node)
      {
        if (nd.Name == "security")
        {
          _secNode = new SiteSecurityNode(nd, this);
        }
      }

      initSecurity();
    }

    /// <summary>
    /// creates an empty site structure from scratch
    /// </summary>
    /// <returns>A new Site Structure with default settings</returns>
    public static SiteRootNode fromScratch()
    {
      XmlDocument doc = new XmlDocument();
      doc.AppendChild(doc.CreateElement("web-app"));
      // Like a new directory, the root starts with "link" navigation in an index-page child.
      doc.DocumentElement.AppendChild(doc.CreateElement("index-page")).InnerText = "link";
      return new SiteRootNode(doc);
    }

    /// <summary>
    /// reads a site structure from stream
    /// </summary>
    /// <returns>A site structure read from stream</returns>
    public static SiteRootNode fromStream(Stream str)
    {
      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      doc.Load(str);
      // The stream is closed here, so callers cannot use it afterwards.
      str.Close();

      return new SiteRootNode(doc);
    }

    public SiteSecurityNode security
    {
      get
      {
        // Asking for security when none exists adds an empty security element to the document, so
        // it is saved with the site.
        if (_secNode == null)
        {
          XmlNode nd = node.OwnerDocument.CreateElement("security");
          node.AppendChild(nd);

          _secNode = new SiteSecurityNode(nd, this);
        }
        return _secNode;
      }
      set
      {
        // Null is ignored; dropSecurity is the way to remove security.
        if (value != null)
        {
          _secNode = value;
        }
      }
    }

    public void dropSecurity()
    {
      if (_secNode != null)
      {
        _node.RemoveChild(_secNode.node);
      }
      _secNode = null;
    }

    public override List<string[]> allProperties
    {
      get
      {
        return new List<string[]>();
      }
    }

    public void store(Stream str)
    {
      // Rescanned first so the document reflects the security node's current state before it is
      // written.
      if (_secNode != null)
      {
        _secNode.rescan();
      }

      _doc.Save(str);
    }

    public override string path
    {
      // The root has an empty path.
      get { return ""; }
    }

    public void initSecurity()
    {
      if (_secNode != null)
      {
        initSecurity(_secNode);
      }
    }
  }
}
