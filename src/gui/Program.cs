using System;

using elrenor.library;

namespace elrenor.gui
{
	static class Program
	{
		/// <summary>
		/// Loads the template library and its building block types, then releases the templates.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Library library = new Library();
			BuildingBlockType.loadTypes(library);
			library.releaseTemplates();
		}
	}
}
