/*
 * Keeps search results as a three-level tree: group nodes hold category nodes, and category nodes
 * hold link item nodes that wrap ResultItem objects. Adds and removes are routed down the tree by
 * case-insensitive comparison of Group, then Category, then Title, and a mismatch at any level
 * returns without changing anything. Groups create a category when none matches, and categories
 * replace a link that has the same title rather than adding a second one. Group and category
 * settings are saved and loaded through ConfigManager, and each category sits under the group key
 * plus "\Category" and its index. LinkItemNode builds display text (progress, timestamp, tooltip)
 * from the wrapped item.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Drawing;
using Autodesk.InfoCenter;
using Autodesk.Internal.InfoCenter;

namespace Autodesk.Private.InfoCenter
{
	/// <summary>
	/// Holds CategoryNode children in SubInfoTree, matched by title without regard to case.
	/// </summary>
	internal class GroupNode : CollectionNode
	{

		/// <summary>
		/// The owning panel, set by every constructor that takes a parent; the parameterless
		/// constructor leaves it null.
		/// </summary>
		private PanelNode mParentNode;

		public GroupNode()
		{
			Title = "Group";
			SubInfoTree = new System.Collections.ArrayList();
			IsVisible = true;
			IsExpanded = true;
		}

		public GroupNode(PanelNode parent)
		{
			Title = "Group";
			SubInfoTree = new System.Collections.ArrayList();
			IsVisible = true;
			IsExpanded = true;
			this.mParentNode = parent;
		}

		public GroupNode(string strTitle, PanelNode parent)
		{
			Title = strTitle;
			SubInfoTree = new System.Collections.ArrayList();
			this.mParentNode = parent;
			IsVisible = true;
			IsExpanded = true;
		}

		/// <summary>
		/// Takes its title from ric.Group and creates a first category only when ric.Category is
		/// non-null, so a collection without a category produces an empty group.
		/// </summary>
		public GroupNode(ResultItemCollection ric, PanelNode parent)
		{
			Title = ric.Group;
			SubInfoTree = new System.Collections.ArrayList();
			this.mParentNode = parent;
			if (ric.Category != null)
			{
				CategoryNode childCategoryNode = new CategoryNode(ric, this);
				SubInfoTree.Add(childCategoryNode);
			}
			IsVisible = true;
			IsExpanded = true;
		}

		public GroupNode(ResultItem ri, PanelNode parent)
		{
			Title = ri.Group;
			this.mParentNode = parent;
			SubInfoTree = new System.Collections.ArrayList();
			if (ri.Category != null)
			{
				CategoryNode childCategoryNode = new CategoryNode(ri, this);
				SubInfoTree.Add(childCategoryNode);
			}
			IsVisible = true;
			IsExpanded = true;
		}

		/// <summary>
		/// Ignores a collection whose group differs from Title (case-insensitive, so "Help" matches
		/// "HELP") or that has no category; otherwise forwards it to the matching category or
		/// creates a new one.
		/// </summary>
		public override void AddResultItemCollection(ResultItemCollection ric)
		{
			//nothing to do
			if (String.Compare(ric.Group, Title, true) != 0 || ric.Category == null)
				return;

			int i;
			for (i = 0; i < SubInfoTree.Count; i++)
			{
				CategoryNode cNode = SubInfoTree[i] as CategoryNode;
				if ((cNode != null) && (String.Compare(cNode.Title, ric.Category, true) == 0))
				{
					cNode.AddResultItemCollection(ric);
					break;
				}
			}
			// i reaches Count only when the loop ran without a break, meaning no category matched;
			// with two non-matching categories, i ends at 2 and a third is added.
			if (i == SubInfoTree.Count)
			{
				CategoryNode childCategoryNode = new CategoryNode(ric, this);
				SubInfoTree.Add(childCategoryNode);
			}
		}


		/// <summary>
		/// Same routing as AddResultItemCollection, for one item.
		/// </summary>
		public override void AddResultItem(ResultItem ri)
		{
			//nothing to do
			if (String.Compare(ri.Group, Title, true) != 0 || ri.Category == null)
				return;

			int i;
			for (i = 0; i < SubInfoTree.Count; i++)
			{
				CategoryNode cNode = SubInfoTree[i] as CategoryNode;
				if ((cNode != null) && (String.Compare(cNode.Title, ri.Category, true) == 0))
				{
					cNode.AddResultItem(ri);
					break;
				}
			}

			if (i == SubInfoTree.Count)
			{
				CategoryNode childCategoryNode = new CategoryNode(ri, this);
				SubInfoTree.Add(childCategoryNode);
			}
		}

	
		/// <summary>
		/// Returns the existing category when one has the same title ignoring case, so "Docs" and
		/// "docs" share one node; a null name returns null and creates nothing.
		/// </summary>
		public CategoryNode AddCategory(string strCategoryName)
		{		
			if (null == strCategoryName)
				return null;
			int i;
			for (i = 0; i < SubInfoTree.Count; i++)
			{
				CategoryNode cNode = SubInfoTree[i] as CategoryNode;
				if ((cNode != null) && (String.Compare(cNode.Title, strCategoryName, true) == 0))
				{
					return cNode;
				}
			}
			
			CategoryNode childCategoryNode = new CategoryNode(strCategoryName, this);
			SubInfoTree.Add(childCategoryNode);
			return childCategoryNode;
		}


		/// <summary>
		/// Forwards only to the first matching category and leaves that category in place even if
		/// it becomes empty; RemoveEmptyCategory is what drops empty categories.
		/// </summary>
		public override void RemoveResultItemCollection(ResultItemCollection ric)
		{
			//nothing to do
			if (String.Compare(ric.Group, Title, true) != 0)
				return;

			for (int i = 0; i < SubInfoTree.Count; i++)
			{
				CategoryNode cNode = SubInfoTree[i] as CategoryNode;
				if ((cNode != null) && (String.Compare(cNode.Title, ric.Category, true) == 0))
				{
					cNode.RemoveResultItemCollection(ric);
					return;
				}
			}
		}

	
		public override void RemoveResultItem(ResultItem ri)
		{
			//nothing to do
			if (String.Compare(ri.Group, Title, true) != 0)
				return;

			for (int i = 0; i < SubInfoTree.Count; i++)
			{
				CategoryNode cNode = SubInfoTree[i] as CategoryNode;
				if ((cNode != null) && (String.Compare(cNode.Title, ri.Category, true) == 0))
				{
					cNode.RemoveResultItem(ri);
					return;
				}
			}
		}

		/// <summary>
		/// Removes every empty category in one pass.
		/// </summary>
		public void RemoveEmptyCategory()
		{
			for (int i = 0; i < SubInfoTree.Count; i++)
			{
				CategoryNode cNode = SubInfoTree[i] as CategoryNode;
				if ((cNode != null) && cNode.IsEmpty())
				{
					SubInfoTree.RemoveAt(i);
					// RemoveAt shifts later entries down, so stepping back rechecks slot i; with
					// [A empty, B empty], removing A moves B to index 0, and i returns to 0 so B
					// is tested too.
					i--;
				}
			}
		}

	
		/// <summary>
		/// Removes only the first category that has this name and is also empty; a category with
		/// the name that still holds links is kept.
		/// </summary>
		public void RemoveEmptyCategory(string strCategoryName)
		{
	
			for (int i = 0; i < SubInfoTree.Count; i++)
			{
				if (SubInfoTree[i] == null)
					continue;
				CategoryNode cNode = SubInfoTree[i] as CategoryNode;
				if ((cNode != null) && cNode.IsEmpty() && String.Compare(cNode.Title, strCategoryName, true) == 0)
				{
					SubInfoTree.RemoveAt(i);
					return;
				}
			}
		}

		/// <summary>
		/// Removes the first category with this name whatever it contains; null or "" does nothing.
		/// </summary>
		public void RemoveCategory(string strCategoryName)
		{
			//nothing to do
			if (strCategoryName == null || strCategoryName == "" || SubInfoTree == null)
				return;

			for (int i = 0; i < SubInfoTree.Count; i++)
			{
				CategoryNode cNode = SubInfoTree[i] as CategoryNode;
				if ((cNode != null) && (String.Compare(cNode.Title, strCategoryName, true) == 0))
				{
					SubInfoTree.RemoveAt(i);
					return;
				}

			}
		}

	
		/// <summary>
		/// An out-of-range index returns null instead of throwing, and so does an entry that is not
		/// a CategoryNode.
		/// </summary>
		public CategoryNode GetCategory(int idx)
		{
			if (idx < 0 || idx >= SubInfoTree.Count)
				return null;
			return SubInfoTree[idx] as CategoryNode;
		}

		
		public CategoryNode GetCategory(string strCategoryName)
		{
			if (SubInfoTree == null || SubInfoTree.Count == 0 || string.IsNullOrEmpty(strCategoryName))
				return null;

			for (int i = 0; i < SubInfoTree.Count; i++)
			{
				CategoryNode cNode = SubInfoTree[i] as CategoryNode;
				if ((cNode != null) && (String.Compare(cNode.Title, strCategoryName, true) == 0))
					return cNode;
				continue;
			}

			return null;
		}

		/// <summary>
		/// Finds the category named by the node's ResultItem.Category, then lets that category
		/// match on group, category and title.
		/// </summary>
		public override LinkItemNode GetLinkItem(LinkItemNode node)
		{
			if (node == null || node.ResultItem == null)
				return null;

			CategoryNode cNode = GetCategory(node.ResultItem.Category);
			if (cNode != null)
				return cNode.GetLinkItem(node);
			return null;
		}

		/// <summary>
		/// Save Data To Registry
		/// </summary>
		/// <param name="rootKey">root key in the registry to save the data to</param>
		public override void SaveToRegistry(string rootKey)
		{
			//nothing to do
			if (rootKey == null)
				return;

			// Each group property is written under rootKey itself, and the categories go under
			// subkeys.
			ConfigManager config = new ConfigManager(rootKey, false, true);
			config.WriteProperty("", "Title", Title);
			config.WritePropertyInt32("", "PageCapacity", PageCapacity);
			config.WritePropertyInt32("", "PageBegin", PageBegin);
			config.WriteProperty("", "IsExpanded", IsExpanded);
			// Categories are saved at indexes 0 to count−1 from GetTangibleSubNodeAt, the same
			// contiguous range LoadFromRegistry reads back.
			int nCategoryCount = GetTangibleSubNodeCount();
			config.WritePropertyInt32("", "CategoryCount", nCategoryCount);
			// With rootKey "X", the categories land at "X\Category0", "X\Category1" and so on.
			rootKey = rootKey + "\\Category";
			for (int i = 0; i < nCategoryCount; i++)
			{
				CategoryNode cNode = GetTangibleSubNodeAt(i) as CategoryNode;
				if (cNode != null)
					cNode.SaveToRegistry(rootKey + i.ToString());
			}
		}

		/// <summary>
		/// Load Data from Registry
		/// </summary>
		/// <param name="rootKey">root key to load the data from</param>
		public override void LoadFromRegistry(string rootKey)
		{
			//nothing to do
			if (rootKey == null)
				return;

			// Each property is read in its own try block, so one unreadable value falls back to
			// its default and is logged while the others still load; the current value is passed
			// as the read default.
			ConfigManager config = new ConfigManager(rootKey, false);
			try
			{
				Title = Convert.ToString(config.ReadProperty("", "Title", Title));
			}
			catch 
			{
				Title = "";
				InfoLog.AppendMessage("GroupNode.LoadFromRegistry Title Load error");
			}
			try
			{
				PageCapacity = Convert.ToInt32(config.ReadProperty("", "PageCapacity", PageCapacity));
			}
			catch 
			{
				PageCapacity = 5;
				InfoLog.AppendMessage("GroupNode.LoadFromRegistry Pagecapacity Load error");
			}
			try
			{
				PageBegin = Convert.ToInt32(config.ReadProperty("", "PageBegin", PageBegin));
			}
			catch 
			{
				PageBegin = 0;
				InfoLog.AppendMessage("GroupNode.LoadFromRegistry PageBegin Load error");
			}
			try
			{
				IsExpanded = Convert.ToBoolean(config.ReadProperty("", "IsExpanded", IsExpanded));
			}
			catch 
			{
				IsExpanded = true;
				InfoLog.AppendMessage("GroupNode.LoadFromRegistry IsExpanded read error");
			}
			// Starting at 0 means a failed count read loads no categories.
			int cNodeCount = 0;
			// Read the Count of how many categories there are
			try
			{
				cNodeCount = Convert.ToInt32(config.ReadProperty("", "CategoryCount", cNodeCount));
			}
			catch(Exception e)
			{
				InfoLog.AppendMessage(e.ToString());
			}

			rootKey = rootKey + "\\Category";
			// Loaded categories are appended to SubInfoTree without clearing it first, so loading
			// into a group that already has categories keeps the old ones.
			for (int i = 0; i < cNodeCount; i++)
			{
				// Created with an empty title that its own LoadFromRegistry then fills in.
				CategoryNode cNode = new CategoryNode(this);
				cNode.LoadFromRegistry(rootKey + i.ToString());
				SubInfoTree.Add(cNode);
			}
			// A stored negative capacity is replaced by the same default of 5 used when the read
			// fails.
			if(PageCapacity<0)
				PageCapacity = 5;
		}

		public PanelNode ParentNode
		{
			get
			{
				return mParentNode;
			}
			set
			{
				mParentNode = value;
			}
		}
	}

	/// <summary>
	/// Holds LinkItemNode children, each identified by its title without regard to case.
	/// </summary>
	internal class CategoryNode : CollectionNode
	{
		private GroupNode mParentNode;
	
		public CategoryNode(GroupNode parent)
		{
			Title = "";
			SubInfoTree = new System.Collections.ArrayList();
			mParentNode = parent;
			IsVisible = true;
			IsExpanded = true;
		}

		public CategoryNode(string strTitle, GroupNode parent)
		{
			Title = strTitle;
			SubInfoTree = new System.Collections.ArrayList();
			mParentNode = parent;
			IsVisible = true;
			IsExpanded = true;
		}

		/// <summary>
		/// Adds every non-null item in order without the title check that AddResultItemCollection
		/// applies, so duplicate titles inside ric all appear as separate links.
		/// </summary>
		public CategoryNode(ResultItemCollection ric, GroupNode parent)
		{
			Title = ric.Category;
			mParentNode = parent;
			SubInfoTree = new System.Collections.ArrayList();
			for (int i = 0; i < ric.Count; i++)
			{
				ResultItem ri = ric[i];
				if (ri == null)
					continue;
				LinkItemNode linkNode = new LinkItemNode(ri, this);
				SubInfoTree.Add(linkNode);
			}
			IsVisible = true;
			IsExpanded = true;
		}

		public CategoryNode(ResultItem ri, GroupNode parent)
		{
			Title = ri.Category;
			mParentNode = parent;
			SubInfoTree = new System.Collections.ArrayList();

			LinkItemNode linkNode = new LinkItemNode(ri, this);
			SubInfoTree.Add(linkNode);
			
			IsVisible = true;
			IsExpanded = true;
		}


		/// <summary>
		/// For each non-null item, replaces the first link with the same title or appends a new
		/// one; with links "A","B", adding "b" replaces index 1 and adding "C" appends.
		/// </summary>
		public override void AddResultItemCollection(ResultItemCollection ric)
		{
			//nothing to do
			if (String.Compare(Title, ric.Category, true) != 0)
				return;

			for (int i = 0; i < ric.Count; i++)
			{
				ResultItem ri = ric[i];
				if (ri == null)
					continue;
				
				LinkItemNode linkNode = new LinkItemNode(ri, this);
				int j;
				for (j = 0; j < SubInfoTree.Count; j++)
				{
					LinkItemNode tmplNode = SubInfoTree[j] as LinkItemNode;
					if ((tmplNode != null) && string.Compare(tmplNode.Title, ri.Title, true) == 0)
					{
						SubInfoTree[j] = linkNode;
						break;
					}
				}

				// j equals Count only when no existing link matched the title.
				if (j == SubInfoTree.Count)
				{
					SubInfoTree.Add(linkNode);
				}
			}
		}


		public override void AddResultItem(ResultItem ri)
		{
			//nothing to do
			if (String.Compare(Title, ri.Category, true) != 0)
				return;

			LinkItemNode linkNode = new LinkItemNode(ri, this);

			int i;
			for (i = 0; i < SubInfoTree.Count; i++)
			{
				LinkItemNode tmplNode = SubInfoTree[i] as LinkItemNode;
				if ((tmplNode != null) && string.Compare(tmplNode.Title, ri.Title, true) == 0)
				{
					SubInfoTree[i] = linkNode;
					break;
				}
			}

			if (i == SubInfoTree.Count)
			{
				SubInfoTree.Add(linkNode);
			}
		}


		/// <summary>
		/// Scans from the end and removes one link per item, so with duplicate titles only the last
		/// match goes on each call.
		/// </summary>
		public override void RemoveResultItemCollection(ResultItemCollection ric)
		{
			//nothings to do
			if (String.Compare(Title, ric.Category, true) != 0)
				return;
		
			for (int i = 0; i < ric.Count; i++)
			{
				ResultItem ri = ric[i];
				if (ri == null)
					continue;

				for (int j = SubInfoTree.Count - 1; j >= 0; j--)
				{
					LinkItemNode linkNode = SubInfoTree[j] as LinkItemNode;
					if ((linkNode != null) && string.Compare(linkNode.Title, ri.Title, true) == 0)
					{
						SubInfoTree.RemoveAt(j);
						break;
					}
				}
			}
		}


		/// <summary>
		/// Removes the last link whose title matches ri.Title, ignoring case; a category mismatch
		/// leaves the links untouched.
		/// </summary>
		public override void RemoveResultItem(ResultItem ri)
		{
			//nothing to do
			if (String.Compare(Title, ri.Category, true) != 0)
				return;
	
			for (int j = SubInfoTree.Count - 1; j >= 0; j--)
			{
				LinkItemNode linkNode = SubInfoTree[j] as LinkItemNode;
				if ((linkNode != null) && string.Compare(linkNode.Title, ri.Title, true) == 0)
				{
					SubInfoTree.RemoveAt(j);
					return;
				}
			}
		}

		/// <summary>
		/// Clears the links but keeps the category node itself in its group.
		/// </summary>
		public override void RemoveAllLeafNode()
		{
			if (SubInfoTree != null)
				SubInfoTree.Clear();
		}
	
		public override void Remove(object obj)
		{
			if (SubInfoTree == null)
				return;

			SubInfoTree.Remove(obj);
		}

		/// <summary>
		/// Only LinkItemNode entries whose title is something other than "" count, so a category
		/// holding only links titled "" reports empty and GroupNode.RemoveEmptyCategory drops it.
		/// </summary>
		public override bool IsEmpty()
		{
			bool bEmpty = true;
			for (int i = 0; i < SubInfoTree.Count; i++)
			{
				LinkItemNode linkNode = SubInfoTree[i] as LinkItemNode;
				if ((linkNode != null) && linkNode.Title != "")
				{
					bEmpty = false;
				}
			}
			return bEmpty;
		}

		/// <summary>
		/// True when any link is flagged new; reading a link's Progress or SubTitle can change that
		/// flag, and so this result.
		/// </summary>
		public bool HasNewLinkItem()
		{
			if (SubInfoTree == null)
				return false;

			for (int i = 0; i < SubInfoTree.Count; i++)
			{
				LinkItemNode linkNode = SubInfoTree[i] as LinkItemNode;
				if ((linkNode != null) && linkNode.IsNew)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the first link whose group, category and title all match the given node's,
		/// ignoring case.
		/// </summary>
		public override LinkItemNode GetLinkItem(LinkItemNode node)
		{
			if (node == null || node.ResultItem == null || SubInfoTree == null)
				return null;

			for (int i = 0; i < SubInfoTree.Count; i++)
			{
				LinkItemNode linkNode = SubInfoTree[i] as LinkItemNode;
				if ((linkNode != null) && (string.Compare(linkNode.ResultItem.Group, node.ResultItem.Group, true) == 0) &&
					(string.Compare(linkNode.ResultItem.Category, node.ResultItem.Category, true) == 0) &&
					(string.Compare(linkNode.Title, node.Title, true) == 0))
					return linkNode;
			}
			return null;
		}

		/// <summary>
		/// Save Data To Registry
		/// </summary>
		/// <param name="rootKey">Save Data To Registry</param>
		public override void SaveToRegistry(string rootKey)
		{
			//nothing to do
			if (rootKey == null)
				return;

			// Only the category's own settings are saved and its links are not, so a category
			// restored by LoadFromRegistry starts with no links.
			ConfigManager config = new ConfigManager(rootKey, false, true);
			config.WriteProperty("", "Title", Title);
			config.WritePropertyInt32("", "PageCapacity", PageCapacity);
			config.WritePropertyInt32("", "PageBegin", PageBegin);
			config.WriteProperty("", "IsExpanded", IsExpanded);
		}

		/// <summary>
		/// Load Data from Registry
		/// </summary>
		/// <param name="rootKey">root key to load the data from</param>
		public override void LoadFromRegistry(string rootKey)
		{
			//nothing to do
			if (rootKey == null)
				return;

			// Same per-property fallbacks as GroupNode (Title "", PageCapacity 5, PageBegin 0,
			// IsExpanded true), but the full exception text is logged.
			ConfigManager config = new ConfigManager(rootKey, false);
			try
			{
				Title = Convert.ToString(config.ReadProperty("", "Title", Title));
			}
			catch (Exception e)
			{
				Title = "";
				InfoLog.AppendMessage(e.ToString());
			}
			try
			{
				PageCapacity = Convert.ToInt32(config.ReadProperty("", "PageCapacity", PageCapacity));
			}
			catch (Exception e)
			{
				PageCapacity = 5;
				InfoLog.AppendMessage(e.ToString());
			}
			try
			{
				PageBegin = Convert.ToInt32(config.ReadProperty("", "PageBegin", PageBegin));
			}
			catch (Exception e)
			{
				PageBegin = 0;
				InfoLog.AppendMessage(e.ToString());
			}
			try
			{
				IsExpanded = Convert.ToBoolean(config.ReadProperty("", "IsExpanded", IsExpanded));
			}
			catch (Exception e)
			{
				IsExpanded = true;
				InfoLog.AppendMessage(e.ToString());
			}
			if (PageCapacity < 0)
				PageCapacity = 5;
		}

		public GroupNode ParentNode
		{
			get
			{
				return mParentNode;
			}
			set
			{
				mParentNode = value;
			}
		}
	}
	
	/// <summary>
	/// Most properties forward to the wrapped ResultItem and fall back when it is null: Keyword
	/// returns "", Title returns null and Type returns Unknown.
	/// </summary>
	internal class LinkItemNode
	{
		private CategoryNode mParentNode;
		private ResultItem mResultItem;
		/// <summary>
		/// Kept apart from the ResultItem and false by default, because neither constructor sets
		/// it.
		/// </summary>
		private bool mVisible;
		public LinkItemNode(ResultItem ri, CategoryNode iParent)
		{
			mResultItem = ri;
			ParentNode = iParent;
		}
		/// <summary>
		/// Builds a placeholder ResultItem that carries only a title, with no URI, tooltip or
		/// flags.
		/// </summary>
		public LinkItemNode(string strTitle, CategoryNode iParent)
		{
			mResultItem = new ResultItem();
			mResultItem.Title = strTitle;
			mResultItem.Type = ResultType.Unknown;
			mResultItem.Uri = null;
			mResultItem.TooltipText = "";
			mResultItem.IsFavorite = false;
			mResultItem.IsNew = false;
			ParentNode = iParent;	
		}

		public CategoryNode ParentNode
		{
			get
			{
				return mParentNode;
			}
			set
			{
				mParentNode = value;
			}
		}

		public ResultItem ResultItem
		{
			get
			{
				return mResultItem;
			}
		}


		public string Keyword
		{
			get
			{
				if (mResultItem != null)
				{
					return mResultItem.Keyword;
				}
				else
					return "";
			}
			set
			{
				if (mResultItem != null)
				{
					mResultItem.Keyword = value;
				}
			}
		}

		public string Title
		{
			get
			{
				if (mResultItem != null)
				{
					return mResultItem.Title;
				}
				return null;
			}
			set
			{
				if (mResultItem != null)
				{
					mResultItem.Title = value;
				}
			}
		}

		/// <summary>
		/// Progress text wins when it is non-null; otherwise the timestamp is used, which can
		/// itself be null.
		/// </summary>
		public string SubTitle
		{
			get
			{
				if (Progress != null)
				{
					return Progress;
				}
				else
				{
					return TimeStamp;
				}
			}
		}

		/// <summary>
		/// Only SubAwareResultItem items report progress, and error items return null; reading this
		/// getter also rewrites the item's IsNew flag.
		/// </summary>
		public string Progress
		{
			get
			{
				if (mResultItem is SubAwareResultItem)
				{
					if (mResultItem.Type == ResultType.Error)
					{
						return null;
					}

					double progress = ((SubAwareResultItem)mResultItem).Progress;
					//in between 0 and 100;
					int rounded = System.Convert.ToInt32(progress);
					// 1–99 gives "N" plus the localized suffix and marks the item new, 100 gives
					// the text but clears the flag, and 0 gives "" and clears it. Any other value
					// gives null, so SubTitle falls back to the timestamp.
					if (rounded > 0 && rounded <= 100)
					{
						mResultItem.IsNew = true;
						if (rounded == 100)
						{
							mResultItem.IsNew = false;
						}
						return rounded.ToString() + LocalResources.GetString("STR_SUBCTR_PERCENT_COMPLETE");
					}
					else if (rounded == 0)
					{
						mResultItem.IsNew = false;
						return string.Empty;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// DateTime.MinValue is treated as no timestamp; other values use the "g" pattern (short
		/// date and short time) of the current UI culture, and error items return null.
		/// </summary>
		public string TimeStamp 
		{
			get
			{
				if(mResultItem != null && mResultItem.Timestamp != DateTime.MinValue)
				{
					if (mResultItem.Type == ResultType.Error)
					{
						return null;
					}
					return mResultItem.Timestamp.ToString("g", CultureInfo.CurrentUICulture.DateTimeFormat);
				}
				return null;
			}
		}

		/// <summary>
		/// Error items get an empty tooltip, while the setter still stores text on them.
		/// </summary>
		public string ToolTip
		{
			get
			{
				if(mResultItem != null && mResultItem.Type != ResultType.Error)
				{
					return mResultItem.GetToolTip();
				}
				return "";
			}
			set
			{
				if(mResultItem != null)
					mResultItem.TooltipText = value;
			}
		}

		public ResultType Type
		{
			get
			{
				if (mResultItem != null)
					return mResultItem.Type;

				return ResultType.Unknown;
			}
		}
		public bool IsLink
		{
			get
			{
				return (mResultItem != null && mResultItem.IsLink);
			}
		}

		public bool IsVisible
		{
			get
			{
				return mVisible;
			}
			set
			{
				mVisible = value;
			}
		}

		public bool IsFavorite
		{
			get
			{
				return (mResultItem != null && mResultItem.IsFavorite);
			}
			set
			{
				if(mResultItem != null)
					mResultItem.IsFavorite = value;
			}
		}
	
		public bool IsNew
		{
			get
			{
				return (mResultItem != null && mResultItem.IsNew);
			}
			set
			{
				if (mResultItem != null)
					mResultItem.IsNew = value;
			}
		}

		/// <summary>
		/// Loads the resource named by the item's custom icon name and casts it to Icon; an item
		/// without a name yields null.
		/// </summary>
		public System.Drawing.Icon CustomIcon
		{
			get
			{
				if (mResultItem != null && mResultItem.CustomIconName != null)
				{
					return (System.Drawing.Icon)Autodesk.InfoCenter.LocalResources.GetObject(mResultItem.mCustomIconName);
				}
				return null;
			}
		}

		/// <summary>
		/// Returns Title, which is null when there is no wrapped item.
		/// </summary>
		public override string ToString()
		{
			return Title;
		}
	}
}
