/*
 * Tests of editing the site tree and carrying it through Site.store and Site.open. They cover the
 * names given to new pages and blocks, the navigation type kept by each directory, fill building a
 * tree of a given depth, and how closing a role on a directory or page turns into security
 * constraints.
 */
using System.Linq;
using System.Xml;
using Xunit;

using elrenor.library;
using elrenor.sitestructure;

public class SiteStructureTests
{
    [Fact]
    public void EditsAreKeptThroughStoreAndOpen()
    {
        SiteRootNode root = SiteRootNode.fromScratch();
        SiteDirectoryNode dir = root.addDirectory();
        dir.addNode();
        dir.addNode();
        dir.addBlock(Site.blockType("loginform"));
        // A second new page becomes "page1", and a block is named after its type.
        Assert.Equal(new[] { "page", "page1", "loginform" }, dir.children.Select(c => c.name));

        dir.children[1].name = "contact us";
        dir.children[0].delete();
        root.addDirectory().name = "news";
        dir.setProperty("navigation", "frame");

        SiteRootNode again = Site.open(Site.store(root));
        SiteDirectoryNode d = (SiteDirectoryNode)again.children[0];
        // The space in "contact us" comes back as an underscore, and the deleted page is gone.
        Assert.Equal(new[] { "contact_us", "loginform" }, d.children.Select(c => c.name));
        // The path is built from the new directory's name, "directory".
        Assert.Equal("/directory/contact_us", d.children[0].path);
        Assert.Equal("Login form", d.children[1].typeName);
        Assert.Equal("frame", d.navigationType.shortName);
        Assert.Equal("news", again.children[1].name);
    }

    [Fact]
    public void NavigationIsWrittenIntoTheDirectorysOwnIndexPage()
    {
        // The root has none of its own; d's own follows its subdirectory's.
        SiteRootNode root = Site.open("<web-app><directory name=\"d\"><directory name=\"e\"><index-page>link</index-page></directory><index-page>link</index-page></directory></web-app>");
        root.navigationType = NavigationType.getByShortName("frame");
        ((SiteDirectoryNode)root.children[0]).navigationType = NavigationType.getByShortName("javascript_external");

        SiteRootNode again = Site.open(Site.store(root));
        SiteDirectoryNode d = (SiteDirectoryNode)again.children[0];
        // Each of the three directories keeps its own type through the round trip, including e,
        // which was read as link.
        Assert.Equal(new[] { "frame", "javascript_external", "link" }, new[] { again, d, (SiteDirectoryNode)d.children[0] }.Select(n => n.navigationType.shortName));
    }

    [Fact]
    public void FillBuildsANewSiteWithTheChosenNavigationTypes()
    {
        SiteRootNode root = SiteRootNode.fromScratch();
        NavigationType[] types = { NavigationType.getByShortName("link"), NavigationType.getByShortName("frame") };
        // With depth 2 and 2 directories per level, the root gets 2 directories and each of those
        // gets 2 more, 6 in all; 2 pages each for the root and the 6 directories gives 14.
        root.depth = 2;
        root.pages = 2;
        root.directories = 2;
        root.navigationTypes = types;
        root.fill();

        SiteDirectoryNode[] dirs = Site.all(root).OfType<SiteDirectoryNode>().ToArray();
        Assert.Equal(2 + 4, dirs.Length);
        Assert.Equal(2 + 6 * 2, Site.all(root).Count(n => !(n is SiteDirectoryNode)));
        // Each directory and the root draw their type from the two given.
        Assert.All(dirs.Concat(new[] { root }), d => Assert.Contains(d.navigationType, types));

        // Each directory wrote its own type into its own index-page element.
        SiteRootNode again = Site.open(Site.store(root));
        // Site.all walks the tree in the same order before and after the round trip, so the types
        // are compared directory by directory.
        Assert.Equal(dirs.Select(d => d.navigationType), Site.all(again).OfType<SiteDirectoryNode>().Select(d => d.navigationType));
        Assert.Equal(root.navigationType, again.navigationType);
    }

    [Fact]
    public void ARoleClosedOnADirectoryIsStoredAsOneConstraint()
    {
        SiteRootNode root = SiteRootNode.fromScratch();
        SiteDirectoryNode dir = root.addDirectory();
        dir.addNode();
        root.security.addRole("user");
        root.security.addRole("admin");
        root.initSecurity();
        dir.toggleAccessibleTo("user");

        // The XML checked below comes from the second call, so storing twice must not add a second
        // constraint.
        Site.store(root);
        string xml = Site.store(root);
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml.TrimStart('\uFEFF'));
        XmlNodeList constraints = doc.GetElementsByTagName("security-constraint");
        Assert.Equal(1, constraints.Count);
        Assert.Equal("/directory", constraints[0]["web-resource-collection"]["url-pattern"].InnerText);
        // The constraint lists the role still allowed, "admin", not the closed one.
        Assert.Equal("admin", constraints[0]["security-role"].InnerText);

        SiteRootNode again = Site.open(xml);
        SiteNode page = ((SiteDirectoryNode)again.children[0]).children[0];
        // Closing "user" on the directory leaves the root open and also closes the page inside.
        Assert.True(again.accessibleTo("user"));
        Assert.False(again.children[0].accessibleTo("user"));
        Assert.False(page.accessibleTo("user"));
        Assert.True(page.accessibleTo("admin"));

        // Granting the role to the page opens the directory above it again.
        page.toggleAccessibleTo("user");
        Assert.True(again.children[0].accessibleTo("user"));
        Assert.True(page.accessibleTo("user"));
        // Once "user" is allowed again, every role reaches every node, and nothing is stored as a
        // constraint.
        Assert.Empty(Site.open(Site.store(again)).security.constraints);
    }
}
