/*
 * Defines a base for entities that keep string properties in a dictionary, leaving the name and
 * relative-path lookup to subclasses, plus an exception for unknown properties.
 */
using System;
using System.Collections.Generic;

namespace elrenor.library
{
	public abstract class EntityWithProperties
	{
		protected Dictionary<string, string> properties = new Dictionary<string, string>();

		public abstract string name
		{
			set;
			get;
		}

		public virtual void setProperty(string name, string value)
		{
			properties [name] = value;
		}
		/// <summary>
		/// Returns null for an absent key rather than throwing.
		/// </summary>
		public virtual string getProperty(string key)
		{
			if(properties.ContainsKey(key))
				return properties[key];
			return null;
		}

		public abstract string getRelativePathTo(string p);
	}

	public class UnknownPropertyException : Exception
	{
		private string name;
		public UnknownPropertyException(string n) { name = n;}
		public override string Message { get { return "Unknown property "+name; } }
	}
}
