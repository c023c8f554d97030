using System.IO;

using elrenor.library;

namespace elrenor.generator
{
    /// <summary>
    /// Writes the template's page template around a block of text, which the page sees as the
    /// node's content.
    /// </summary>
    class PageGenerator
    {
        /// <summary>
        /// Wraps the node so the page template sees the text as its content; every other lookup
        /// goes to the node.
        /// </summary>
        private class ContentNode : EntityWithProperties
        {
            private EntityWithProperties _nd;
            private string _content;

            public ContentNode(EntityWithProperties nd, string content)
            {
                _nd = nd;
                _content = content;
            }

            public override string getProperty(string name)
            {
                if (name == "content") return _content;
                return _nd.getProperty(name);
            }

            public override string getRelativePathTo(string p)
            {
                return _nd.getRelativePathTo(p);
            }

            public override string name
            {
                get { return _nd.name; }
                set { _nd.name = value; }
            }
        }

        private Generator generator;

        public PageGenerator(Generator g)
        {
            generator = g;
        }

        public void generate(Stream output, string text, EntityWithProperties nd, Navigation nav)
        {
            using (FileStream input = new FileStream(generator.pageTemplate, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                generator.pageTemplateParser.parse(input, output, new ContentNode(nd, text), nav);
            }
        }
    }
}
