using System.Xml;

namespace elrenor.sitestructure
{
    /// <summary>
    /// A user of the security section, with the password and the roles given in its XML element.
    /// </summary>
    public class SiteUserNode : SiteNode
    {
        public SiteUserNode(XmlNode node, SiteSecurityNode parent, string name, string password, string roles)
            : base(name, node, parent)
        {
            setProperty("password", password);
            setProperty("roles", roles);
        }
    }
}
