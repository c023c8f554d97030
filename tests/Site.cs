using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

using elrenor.generator;
using elrenor.library;
using elrenor.sitestructure;

// The library and the block types are loaded once for the whole process, from the working folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What the tests share: the shipped Library, read as the program reads it, and a site's way
/// through store, open and generate.
/// </summary>
static class Site
{
    public static readonly Library library;

    static Site()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Library", "index.xml"))) dir = Path.GetDirectoryName(dir);
        Environment.CurrentDirectory = Path.Combine(dir, "tests");
        library = new Library();
        BuildingBlockType.loadTypes(library);
    }

    // Through here, so the types are loaded before the first one is asked for.
    public static BuildingBlockType blockType(string shortName)
    {
        return BuildingBlockType.getByShortName(shortName);
    }

    public static string store(SiteRootNode root)
    {
        MemoryStream ms = new MemoryStream();
        root.store(ms);
        return Encoding.UTF8.GetString(ms.ToArray());
    }

    public static SiteRootNode open(string xml)
    {
        return SiteRootNode.fromStream(new MemoryStream(Encoding.UTF8.GetBytes(xml.TrimStart('\uFEFF'))));
    }

    public static string generate(SiteRootNode root)
    {
        string dest = Path.Combine(Path.GetTempPath(), "elrenor-" + Guid.NewGuid());
        new Generator(library.templatesList[0], root, dest).generate();
        return dest;
    }

    public static IEnumerable<SiteNode> all(SiteDirectoryNode dir)
    {
        foreach (SiteNode nd in dir.children)
        {
            yield return nd;
            if (nd is SiteDirectoryNode)
                foreach (SiteNode sub in all((SiteDirectoryNode)nd)) yield return sub;
        }
    }
}
