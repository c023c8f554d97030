/*
 * Provides a fixed set of navigation types, each pairing a display name with a short name; the set
 * is built once, on first access, and can be searched by short name.
 */
using elrenor.sitestructure;

namespace elrenor.library
{
	public class NavigationType
	{
		public string name;
		public string shortName; 

		/// <summary>
		/// Stays null until all is first read; the getter then fills it and returns that same array
		/// on every later read.
		/// </summary>
		private static NavigationType[] _navtypes;
		private NavigationType(string n, string sn)
		{
			name = n;
			shortName = sn;
		}
		
		public static NavigationType[] all
		{
			get
			{
				if(_navtypes == null)
				{
					_navtypes = new NavigationType[]
						{
							new NavigationType("HTML Links", "link"),
							new NavigationType("Images as Links", "image"),
							new NavigationType("Link map", "map"),
							new NavigationType("Simple Javascript","javascript_simple"),
							new NavigationType("External Javascript","javascript_external"),
							new NavigationType("Non-link Javascript","javascript_onclick"),
							new NavigationType("Flash","flash"),
							new NavigationType("Java Applet","applet"),
							new NavigationType("Frame-based","frame"),
							new NavigationType("Inline frame-based","iframe"),
							new NavigationType("Search Form","searchform"),
							new NavigationType("Form with Captcha", "form_with_captcha"),
							new NavigationType("Predefined choice Form","form_fixed"),
							new NavigationType("Free text Form","form_text")
						};
				}
				return _navtypes;
			}
		}

		/// <summary>
		/// Searches all in declared order and returns the first type whose short name equals sn, or
		/// null when none matches.
		/// </summary>
		public static NavigationType getByShortName(string sn)
		{
			foreach(NavigationType nt in all)
			{
				if(nt.shortName == sn)
					return nt;
			}
			return null;
		}
		public override string ToString()
		{
			return name;
		}
	}
}
