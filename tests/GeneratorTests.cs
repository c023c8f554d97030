/*
 * Tests of the generator that build site trees in memory, write them through the shared Site
 * helper into a fresh temp folder, and read back the HTML pages and WEB-INF/web.xml. They also
 * check the shipped library's one template and its block type groups, that the text parser keeps
 * each page block apart, and that unknown block types, unknown parsers, unsupported blocks and a
 * navigation type the template lacks end in exceptions.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Xunit;

using elrenor.generator;
using elrenor.gui;
using elrenor.library;
using elrenor.parser;
using elrenor.sitestructure;

public class GeneratorTests
{
    [Fact]
    public void TheLibraryGivesTheTemplateAndItsBlockTypesInGroups()
    {
        // Single() fails on zero or several templates, so this also checks that the shipped
        // Library holds exactly one.
        Template t = Site.library.templatesList.Single();
        Assert.Equal("Basic", t.name);
        Assert.NotEmpty(t.description);

        TreeNode[] groups = GraphicalBuildingBlockTypeNode.allAvailable;
        Assert.Equal(new[] { "Database", "Security" }, groups.Select(g => g.Text));
        // The first child of the "Database" group is cast back to read its block type.
        GraphicalBuildingBlockTypeNode listing = (GraphicalBuildingBlockTypeNode)groups[0].Nodes[0];
        Assert.Equal("Table listing", listing.Text);
        // The block type's one parameter entry holds two strings, compared in order.
        Assert.Equal(new[] { "table", "test_table" }, listing.type.parameters.Single());
    }

    [Fact]
    public void GeneratesPagesBlocksNavigationsAndSecurity()
    {
        SiteRootNode root = SiteRootNode.fromScratch();
        root.addNode();
        root.children[0].name = "about";
        root.children[0].content = "All about us.";
        root.addBlock(Site.blockType("tablelisting"));
        root.addBlock(Site.blockType("loginform"));
        SiteDirectoryNode js = root.addDirectory();
        js.name = "js";
        // This directory's page must link navigation.js and the stylesheet one folder up.
        js.navigationType = NavigationType.getByShortName("javascript_external");
        js.addNode();
        SiteDirectoryNode frames = root.addDirectory();
        frames.name = "frames";
        frames.navigationType = NavigationType.getByShortName("frame");
        frames.addNode();
        root.security.addRole("user");
        root.initSecurity();
        // After initSecurity, this closes frames to "user", the only role, so web.xml is expected
        // to hold one constraint on "/frames*" that names no role.
        frames.toggleAccessibleTo("user");

        // Another program reading the template's index files does not keep it from being read.
        string dest;
        string lib = Site.library.templatesList[0].path;
        using (File.OpenRead(Path.Combine(lib, "buildingblocks", "index.xml")))
        using (File.OpenRead(Path.Combine(lib, "buildingblocks", "tablelisting", "index.xml")))
        using (File.OpenRead(Path.Combine(lib, "navigation", "frame", "index.xml")))
        {
            // Types are loaded again while the three index files are held open for reading.
            BuildingBlockType.loadTypes(Site.library);
            dest = Site.generate(root);
        }

        string index = File.ReadAllText(Path.Combine(dest, "index.html"));
        // The block pages and the extra loginform_error page are linked from index.html just like
        // the plain page and each directory's index.
        foreach (string target in new[] { "about.html", "tablelisting.html", "loginform.html", "loginform_error.html", "js/index.html", "frames/index.html" })
            Assert.Contains("href=\"" + target + "\"", index);
        Assert.Contains("All about us.", File.ReadAllText(Path.Combine(dest, "about.html")));
        Assert.Contains("Rows of test_table", File.ReadAllText(Path.Combine(dest, "tablelisting.html")));
        Assert.Contains("href=\"../style.css\"", File.ReadAllText(Path.Combine(dest, "js", "page.html")));
        Assert.Contains("src=\"navigation.js\"", File.ReadAllText(Path.Combine(dest, "js", "page.html")));
        Assert.Contains("<a href=\"page.html\">", File.ReadAllText(Path.Combine(dest, "js", "navigation.js")));
        Assert.Contains("src=\"main.html\"", File.ReadAllText(Path.Combine(dest, "frames", "index.html")));
        Assert.Contains("href=\"page.html\"", File.ReadAllText(Path.Combine(dest, "frames", "navigation.html")));

        // Every link of every page leads to a file that was written.
        foreach (string page in Directory.GetFiles(dest, "*.html", SearchOption.AllDirectories))
            foreach (Match m in Regex.Matches(File.ReadAllText(page), "(?:href|src)=\"([^\".]+\\.[a-z]+)\""))
                Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(page), m.Groups[1].Value)), page + " links to " + m.Groups[1].Value);

        XmlDocument web = new XmlDocument();
        web.Load(Path.Combine(dest, "WEB-INF", "web.xml"));
        // SelectSingleNode returns the first match, so only the first constraint's pattern is
        // checked.
        Assert.Equal("/frames*", web.SelectSingleNode("//security-constraint/web-resource-collection/url-pattern").InnerText);
        Assert.Equal(0, web.SelectNodes("//security-constraint//role-name").Count);
        Assert.Equal("BASIC", web.SelectSingleNode("//login-config/auth-method").InnerText);
        Assert.Equal("user", web.SelectSingleNode("//security-role/role-name").InnerText);
        // This is only reached when every assertion passes; a failing run leaves its folder in the
        // temp path.
        Directory.Delete(dest, true);
    }

    [Fact]
    public void EachPageBlockOfATextTemplateHoldsOnlyItsOwnText()
    {
        SiteRootNode root = SiteRootNode.fromScratch();
        Parser text = Parser.byName("text");
        // The parser needs pgen set before parse is called.
        text.pgen = new Generator(Site.library.templatesList[0], root, Path.GetTempPath()).pageGenerator;
        MemoryStream output = new MemoryStream();
        // Two page blocks go in; "first" must come out exactly once, so the second block's output
        // does not carry the first one's text.
        text.parse(new MemoryStream(Encoding.UTF8.GetBytes("#page\nfirst\n#endpage\n#page\nsecond\n#endpage\n")), output, root, null);

        string pages = Encoding.UTF8.GetString(output.ToArray());
        Assert.Single(Regex.Matches(pages, "first"));
    }

    [Fact]
    public void WhatTheTemplateCannotDoIsReported()
    {
        // "guestbook" is not among the loaded block types, so opening the site fails.
        Assert.Throws<BuildingBlockType.Unknown>(() => Site.open("<web-app><index-page>link</index-page><buildingblock name=\"g\" type=\"guestbook\"/></web-app>"));
        Assert.Throws<Parser.Unknown>(() => Parser.byName("html"));

        XmlDocument type = new XmlDocument();
        type.LoadXml("<buildingblock name=\"Guestbook\" type=\"Forms\" path=\"guestbook\"/>");
        SiteRootNode root = SiteRootNode.fromScratch();
        // This type is built straight from XML and is not in the template, so generate throws
        // Unsupported.
        root.addBlock(new BuildingBlockType(type.DocumentElement));
        Assert.Throws<BuildingBlock.Unsupported>(() => Site.generate(root));

        SiteRootNode flash = SiteRootNode.fromScratch();
        flash.navigationType = NavigationType.getByShortName("flash");
        // ThrowsAny also accepts subclasses such as FileNotFoundException.
        Assert.ThrowsAny<IOException>(() => Site.generate(flash));
    }
}
