using System;

using elrenor.library;

namespace elrenor.generator
{
    /// <summary>
    /// One link of a navigation: the property "name" is its label and "target" its path relative
    /// to the directory.
    /// </summary>
    class NavigationEntry : EntityWithProperties
    {
        public NavigationEntry(string name, string target)
        {
            properties["name"] = name;
            properties["target"] = target;
        }

        public override string name
        {
            get { return properties["name"]; }
            set { properties["name"] = value; }
        }

        public override string getRelativePathTo(string p)
        {
            throw new NotSupportedException("A navigation entry has no place in the site.");
        }
    }
}
