/*
 * Edits the site tree held in root and writes it out through one generator per template of the
 * library. Each edit handler changes the site model first and then calls rebuildTree, which
 * rebuilds the tree control from root, selects the same node object again and refills the property
 * grid through showNode. The security tab is refilled only while it is shown, or when it is
 * chosen. The showing flag is raised while controls are filled from the site, so their change
 * events do not write back into it. A fileName of null marks a site not yet saved, which sends
 * Save through Save As.
 */
using System;
using System.IO;
using System.Windows.Forms;

using elrenor.generator;
using elrenor.library;
using elrenor.Properties;
using elrenor.sitestructure;

namespace elrenor.gui
{
	/// <summary>
	/// The site tree and the building block types on the left; the selected node's properties and
	/// the site's security on the right.
	/// </summary>
	class MainWindow : Form
	{
		private MenuStrip menu;
		private ToolStripMenuItem fileMenu, newItem, openItem, saveItem, saveAsItem, generateMenu, exitItem;
		private ToolStripMenuItem siteMenu, addDirectoryItem, addPageItem, deleteItem, fillItem;
		private SplitContainer split, treeSplit;
		private TreeView siteTree, blockTree;
		private TabControl tabs;
		private TabPage propertiesPage, securityPage;
		private Panel securityPanel;
		private DataGridView properties;
		private CheckedListBox roles;
		private TextBox roleName;
		private Button addRoleButton, dropSecurityButton;
		private ComboBox loginMethod;
		private Label loginLabel;

		/// <summary>
		/// The site being edited; open replaces it whole.
		/// </summary>
		private SiteRootNode root;
		private string fileName;
		// Set while the controls are filled from the site, so their change events are not taken
		// for the user's.
		private bool showing;

		private void InitializeComponent()
		{
			this.menu = new System.Windows.Forms.MenuStrip();
			this.fileMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.newItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveAsItem = new System.Windows.Forms.ToolStripMenuItem();
			this.generateMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.exitItem = new System.Windows.Forms.ToolStripMenuItem();
			this.siteMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.addDirectoryItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addPageItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fillItem = new System.Windows.Forms.ToolStripMenuItem();
			this.split = new System.Windows.Forms.SplitContainer();
			this.treeSplit = new System.Windows.Forms.SplitContainer();
			this.siteTree = new System.Windows.Forms.TreeView();
			this.blockTree = new System.Windows.Forms.TreeView();
			this.tabs = new System.Windows.Forms.TabControl();
			this.propertiesPage = new System.Windows.Forms.TabPage();
			this.securityPage = new System.Windows.Forms.TabPage();
			this.properties = new System.Windows.Forms.DataGridView();
			this.roles = new System.Windows.Forms.CheckedListBox();
			this.securityPanel = new System.Windows.Forms.Panel();
			this.roleName = new System.Windows.Forms.TextBox();
			this.addRoleButton = new System.Windows.Forms.Button();
			this.loginLabel = new System.Windows.Forms.Label();
			this.loginMethod = new System.Windows.Forms.ComboBox();
			this.dropSecurityButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// menu
			// 
			this.fileMenu.Text = "&File";
			this.fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.newItem, this.openItem, this.saveItem, this.saveAsItem, this.generateMenu, this.exitItem});
			this.newItem.Text = "&New";
			this.newItem.Click += new System.EventHandler(this.newItem_Click);
			this.openItem.Text = "&Open...";
			this.openItem.Click += new System.EventHandler(this.openItem_Click);
			this.saveItem.Text = "&Save";
			this.saveItem.Click += new System.EventHandler(this.saveItem_Click);
			this.saveAsItem.Text = "Save &As...";
			this.saveAsItem.Click += new System.EventHandler(this.saveAsItem_Click);
			this.generateMenu.Text = "&Generate";
			this.exitItem.Text = "E&xit";
			this.exitItem.Click += new System.EventHandler(this.exitItem_Click);
			this.siteMenu.Text = "S&ite";
			this.siteMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.addDirectoryItem, this.addPageItem, this.deleteItem, this.fillItem});
			this.addDirectoryItem.Text = "Add &directory";
			this.addDirectoryItem.Click += new System.EventHandler(this.addDirectoryItem_Click);
			this.addPageItem.Text = "Add &page";
			this.addPageItem.Click += new System.EventHandler(this.addPageItem_Click);
			this.deleteItem.Text = "D&elete";
			this.deleteItem.Click += new System.EventHandler(this.deleteItem_Click);
			this.fillItem.Text = "&Fill...";
			this.fillItem.Click += new System.EventHandler(this.fillItem_Click);
			this.menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.fileMenu, this.siteMenu });
			this.menu.Name = "menu";
			// 
			// split
			// 
			this.split.Dock = System.Windows.Forms.DockStyle.Fill;
			this.split.Name = "split";
			this.split.Size = new System.Drawing.Size(680, 290);
			this.split.SplitterDistance = 260;
			this.split.Panel1.Controls.Add(this.treeSplit);
			this.split.Panel2.Controls.Add(this.tabs);
			// 
			// treeSplit
			// 
			this.treeSplit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeSplit.Name = "treeSplit";
			this.treeSplit.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.treeSplit.Size = new System.Drawing.Size(260, 290);
			this.treeSplit.SplitterDistance = 160;
			this.treeSplit.Panel1.Controls.Add(this.siteTree);
			this.treeSplit.Panel2.Controls.Add(this.blockTree);
			// 
			// siteTree
			// 
			this.siteTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.siteTree.HideSelection = false;
			this.siteTree.Name = "siteTree";
			this.siteTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.siteTree_AfterSelect);
			// 
			// blockTree
			// 
			this.blockTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.blockTree.Name = "blockTree";
			this.blockTree.ShowNodeToolTips = true;
			this.blockTree.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.blockTree_NodeMouseDoubleClick);
			// 
			// tabs
			// 
			this.tabs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabs.Name = "tabs";
			this.tabs.TabPages.Add(this.propertiesPage);
			this.tabs.TabPages.Add(this.securityPage);
			this.tabs.SelectedIndexChanged += new System.EventHandler(this.tabs_SelectedIndexChanged);
			this.propertiesPage.Text = "Properties";
			this.propertiesPage.Controls.Add(this.properties);
			this.securityPage.Text = "Security";
			this.securityPage.Padding = new System.Windows.Forms.Padding(6);
			this.securityPage.Controls.Add(this.roles);
			this.securityPage.Controls.Add(this.securityPanel);
			// 
			// securityPanel
			// 
			this.securityPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.securityPanel.Name = "securityPanel";
			this.securityPanel.Size = new System.Drawing.Size(380, 100);
			this.securityPanel.Controls.Add(this.roleName);
			this.securityPanel.Controls.Add(this.addRoleButton);
			this.securityPanel.Controls.Add(this.loginLabel);
			this.securityPanel.Controls.Add(this.loginMethod);
			this.securityPanel.Controls.Add(this.dropSecurityButton);
			// 
			// properties
			// 
			this.properties.AllowUserToAddRows = false;
			this.properties.AllowUserToDeleteRows = false;
			this.properties.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.properties.ColumnCount = 2;
			this.properties.Columns[0].HeaderText = "Property";
			this.properties.Columns[0].ReadOnly = true;
			this.properties.Columns[1].HeaderText = "Value";
			this.properties.Dock = System.Windows.Forms.DockStyle.Fill;
			this.properties.Name = "properties";
			this.properties.RowHeadersVisible = false;
			this.properties.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.properties_CellValueChanged);
			// 
			// roles
			// 
			this.roles.CheckOnClick = true;
			this.roles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.roles.Name = "roles";
			this.roles.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.roles_ItemCheck);
			// 
			// roleName
			// 
			this.roleName.Location = new System.Drawing.Point(0, 8);
			this.roleName.Name = "roleName";
			this.roleName.Size = new System.Drawing.Size(150, 22);
			// 
			// addRoleButton
			// 
			this.addRoleButton.Location = new System.Drawing.Point(156, 6);
			this.addRoleButton.Name = "addRoleButton";
			this.addRoleButton.Size = new System.Drawing.Size(90, 27);
			this.addRoleButton.Text = "Add role";
			this.addRoleButton.Click += new System.EventHandler(this.addRoleButton_Click);
			// 
			// loginLabel
			// 
			this.loginLabel.AutoSize = true;
			this.loginLabel.Location = new System.Drawing.Point(0, 42);
			this.loginLabel.Name = "loginLabel";
			this.loginLabel.Text = "Login method";
			// 
			// loginMethod
			// 
			this.loginMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.loginMethod.Items.AddRange(new object[] { "basic", "form", "digest", "client-cert" });
			this.loginMethod.Location = new System.Drawing.Point(104, 38);
			this.loginMethod.Name = "loginMethod";
			this.loginMethod.Size = new System.Drawing.Size(142, 24);
			this.loginMethod.SelectedIndexChanged += new System.EventHandler(this.loginMethod_SelectedIndexChanged);
			// 
			// dropSecurityButton
			// 
			this.dropSecurityButton.Location = new System.Drawing.Point(0, 70);
			this.dropSecurityButton.Name = "dropSecurityButton";
			this.dropSecurityButton.Size = new System.Drawing.Size(120, 27);
			this.dropSecurityButton.Text = "Drop security";
			this.dropSecurityButton.Click += new System.EventHandler(this.dropSecurityButton_Click);
			// 
			// MainWindow
			// 
			this.ClientSize = new System.Drawing.Size(680, 314);
			this.Controls.Add(this.split);
			this.Controls.Add(this.menu);
			this.MainMenuStrip = this.menu;
			this.Name = "MainWindow";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public MainWindow(Library library)
		{
			InitializeComponent();
			Size = Settings.Default.MainSize;

			foreach (Template t in library.templatesList)
			{
				ToolStripMenuItem item = new ToolStripMenuItem(t.name);
				item.ToolTipText = t.description;
				item.Tag = t;
				// Each template gets its own Generate entry, and generateItem_Click reads the
				// template back from the item's Tag.
				item.Click += new EventHandler(generateItem_Click);
				generateMenu.DropDownItems.Add(item);
			}
			blockTree.Nodes.AddRange(GraphicalBuildingBlockTypeNode.allAvailable);
			blockTree.ExpandAll();

			open(SiteRootNode.fromScratch(), null);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			Settings.Default.MainSize = Size;
			Settings.Default.Save();
			base.OnFormClosed(e);
		}

		private void open(SiteRootNode r, string file)
		{
			root = r;
			fileName = file;
			Text = "Site structure - " + (file == null ? "new" : Path.GetFileName(file));
			// Clearing the selection makes selected fall back to the new root, so rebuildTree does
			// not look for a node of the old site in the new tree.
			siteTree.SelectedNode = null;
			rebuildTree();
		}

		private SiteNode selected
		{
			// With nothing selected the root stands for the selection, so the menu actions then
			// work on the whole site.
			get { return siteTree.SelectedNode == null ? root : (SiteNode)siteTree.SelectedNode.Tag; }
		}

		private SiteDirectoryNode selectedDirectory
		{
			// A page or block is taken through its parent, so nodes added while it is selected go
			// beside it.
			get { return selected is SiteDirectoryNode ? (SiteDirectoryNode)selected : selected.parent; }
		}

		/// <summary>
		/// Builds the site tree anew and selects the node that was selected, or the root.
		/// </summary>
		private void rebuildTree()
		{
			// The selection is read before the nodes are cleared, since it points into the nodes
			// being removed.
			SiteNode sel = selected;
			siteTree.BeginUpdate();
			siteTree.Nodes.Clear();
			siteTree.Nodes.Add(treeNode(root));
			siteTree.ExpandAll();
			// find matches by reference, so a node that is no longer in the site, such as a
			// deleted one, leaves the root selected.
			siteTree.SelectedNode = find(siteTree.Nodes[0], sel) ?? siteTree.Nodes[0];
			siteTree.EndUpdate();
			showNode();
		}

		private TreeNode treeNode(SiteNode nd)
		{
			TreeNode t = new TreeNode(nd.name);
			t.Tag = nd;
			if (nd is SiteDirectoryNode)
				foreach (SiteNode child in ((SiteDirectoryNode)nd).children)
					t.Nodes.Add(treeNode(child));
			return t;
		}

		private TreeNode find(TreeNode t, SiteNode nd)
		{
			// Depth-first from t; the first node whose Tag is nd wins, and null comes back when
			// none is.
			if (t.Tag == nd) return t;
			foreach (TreeNode child in t.Nodes)
			{
				TreeNode found = find(child, nd);
				if (found != null) return found;
			}
			return null;
		}

		private void showNode()
		{
			showing = true;
			properties.Rows.Clear();
			foreach (string[] p in selected.allProperties)
			{
				// Each entry is a key and value pair; the row is made read-only where the node
				// says that key cannot be edited.
				int i = properties.Rows.Add(p[0], p[1]);
				properties.Rows[i].ReadOnly = selected.isPropertyReadOnly(p[0]);
			}
			showing = false;
			// A hidden security tab is left as it is; tabs_SelectedIndexChanged fills it when it
			// is chosen.
			if (tabs.SelectedTab == securityPage) showSecurity();
		}

		private void showSecurity()
		{
			showing = true;
			roles.Items.Clear();
			foreach (string role in root.security.roles)
				roles.SetItemChecked(roles.Items.Add(role), selected.accessibleTo(role));
			loginMethod.SelectedItem = root.security.loginConfig;
			showing = false;
		}

		private void siteTree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			showNode();
		}

		private void tabs_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (tabs.SelectedTab == securityPage) showSecurity();
		}

		private void properties_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			// A negative row index is the header row, which holds no property.
			if (showing || e.RowIndex < 0) return;
			string key = (string)properties.Rows[e.RowIndex].Cells[0].Value;
			// A cleared cell gives null, which is stored as an empty string.
			string value = (string)properties.Rows[e.RowIndex].Cells[1].Value ?? "";
			if (key == "name")
			{
				// The name is assigned only when it differs from the node's present name.
				if (value != selected.name) selected.name = value;
			}
			else if (key == "content")
				selected.content = value;
			else
				selected.setProperty(key, value);
			// The grid is not refilled from inside its own event.
			BeginInvoke(new MethodInvoker(rebuildTree));
		}

		private void blockTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (e.Node is GraphicalBuildingBlockTypeNode)
			{
				// Only block type nodes carry a type; double clicks on other nodes of the block
				// tree do nothing.
				selectedDirectory.addBlock(((GraphicalBuildingBlockTypeNode)e.Node).type);
				rebuildTree();
			}
		}

		private void roles_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (showing) return;
			selected.toggleAccessibleTo((string)roles.Items[e.Index]);
			// The ticks are set anew once this check has been applied.
			BeginInvoke(new MethodInvoker(showSecurity));
		}

		/// <summary>
		/// The toggles so far are kept as constraints, so the new role is admitted wherever no
		/// constraint closes the path.
		/// </summary>
		private void addRoleButton_Click(object sender, EventArgs e)
		{
			if (roleName.Text.Trim() == "") return;
			root.security.rescan();
			root.security.addRole(roleName.Text.Trim());
			root.initSecurity();
			roleName.Clear();
			showSecurity();
		}

		private void loginMethod_SelectedIndexChanged(object sender, EventArgs e)
		{
			// SelectedItem is null when no entry is chosen, and that is not written to the site.
			if (!showing && loginMethod.SelectedItem != null) root.security.loginConfig = (string)loginMethod.SelectedItem;
		}

		private void dropSecurityButton_Click(object sender, EventArgs e)
		{
			// The view then leaves the security tab; choosing it again refills it from the site.
			root.dropSecurity();
			tabs.SelectedTab = propertiesPage;
		}

		private void newItem_Click(object sender, EventArgs e)
		{
			open(SiteRootNode.fromScratch(), null);
		}

		private void openItem_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "Site structure (*.xml)|*.xml|All files (*.*)|*.*";
			if (dialog.ShowDialog(this) == DialogResult.OK)
				open(SiteRootNode.fromStream(new FileStream(dialog.FileName, FileMode.Open, FileAccess.Read)), dialog.FileName);
		}

		private void saveItem_Click(object sender, EventArgs e)
		{
			// Save As sets fileName and then comes back here to write the file.
			if (fileName == null)
			{
				saveAsItem_Click(sender, e);
				return;
			}
			using (FileStream fs = new FileStream(fileName, FileMode.Create))
			{
				root.store(fs);
			}
		}

		private void saveAsItem_Click(object sender, EventArgs e)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Filter = "Site structure (*.xml)|*.xml|All files (*.*)|*.*";
			// On cancel the file name and the title stay as they were.
			if (dialog.ShowDialog(this) != DialogResult.OK) return;
			fileName = dialog.FileName;
			Text = "Site structure - " + Path.GetFileName(fileName);
			saveItem_Click(sender, e);
		}

		private void generateItem_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			dialog.Description = "The folder the site is written into";
			if (dialog.ShowDialog(this) == DialogResult.OK)
				new Generator((Template)((ToolStripItem)sender).Tag, root, dialog.SelectedPath).generate();
		}

		private void exitItem_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void addDirectoryItem_Click(object sender, EventArgs e)
		{
			selectedDirectory.addDirectory();
			rebuildTree();
		}

		private void addPageItem_Click(object sender, EventArgs e)
		{
			selectedDirectory.addNode();
			rebuildTree();
		}

		private void deleteItem_Click(object sender, EventArgs e)
		{
			// The root cannot be deleted.
			if (selected == root) return;
			SiteNode nd = selected;
			// With the selection cleared first, rebuildTree selects the root after the node is
			// gone.
			siteTree.SelectedNode = null;
			nd.delete();
			rebuildTree();
		}

		private void fillItem_Click(object sender, EventArgs e)
		{
			// The tree is rebuilt whatever the dialog returns, since only OK changes the
			// directory.
			new Wizard(selectedDirectory).ShowDialog(this);
			rebuildTree();
		}
	}
}
