/*
 * A site tree node that stands for a building block, holding its block type, which supplies the
 * full and short type names and adds the type's parameters to the node's property list.
 */
using System.Collections.Generic;

using System.Xml;

using elrenor.library;

namespace elrenor.sitestructure
{
  public class SiteBlockNode : SiteNode
  {
    protected library.BuildingBlockType _type;

    public SiteBlockNode(string name, System.Xml.XmlNode node, library.BuildingBlockType type) : base(name, node)
    {
      _type = type;
    }

    public SiteBlockNode(string name, System.Xml.XmlNode node, library.BuildingBlockType type, SiteDirectoryNode parent) : base(name, node,parent)
    {
      _type = type;
    }

    public override string typeName
    {
      get { return _type.name; }
    }

    public string shortTypeName
    {
      get { return _type.shortName; }
    }

    public override List<string[]> allProperties
    {
      get 
      {
        List<string[]> para = base.allProperties;
        if (_type != null)
        {
          // Skipped when no type was given, leaving only the base properties.
          para.AddRange(_type.parameters);
        }
        return para;
      }
    }
  }
}
