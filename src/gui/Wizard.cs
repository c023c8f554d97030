/*
 * Edits one directory's fill settings and, on OK, writes them to the node and has it fill itself.
 * The constructor shows the node's current depth, page and directory counts and navigation types;
 * okButton_Click reads them back from the controls. The window size is kept in the settings
 * between openings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using elrenor.library;
using elrenor.Properties;
using elrenor.sitestructure;

namespace elrenor.gui
{
	/// <summary>
	/// Sets a directory's targets, depth, pages, directories and the navigation types to draw
	/// from, then fills it up to them.
	/// </summary>
	class Wizard : Form
	{
		private Label depthLabel, pagesLabel, directoriesLabel, navigationLabel;
		private NumericUpDown depth, pages, directories;
		private CheckedListBox navigationTypes;
		private Button okButton, cancelButton;

		private SiteDirectoryNode _node;

		private void InitializeComponent()
		{
			this.depthLabel = new System.Windows.Forms.Label();
			this.pagesLabel = new System.Windows.Forms.Label();
			this.directoriesLabel = new System.Windows.Forms.Label();
			this.navigationLabel = new System.Windows.Forms.Label();
			this.depth = new System.Windows.Forms.NumericUpDown();
			this.pages = new System.Windows.Forms.NumericUpDown();
			this.directories = new System.Windows.Forms.NumericUpDown();
			this.navigationTypes = new System.Windows.Forms.CheckedListBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labels
			// 
			this.depthLabel.AutoSize = true;
			this.depthLabel.Location = new System.Drawing.Point(12, 14);
			this.depthLabel.Text = "Depth";
			this.pagesLabel.AutoSize = true;
			this.pagesLabel.Location = new System.Drawing.Point(12, 44);
			this.pagesLabel.Text = "Pages";
			this.directoriesLabel.AutoSize = true;
			this.directoriesLabel.Location = new System.Drawing.Point(12, 74);
			this.directoriesLabel.Text = "Directories";
			this.navigationLabel.AutoSize = true;
			this.navigationLabel.Location = new System.Drawing.Point(12, 104);
			this.navigationLabel.Text = "Navigation types";
			// 
			// depth, pages, directories
			// 
			this.depth.Location = new System.Drawing.Point(110, 12);
			this.depth.Maximum = 1000;
			this.depth.Name = "depth";
			this.depth.Size = new System.Drawing.Size(80, 22);
			this.pages.Location = new System.Drawing.Point(110, 42);
			this.pages.Maximum = 1000;
			this.pages.Name = "pages";
			this.pages.Size = new System.Drawing.Size(80, 22);
			this.directories.Location = new System.Drawing.Point(110, 72);
			this.directories.Maximum = 1000;
			this.directories.Name = "directories";
			this.directories.Size = new System.Drawing.Size(80, 22);
			// 
			// navigationTypes
			// 
			this.navigationTypes.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.navigationTypes.CheckOnClick = true;
			this.navigationTypes.Location = new System.Drawing.Point(12, 124);
			this.navigationTypes.Name = "navigationTypes";
			this.navigationTypes.Size = new System.Drawing.Size(250, 130);
			// 
			// okButton
			// 
			this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.okButton.Location = new System.Drawing.Point(96, 264);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(80, 27);
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(182, 264);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 27);
			this.cancelButton.Text = "Cancel";
			// 
			// Wizard
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(274, 303);
			this.Controls.Add(this.depthLabel);
			this.Controls.Add(this.pagesLabel);
			this.Controls.Add(this.directoriesLabel);
			this.Controls.Add(this.navigationLabel);
			this.Controls.Add(this.depth);
			this.Controls.Add(this.pages);
			this.Controls.Add(this.directories);
			this.Controls.Add(this.navigationTypes);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Wizard";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Fill";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public Wizard(SiteDirectoryNode node)
		{
			InitializeComponent();
			Size = Settings.Default.WizardSize;
			// The controls need this much room, whatever size was saved.
			MinimumSize = new System.Drawing.Size(290, 340);
			_node = node;
			Text = "Fill " + node.name;

			depth.Value = node.depth;
			pages.Value = node.pages;
			directories.Value = node.directories;
			// The node's types are put in a list so each available type can be ticked when the
			// node already has it.
			List<NavigationType> chosen = new List<NavigationType>(node.navigationTypes);
			foreach (NavigationType t in NavigationType.all)
				navigationTypes.Items.Add(t, chosen.Contains(t));
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			Settings.Default.WizardSize = Size;
			Settings.Default.Save();
			base.OnFormClosed(e);
		}

		/// <summary>
		/// The text is read, since Mono's NumericUpDown does not always take typed text into its
		/// Value.
		/// </summary>
		private static int read(NumericUpDown n)
		{
			// The decimal is cast to int, dropping any fraction; text that is not a number throws
			// here, before any value is written to the node.
			return (int)decimal.Parse(n.Text);
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			_node.depth = read(depth);
			_node.pages = read(pages);
			_node.directories = read(directories);
			List<NavigationType> chosen = new List<NavigationType>();
			foreach (NavigationType t in navigationTypes.CheckedItems)
				chosen.Add(t);
			// No ticked type is stored as null, not as an empty array.
			_node.navigationTypes = chosen.Count == 0 ? null : chosen.ToArray();
			_node.fill();
			// Setting DialogResult closes the modal dialog with OK.
			DialogResult = DialogResult.OK;
		}
	}
}
