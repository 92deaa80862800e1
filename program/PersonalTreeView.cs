using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

namespace workingTitle
{
	/// <summary>
	/// A node of the subscriptions tree: its Text is the title with the unread count.
	/// </summary>
	public class ContentTreeNode : TreeNode
	{
		public string title;
		public int contentId;
		public int totalUnread;

		public ContentTreeNode(string title, int contentId, int image)
		{
			this.title = title;
			this.contentId = contentId;
			ImageIndex = image;
			SelectedImageIndex = image;
			UpdateText();
		}

		public void UpdateText()
		{
			Text = (totalUnread > 0) ? title + " (" + totalUnread + ")" : title;
		}
	}

	/// <summary>
	/// A folder; contentId is its row in the Tree table, totalUnread the total of the feeds below it.
	/// </summary>
	public class FolderTreeNode : ContentTreeNode
	{
		public FolderTreeNode(string title, int id) : base(title, id, 0)
		{
		}
	}

	/// <summary>
	/// A feed; contentId is the id of its subscription.
	/// </summary>
	public class RssTreeNode : ContentTreeNode
	{
		public RssTreeNode(string title, int subId) : base(title, subId, 1)
		{
		}
	}

	/// <summary>
	/// The subscriptions tree. Its folders, their nesting, the titles and which feed sits in which
	/// folder are kept in the Tree table (id, parentId, subId, title) and rebuilt by Populate.
	/// </summary>
	public class PersonalTreeView : TreeView
	{
		public PersonalTreeView()
		{
			ImageList = new ImageList();
			ImageList.Images.Add(Square(Color.Goldenrod));
			ImageList.Images.Add(Square(Color.OrangeRed));
		}

		private static Bitmap Square(Color color)
		{
			Bitmap bmp = new Bitmap(16, 16);
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.FillRectangle(new SolidBrush(color), 2, 3, 12, 10);
			}
			return bmp;
		}

		// the aggregator's worker selects a new feed's node: the selection and what it shows happen on the window's thread
		public new TreeNode SelectedNode
		{
			get { return base.SelectedNode; }
			set
			{
				if (InvokeRequired)
				{
					Invoke((MethodInvoker)delegate { base.SelectedNode = value; });
				}
				else
				{
					base.SelectedNode = value;
				}
			}
		}

		private static Table Table
		{
			get { return dbUtils.Database.GetTable("Tree"); }
		}

		public void Populate(FolderTreeNode parent)
		{
			Query q = new Query(Table);
			q.AddExpression("parentId", OpCode.Equals, (parent == null) ? 0 : parent.contentId);
			q.sortBy = "id";
			TreeNodeCollection nodes = (parent == null) ? Nodes : parent.Nodes;
			foreach (Record rec in q.Run())
			{
				if (rec.Values["subId"] == null)
				{
					FolderTreeNode folder = new FolderTreeNode((string)rec.Values["title"], (int)rec.Values["id"]);
					nodes.Add(folder);
					Populate(folder);
				}
				else
				{
					nodes.Add(new RssTreeNode((string)rec.Values["title"], (int)rec.Values["subId"]));
				}
			}
		}

		private void Insert(ContentTreeNode node, FolderTreeNode parent, object id, object subId)
		{
			ListDictionary values = new ListDictionary();
			values.Add("id", id);
			values.Add("parentId", (parent == null) ? 0 : parent.contentId);
			values.Add("subId", subId);
			values.Add("title", node.title);
			Table.InsertRecord(values);
			((parent == null) ? Nodes : parent.Nodes).Add(node);
		}

		private static ArrayList Rows(ContentTreeNode node)
		{
			Query q = new Query(Table);
			q.AddExpression((node is FolderTreeNode) ? "id" : "subId", OpCode.Equals, node.contentId);
			return q.Run();
		}

		public FolderTreeNode createNewFolder(FolderTreeNode parent)
		{
			int id = Table.GetIdentity();
			FolderTreeNode node = new FolderTreeNode("New Folder", id);
			Insert(node, parent, id, null);
			return node;
		}

		public ContentTreeNode addRssSubscription(rssSubscription sub, FolderTreeNode parent)
		{
			RssTreeNode node = new RssTreeNode(sub.Name, sub.m_id);
			Insert(node, parent, Table.GetIdentity(), sub.m_id);
			return node;
		}

		public void deleteFolder(FolderTreeNode folder, rssSubscriptions subs)
		{
			foreach (ContentTreeNode child in folder.Nodes)
			{
				if (child is FolderTreeNode)
				{
					deleteFolder((FolderTreeNode)child, subs);
				}
				else
				{
					DeleteRssNode((RssTreeNode)child, subs, false);
				}
			}
			Table.Delete(Rows(folder));
		}

		/// <summary>
		/// Deletes the feed's subscription, its items and its row; removeNode takes it out of the tree too.
		/// </summary>
		public void DeleteRssNode(RssTreeNode node, rssSubscriptions subs, bool removeNode)
		{
			if (InvokeRequired)
			{
				Invoke((MethodInvoker)delegate { DeleteRssNode(node, subs, removeNode); });
				return;
			}
			subs.Delete(node.contentId);
			Table.Delete(Rows(node));
			if (removeNode)
			{
				ContentTreeNode parent = (ContentTreeNode)node.Parent;
				node.Remove();
				Recount(parent);
			}
		}

		public void UpdateTitle(string title, ContentTreeNode node)
		{
			if (InvokeRequired)
			{
				Invoke((MethodInvoker)delegate { UpdateTitle(title, node); });
				return;
			}
			node.title = title;
			node.UpdateText();
			ListDictionary values = new ListDictionary();
			values.Add("title", title);
			foreach (Record rec in Rows(node))
			{
				Table.UpdateRecord(rec, values);
			}
		}

		public void UpdateItemCount(int subId, int count, TreeNodeCollection nodes)
		{
			if (InvokeRequired)
			{
				Invoke((MethodInvoker)delegate { UpdateItemCount(subId, count, nodes); });
				return;
			}
			ContentTreeNode node = getTreeNode(subId, (nodes == null) ? Nodes : nodes);
			if (node != null)
			{
				node.totalUnread = count;
				node.UpdateText();
				Recount((ContentTreeNode)node.Parent);
			}
		}

		// a folder's count is the total of the feeds below it, up to the root
		private void Recount(ContentTreeNode folder)
		{
			for (; folder != null; folder = (ContentTreeNode)folder.Parent)
			{
				folder.totalUnread = 0;
				foreach (ContentTreeNode child in folder.Nodes)
				{
					folder.totalUnread += child.totalUnread;
				}
				folder.UpdateText();
			}
		}

		public ContentTreeNode getTreeNode(int subId, TreeNodeCollection nodes)
		{
			foreach (ContentTreeNode node in nodes)
			{
				ContentTreeNode found = (node is RssTreeNode && node.contentId == subId) ? node : getTreeNode(subId, node.Nodes);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		// an edit, however started, offers the bare title, as the menu's Rename does; Mono has filled its label box already
		protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
		{
			e.Node.Text = ((ContentTreeNode)e.Node).title;
			foreach (Control box in Controls)
			{
				if (box is TextBox)
				{
					box.Text = e.Node.Text;
					((TextBox)box).SelectAll();
				}
			}
			base.OnBeforeLabelEdit(e);
		}

		protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
		{
			base.OnAfterLabelEdit(e);
			ContentTreeNode node = (ContentTreeNode)e.Node;
			e.CancelEdit = true;
			if (e.Label != null && e.Label.Trim() != "")
			{
				UpdateTitle(e.Label, node);
			}
			else
			{
				node.UpdateText();
			}
		}
	}
}
