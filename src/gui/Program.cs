using System;
using System.Threading;
using System.Windows.Forms;

using elrenor.library;

namespace elrenor.gui
{
	static class Program
	{
		/// <summary>
		/// Loads the template library and its building block types, runs the main window, and
		/// releases the templates once it has closed.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// What an action throws is shown, and the window it came from goes on.
			Application.ThreadException += delegate(object sender, ThreadExceptionEventArgs e)
			{
				new Alert(e.Exception.Message).ShowDialog(Form.ActiveForm);
			};

			Library library;
			try
			{
				library = new Library();
				BuildingBlockType.loadTypes(library);
			}
			catch (Exception e)
			{
				Application.Run(new Alert("The template library could not be loaded: " + e.Message));
				return;
			}
			Application.Run(new MainWindow(library));
			library.releaseTemplates();
		}
	}
}
