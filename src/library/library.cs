/*
 * Loads the template library from index.xml, turning each template element into a Template with a
 * full path, and can release every loaded template.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.CodeDom.Compiler;

namespace elrenor.library
{
	public class Library
	{
		private string libPath;
		private List<Template> tmplList=null;

		public List<Template> templatesList
		{
			get { return tmplList; }
		}

		public Library()
		{
			// The library folder is ../Library relative to the current directory, so a working
			// directory of /app/bin gives /app/Library.
			libPath = Path.Combine (Path.Combine(System.Environment.CurrentDirectory, ".."), "Library");
			libPath = Path.GetFullPath (libPath);

			XmlDocument doc = new XmlDocument();
			
			doc.Load(Path.GetFullPath(Path.Combine(libPath, "index.xml")));
			
			tmplList = new List<Template>();

			foreach(XmlNode node in doc.DocumentElement.ChildNodes)
			{
				if(node.Name == "template")
				{
					// The path attribute is resolved against the library folder, and a missing
					// name or path attribute gives a null lookup, so reading its Value throws.
					Template tmpl = new Template(node.Attributes["name"].Value, Path.GetFullPath(Path.Combine(libPath, node.Attributes["path"].Value)));
					tmplList.Add(tmpl);
					if(node.Attributes["description"] != null)
						tmpl.description = node.Attributes["description"].Value;
				}
			}
		}

		public void releaseTemplates()
		{
			// release each template lock
			foreach(Template tmpl in templatesList)
			{
				tmpl.release();
			}
		}
	}
}
