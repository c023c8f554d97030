using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;

using elrenor.generator;
using elrenor.library;
using elrenor.sitestructure;

namespace elrenor.parser
{
	/// <summary>
	/// Base for template parsers; pgen is optional and only TextParser's page blocks use it.
	/// </summary>
	abstract class Parser
	{
		public PageGenerator pgen;
		public class Unknown : Exception
		{
			private string name;
			public Unknown(string n) : base("Unknown parser type "+n) { name = n;}
		}

		// this function is the only way to create parsers.
		// for now it is very simple. It might get more sophisticated in the future
		public static Parser byName(string name)
		{
			// Only "xml" and "text" are recognised; any other name, including null, throws
			// Unknown.
			if(name == "xml")
				return new XmlParser();
			if(name == "text")
				return new TextParser();
			throw new Unknown(name);
		}

		public abstract void parse(Stream input, Stream output, EntityWithProperties nd, Navigation n);
	}

	class XmlParser : Parser
	{
		private Navigation navigation;
		XmlDocument doc;

		/// <summary>
		/// The whole input must be one well-formed XML document; it is rewritten in memory and
		/// saved to output in a single pass.
		/// </summary>
		public override void parse(Stream input, Stream output, EntityWithProperties nd, Navigation n)
		{
			navigation = n;
			doc = new XmlDocument();
			doc.Load(input);
			traverse(doc.DocumentElement, nd);
			doc.Save(output);
			doc = null;
		}

		public void parseInline(XmlElement e, EntityWithProperties nd)
		{
			traverse(e, nd);
		}

		/// <summary>
		/// The three directive elements are replaced by generated nodes; any other element is only
		/// descended into.
		/// </summary>
		protected virtual void parseTag(XmlElement child, EntityWithProperties nd)
		{
			if(child.Name == "evaluate")
				evaluate(child, nd);
			else if (child.Name == "insert-navigation")
				insertNavigation(child, nd);
			else if (child.Name == "insert-content")
				insertContent(child, nd);
			else traverse(child, nd);
		}

		// only element nodes are interesting
		protected void traverse(XmlElement xmlElement, EntityWithProperties nd)
		{
			// Children are copied to a list first because parseTag inserts and removes siblings,
			// and changing ChildNodes while enumerating it breaks the enumeration.
			List<XmlNode> toProcess = new List<XmlNode>();
			foreach(XmlNode child in xmlElement.ChildNodes)
			{
				if(child is XmlElement)
					toProcess.Add(child);
			}
			foreach(XmlNode child in toProcess)
			{
				parseTag((XmlElement)child, nd);
			}
		}

		/// <summary>
		/// Replaces child with the parsed fragment; xml must be a well-formed fragment or setting
		/// InnerXml throws XmlException.
		/// </summary>
		private void replaceChildWithXml(XmlNode parent, XmlNode child, string xml)
		{
			// create a fake parent node, so it can accept inner xml.
			XmlNode fake = parent.OwnerDocument.CreateElement("z");
			// The wrapper accepts several top-level nodes and loose text, and is never attached to
			// the document.
			fake.InnerXml = xml;
			// move all its child to the parent, even text nodes, we don't want those.
			List<XmlNode> toProcess = new List<XmlNode>();
			foreach(XmlNode node in fake.ChildNodes)
			{
				toProcess.Add(node);
			}
			foreach(XmlNode node in toProcess)
			{
				fake.RemoveChild(node);
				// Inserting each node before child keeps the fragment in its original order; child
				// is removed only once all nodes are placed.
				parent.InsertBefore(node, child);
				if(node is XmlElement)
				{
					if(node.Attributes["xmlns"] == null)
						node.Attributes.Append(node.OwnerDocument.CreateAttribute("xmlns"));
					// Every top-level element of the fragment gets the XHTML namespace attribute,
					// even if it already had another value.
					node.Attributes["xmlns"].Value = "http://www.w3.org/1999/xhtml";
				}
			}
			parent.RemoveChild(child);
		}
		private void insertContent(XmlElement xmlElement, EntityWithProperties nd)
		{
			// pretend the content is well formed xml. This allows us to use a regular xml parser.
			replaceChildWithXml(xmlElement.ParentNode, xmlElement, nd.getProperty("content"));
		}
		private void insertNavigation(XmlElement xmlElement, EntityWithProperties nd)
		{
			// Without a navigation the placeholder is removed and nothing is inserted.
			replaceChildWithXml(xmlElement.ParentNode, xmlElement, (navigation != null ?navigation.text : ""));
		}
		/// <summary>
		/// Optional attributes: tag limits substitution to children with that element name;
		/// property names the attribute that receives the value instead of the text.
		/// </summary>
		protected void evaluate(XmlElement xmlElement, EntityWithProperties nd)
		{
			string tag 	= xmlElement.Attributes["tag"	] != null ? xmlElement.Attributes["tag"	].Value : null;
			string prop = xmlElement.Attributes["property"	] != null ? xmlElement.Attributes["property"	].Value : null;
			string value = "";

			bool abort = true;

			// A nested evaluate leaves its output inside this element, so the scan restarts to
			// give that output this element's substitution too. Property and relative-path
			// children stay in place and are read again on each pass.
			while(abort)
			{
				abort = false;
				List<XmlElement> toProcess = new List<XmlElement>();
				foreach(XmlNode child in xmlElement.ChildNodes)
				{
					if(child is XmlElement)
						toProcess.Add((XmlElement)child);
				}
				foreach(XmlElement child in toProcess)
				{
					// A value applies only to the children after it, and the name or to attribute
					// must be present.
					if(child.Name == "property")
						value= nd.getProperty(child.Attributes["name"].Value);
					else if(child.Name == "relative-path")
						value = nd.getRelativePathTo(child.Attributes["to"].Value);
					else if(child.Name == "evaluate")
					{
						abort=true;
						evaluate(child,nd);
						break;
					}
					else 
					{
						// With tag="a" and property="href" and value "../x", <a href="%/p.html"/>
						// becomes href="../x/p.html". Replacing InnerText drops any markup inside
						// the child.
						if (tag == null || tag == child.Name)
						{
							//ok to replace
							// replace inside the tag
							if(prop == null)
								child.InnerText = child.InnerText.Replace("%", value);
							else if (child.Attributes[prop] != null)
								child.Attributes[prop].Value = child.Attributes[prop].Value.Replace("%", value);
							else
							{
								// create the new property
								XmlAttribute attr = child.OwnerDocument.CreateAttribute(prop);
								attr.Value = value;
								child.Attributes.Append(attr);
							}
							// Moved ahead of the evaluate element so the output keeps its order
							// and survives the removal of that element.
							child.ParentNode.RemoveChild(child);
							xmlElement.ParentNode.InsertBefore(child, xmlElement);
						}
						else
						{
							// otherwise just send it out
							child.ParentNode.RemoveChild(child);
							xmlElement.ParentNode.InsertBefore(child, xmlElement);
						}
					}
					
				}
			}

			// remove current node
			xmlElement.ParentNode.RemoveChild(xmlElement);
		}
	}


	/// <summary>
	/// Line-based templates: lines starting with '#' are directives, all other lines are copied
	/// with pending replacements applied.
	/// </summary>
	class TextParser : Parser
	{
		Navigation n;
		protected Dictionary<string, string> replacers;

		public override void parse(Stream input, Stream output, EntityWithProperties nd, Navigation n)
		{
			this.n = n;
			StringWriter sw = new StringWriter ();
			StreamReader sr = new StreamReader (input);
			TextWriter sw1 = new StreamWriter(output);
			// Replacements from #evaluate apply only to the next plain line and are cleared after
			// it.
			replacers = new Dictionary<string, string>();
			while (!sr.EndOfStream)
			{
				string line = sr.ReadLine ();
				// A lone "#" is one character long and is treated as plain text.
				if(line.Length > 1 && line [0] == '#')
				{
					//special tag, work on
					if(!execute(line, sr, sw1, nd))
					{
						//did not process it

						if(line.Split(' ')[0] == "#page")
						{
							// Flushed before output is redirected into the buffer so earlier text
							// reaches the stream before pgen writes to it.
							sw1.Flush();
							sw1 = sw;
						}
						else if(line.Split(' ')[0] == "#endpage")
						{
							// Without pgen the buffered page is not written anywhere.
							if(pgen != null)
								pgen.generate(output, sw.ToString(), nd, n);
							sw = new StringWriter();
							sw1 = new StreamWriter(output);
						}
					}
				}
				else
				{
					//simple tag, replace and output
					foreach(string key in replacers.Keys)
					{
						// With "#evaluate relative-path-to /img" on a page one folder below the
						// root, "%/a.png" becomes "../img/a.png".
						line = line.Replace(key, replacers[key]);
					}
					sw1.Write (line);
					sw1.WriteLine();
					replacers.Clear();
				}
			}
			sw1.Flush();
		}

		// this is the default comportment
		protected virtual bool execute(string line, TextReader sr, TextWriter sw, EntityWithProperties nd)
		{
			// #evaluate needs at least three words; fewer throw IndexOutOfRangeException. With
			// "property", every occurrence of the property name in the next line is replaced.
			string[] words = line.Split (' ');
			if (words[0] == "#evaluate")
			{
				if (words[1] == "property")
					replacers[words[2]] = nd.getProperty(words[2]);
				else if( words[1] == "relative-path-to")
					replacers["%"] = nd.getRelativePathTo(words[2]);
			}
			else if (words[0] == "#insert-content")
			{
				// get the property first. this might evaluate other data;
				nd.getProperty("pageText");
				// pageText is written before content with no separator; a null property writes
				// nothing.
				sw.Write(nd.getProperty("pageText"));
				sw.Write(nd.getProperty("content"));
			}
			else if (words[0] =="#insert-navigation")
			{
				if(n != null)
					sw.Write(n.text);
			}
			else return false;
			// True means the line was consumed; false leaves #page and #endpage to parse.
			return true;
		}
	}

	/// <summary>
	/// Adds the security directives on top of the TextParser directives; sec is required.
	/// </summary>
	class SecurityParser : TextParser
	{
		private SiteSecurityNode sec;
		public SecurityParser(SiteSecurityNode secn)
		{
			sec = secn;
		}

		protected override bool execute(string line, TextReader sr, TextWriter sw, EntityWithProperties nd)
		{
			if(!base.execute(line, sr, sw, nd))
			{
				string[] words = line.Split (' ');
				// The lines between two #security-constraint markers are replayed once per
				// constraint, and the closing marker is consumed. If the marker is missing,
				// ReadLine returns null at end of input and StartsWith throws.
				if(words[0] == "#security-constraint")
				{
					// copy all the lines until the next security constraint, and pass to the constraints
					StringWriter constraint = new StringWriter();
					while(true)
					{
						string line2 = sr.ReadLine();
						if(line2.StartsWith("#security-constraint"))
							break;
						constraint.WriteLine(line2);
						
					}
					constraint.Flush();
					securityConstraints(constraint.ToString(), sw, nd);
					return true;
				}
				else if(words[0] == "#security-role")
				{
					// read the next line, and instantiate it as many times as there are roles.
					string template = sr.ReadLine();
					// The line after the directive is the template; it is written once per role,
					// and nothing is written when there are no roles.
					foreach(string role in sec.roles)
					{
						sw.WriteLine(template.Replace("%",role));
					}
				}
				else if(words[0] == "#auth-method")
				{
					// read the next line, and replace the % with the auth method
					string template = sr.ReadLine();
					// For example, a loginConfig of "basic" writes "BASIC".
					sw.WriteLine(template.Replace("%", sec.loginConfig.ToUpper()));
				}
				return false;
			}
			// line was processed by base class
			return true;
		}
		/// <summary>
		/// A fresh reader per constraint makes the whole block repeat for each constraint.
		/// </summary>
		private void securityConstraints(string s, TextWriter sw, EntityWithProperties nd)
		{
			foreach(SiteSecurityConstraintNode cons in sec.constraints)
			{
				StringReader sr = new StringReader(s);
				// parse this string, with all of its lines.
				for(string line = sr.ReadLine(); line != null; line = sr.ReadLine())
				{
					if(line.Length > 1 && line [0] == '#')
					{
						//special tag, work on
						if(line.StartsWith("#url-pattern"))
						{
							string template = sr.ReadLine();
							// this lists the protected paths. replicate the template for each one
							foreach(XmlNode url in cons.wrc.patterns)
							{
								sw.WriteLine(template.Replace("%",url.InnerXml+"*"));
							}
						}
						else if(line.StartsWith("#role-name"))
						{
							// for each role, replicate the template
							string template = sr.ReadLine();
							foreach(string role in cons.roles)
							{
								sw.WriteLine(template.Replace("%", role));
							}
						}
						else execute(line, sr, sw, nd);
					}
					else
					{
						//simple tag, replace and output
						foreach(string key in replacers.Keys)
						{
							line = line.Replace(key, replacers[key]);
						}
						sw.Write (line);
						sw.WriteLine();
						// Uses the same replacers as the base class, so an #evaluate inside the
						// block affects the next plain line.
						replacers.Clear();
					}
				}
			}
		}
	}
}
