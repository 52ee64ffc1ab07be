using System;
using System.Data;
using System.Windows.Forms;

namespace Interop.Office.Core
{
	/// <summary>
	/// 材料选择树：材料库 PMaterial 按规格分组，点选的材料名称填入所属的组合框
	/// </summary>
	internal class MaterialTree : Form
	{
		private ComboBox cmb;
		private TreeView tree = new TreeView();

		internal MaterialTree(ref ComboBox combo)
		{
			cmb = combo;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			tree.Dock = DockStyle.Fill;
			tree.HideSelection = false;
			Controls.Add(tree);
			DataTable dt = AllData.getDBMethod(dbnames.property).DBTable("select [规格],[名称] from [PMaterial] order by [规格] asc,[名称] asc");
			foreach (DataRow dr in dt.Rows)
			{
				string group = dr[0].ToString();
				TreeNode gn = tree.Nodes[group] ?? tree.Nodes.Add(group, group);
				gn.Nodes.Add(dr[1].ToString());
			}
			// 上次展开的分组
			foreach (string group in new cfgInfo().getValue("expanded", "MaterialTree.cfg").Split('|'))
			{
				if (tree.Nodes[group] != null) tree.Nodes[group].Expand();
			}
			tree.NodeMouseClick += new TreeNodeMouseClickEventHandler(tree_NodeMouseClick);
			Deactivate += delegate { Hide(); };
		}

		private void tree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (e.Node.Parent == null) return;
			cmb.Text = e.Node.Text;
			Hide();
		}

		/// <summary>
		/// 选中名称为 name 的材料
		/// </summary>
		internal void setCurrSelect(string name)
		{
			foreach (TreeNode gn in tree.Nodes)
			{
				foreach (TreeNode n in gn.Nodes)
				{
					if (n.Text == name)
					{
						tree.SelectedNode = n;
						return;
					}
				}
			}
		}

		/// <summary>
		/// 记下展开的分组，下次打开时照样展开
		/// </summary>
		internal void saveCurrTree()
		{
			string expanded = "";
			foreach (TreeNode gn in tree.Nodes)
			{
				if (gn.IsExpanded) expanded += gn.Name + "|";
			}
			new cfgInfo().setValue("expanded", expanded, "MaterialTree.cfg");
		}
	}
}
