using System;
using System.Collections;
using Autodesk.Internal.InfoCenter;

namespace Autodesk.Private.InfoCenter
{
	/// <summary>
	/// PanelNode is one of the three main structures of InfoCenter.
	/// </summary>
	internal class PanelNode : CollectionNode
	{
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="strTitle">Title of the PanelNode.</param>
		public PanelNode(string strTitle)
		{
			SubInfoTree = new ArrayList();
			Title = strTitle;
			IsVisible = true;
			IsExpanded = true;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="strTitle">Title of the PanelNode.</param>
		/// <param name="ric">ResultItemCollection to add to the PanelNode.</param>
		public PanelNode(string strTitle, ResultItemCollection ric)
		{
			SubInfoTree = new ArrayList();
			Title = strTitle;
			if(ric.Group != null)
			{
				GroupNode group = new GroupNode(ric, this);
				SubInfoTree.Add(group);
			}
			IsVisible = true;
			IsExpanded = true;
		}
		#endregion

		#region Event Handler
		/// <summary>
		/// Add the ResultItems to the tree.
		/// </summary>
		public override void AddResultItem(ResultItem ri)
		{
			if(ri == null || ri.Group == null)
				return;

			int i, count=0;
			count = SubInfoTree.Count;
			for( i=0; i<count; i++)
			{
				GroupNode node = SubInfoTree[i] as GroupNode;
				if(node != null)
				{
					if(String.Compare(node.Title, ri.Group, true) == 0)
					{
						node.AddResultItem(ri);						
						//Break because of no duplicate GroupNode.
						break;
					}
				}
			}
			//Reach the end, and no exsiting GroupNode matched.
			if(i == count)
			{
				GroupNode group = new GroupNode(ri, this);
				SubInfoTree.Add(group);
			}
		}
		/// <summary>
		/// Add the ResultItemsCollection to the tree.
		/// </summary>
		public override void AddResultItemCollection(ResultItemCollection ric)
		{
			if(ric == null || ric.Group == null)
				return;

			int i, count=0;
			count = SubInfoTree.Count;
			for( i=0; i<count; i++)
			{
				GroupNode node = SubInfoTree[i] as GroupNode;
				if(node != null)
				{
					if(String.Compare(node.Title, ric.Group, true) == 0)
					{
						node.AddResultItemCollection(ric);						
						//Break because of no duplicate GroupNode.
						break;
					}
				}
			}
			//Reach the end, and no exsiting GroupNode matched.
			if(i == count)
			{
				GroupNode group = new GroupNode(ric, this);
				SubInfoTree.Add(group);
			}
		}
		/// <summary>
		/// Add the ResultItems to the tree.
		/// </summary>
		public void AddResultItems(ResultItemCollection ric)
		{
			if(ric == null || ric.Count <= 0)
				return;

			for(int j=0;j<ric.Count;j++)
			{
				ResultItem item = ric[j] as ResultItem;

				int i, count=0;
				count = SubInfoTree.Count;
				for( i=0; i<count; i++)
				{
					GroupNode node = SubInfoTree[i] as GroupNode;
					if(node != null)
					{
						if(String.Compare(node.Title, item.Group, true) == 0)
						{
							node.AddResultItem(item);						
							//Break because of no duplicate GroupNode.
							break;
						}
					}
				}
				//Reach the end, and no exsiting GroupNode matched.
				if(i == count)
				{
					GroupNode group = new GroupNode(item, this);
					SubInfoTree.Add(group);
				}
			}
		}

		#region Add..... functions
		/// <summary>
		/// Add group node.
		/// </summary>
		public GroupNode AddGroup(string strGroupName)
		{
			if(strGroupName == null)
				return null;

			//GroupNode returned if group is already exist
			for(int i=0;i<SubInfoTree.Count;i++)
			{
				GroupNode node = SubInfoTree[i] as GroupNode;
				if(node != null)
				{
					if(String.Compare(node.Title, strGroupName, true) == 0)
						return node;
				}
			}

			GroupNode group = new GroupNode(strGroupName, this);
			SubInfoTree.Add(group);
			return group;
		}
		/// <summary>
		/// Add Category node.
		/// </summary>
		public CategoryNode AddCategory(string strGroupName, string strCategoryName)
		{
			if(strGroupName == null || strCategoryName == null)
				return null;

			for(int i=0;i<SubInfoTree.Count;i++)
			{
				GroupNode group = SubInfoTree[i] as GroupNode;
				if(group != null)
				{
					if(String.Compare(group.Title, strGroupName, true) == 0)
					{
						return group.AddCategory(strCategoryName);
					}
				}
			}
			GroupNode node = new GroupNode(strGroupName, this);
			CategoryNode category = node.AddCategory(strCategoryName);
			SubInfoTree.Add(node);
			return category;
		}
		#endregion //Add..... functions

		#region Remove methods
		public override void RemoveResultItemCollection(ResultItemCollection ric)
		{
			if(ric == null || ric.Count <=0)
				return;
			for(int i=0;i<SubInfoTree.Count;i++)
			{
				GroupNode node = SubInfoTree[i] as GroupNode;
				if(node!=null)
				{
					if(String.Compare(node.Title, ric.Group, true) == 0)
					{
						node.RemoveResultItemCollection(ric);
						return;
					}
				}
			}
		}
		public override void RemoveResultItems(ResultItemCollection ric)
		{
			if(ric == null || ric.Count <=0)
				return;
			for(int j=0;j<ric.Count;j++)
			{
				ResultItem item = ric[j] as ResultItem;

				if(item != null)
				{
					for(int i=0;i<SubInfoTree.Count;i++)
					{
						GroupNode node = SubInfoTree[i] as GroupNode;
						if(node!=null)
						{
							if(String.Compare(node.Title, item.Group, true) == 0)
							{
								node.RemoveResultItem(item);	
								break;
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// remove the resultitem
		/// </summary>
		public override void RemoveResultItem(ResultItem ri)
		{
			if(ri == null || ri.Group == null)
				return;

			for(int j=0;j<SubInfoTree.Count;j++)
			{
				GroupNode node = SubInfoTree[j] as GroupNode;
				if(node!=null)
				{
					if(String.Compare(node.Title, ri.Group, true) == 0)
					{
						node.RemoveResultItem(ri);
						return;
					}
				}
			}
		}
		/// <summary>
		/// Remove group node.
		/// </summary>
		public void RemoveGroup(string strGroupName)
		{
			int idxGroup = GetGroupIndex(strGroupName);
			if(idxGroup >= 0 && idxGroup < SubInfoTree.Count)
			{
				SubInfoTree.RemoveAt(idxGroup);
			}
		}
		/// <summary>
		/// Remove all empty group nodes in the panel node.
		/// </summary>
		public void RemoveEmptyGroup()
		{
			for(int i=0;i<SubInfoTree.Count;i++)
			{
				GroupNode group = SubInfoTree[i] as GroupNode;
				if(group != null)
				{
					if(group.IsEmpty())
					{
						SubInfoTree.RemoveAt(i);
						i--;
					}
				}
			}
		}
		/// <summary>
		/// Remove the empty group node with the specified name.
		/// </summary>
		public void RemoveEmptyGroup(string strGroupName)
		{
			for(int i=0;i<SubInfoTree.Count;i++)
			{
				GroupNode group = SubInfoTree[i] as GroupNode;
				if(group != null)
				{
					if(group.IsEmpty() && String.Compare(group.Title, strGroupName, true) == 0)
					{
						SubInfoTree.RemoveAt(i);
						return;
					}
				}
			}
		}
		/// <summary>
		/// Remove all empty category nodes in the panel node.
		/// </summary>
		public void RemoveEmptyCategory()
		{
			for(int i=0;i<SubInfoTree.Count;i++)
			{
				GroupNode group = SubInfoTree[i] as GroupNode;
				if(group != null)
				{
					group.RemoveEmptyCategory();
				}
			}
		}
		/// <summary>
		/// Remove empty category node.
		/// </summary>
		public void RemoveEmptyCategory(string strGroupName, string strCategoryName)
		{
			for(int i=0;i<SubInfoTree.Count;i++)
			{
				GroupNode group = SubInfoTree[i] as GroupNode;
				if(group != null)
				{
					if(String.Compare(group.Title, strGroupName, true) == 0)
					{
						group.RemoveEmptyCategory(strCategoryName);
						return;
					}
				}
			}
		}
		/// <summary>
		/// Remove category node.
		/// </summary>
		public void RemoveCategory(string strGroupName, string strCategoryName)
		{
			GroupNode group = GetGroup(strGroupName);
			if(group == null)
				return;

			group.RemoveCategory(strCategoryName);
		}
		#endregion //Remove methods

		#region Get... functions
		/// <summary>
		/// Get the GroupNode's index of the GroupNode with the specfic name.
		/// </summary>
		public int GetGroupIndex(string strGroupName)
		{
			if(strGroupName == null)
				return -1;

			for(int j=0;j<SubInfoTree.Count;j++)
			{
				GroupNode node = SubInfoTree[j] as GroupNode;
				if(node!=null)
				{
					if(String.Compare(node.Title, strGroupName, true) == 0)
					{
						return j;
					}
				}
			}
			return -1;
		}
		/// <summary>
		/// Get the GroupNode at specified index.
		/// </summary>
		public GroupNode GetGroup(int idx)
		{
			if(idx < 0 || idx >= SubInfoTree.Count)
				return null;
			return SubInfoTree[idx] as GroupNode;
		}
		/// <summary>
		/// Get the GroupNode with specified name.
		/// </summary>
		public GroupNode GetGroup(string strGroupName)
		{
			return GetGroup(GetGroupIndex(strGroupName));
		}
		/// <summary>
		/// Get the category at specified position.
		/// </summary>
		public CategoryNode GetCategory(int idxGroup, int idxCategory)
		{
			GroupNode group = GetGroup(idxGroup);
			if(group != null)
			{
				return group.GetCategory(idxCategory);
			}
			return null;
		}
		/// <summary>
		/// Get the category with specified name.
		/// </summary>
		public CategoryNode GetCategory(string groupName, string catName)
		{
			GroupNode group = GetGroup(groupName);
			if(group != null)
			{
				return group.GetCategory(catName);
			}
			return null;
		}
		public override LinkItemNode GetLinkItem(LinkItemNode node)
		{
			if(node == null || node.ResultItem == null)
				return null;

			//Only search corresponding GroupNode
			GroupNode group = GetGroup(node.ResultItem.Group);
			if(group != null)
			{
				return group.GetLinkItem(node);
			}
			
			return null;
		}
		#endregion //Get... functions
		#endregion //Event Handler

		#region Public methods 
		public void SetResultItems(ResultItemCollection ric)
		{
			RemoveAllLeafNode();
			AddResultItems(ric);
		}
		#endregion //Public methods 

		#region Virtual method
		public override void SaveToRegistry(String rootKey)
		{
			if(rootKey == null)
				return;

			ConfigManager config = new ConfigManager(rootKey, false, true);
			int count = GetTangibleSubNodeCount();
			config.WritePropertyInt32("", "GroupCount", count);
			rootKey = rootKey +  "\\Group";
			for(int i=0;i<count;i++)
			{
				GroupNode node = GetTangibleSubNodeAt(i) as GroupNode;
				if(node != null)
				{
					node.SaveToRegistry(rootKey+ i.ToString());
				}
			}
		}
		public override void LoadFromRegistry(String rootKey)
		{
			if(rootKey == null)
				return ;

			ConfigManager config = new ConfigManager(rootKey, false);
			int count = 0;
			try
			{
				count = Convert.ToInt32(config.ReadProperty("", "GroupCount", count));
			}
			catch
			{
				InfoLog.AppendMessage("PanelNode.LoagFromRegistry GroupNode Count error");
			}

			rootKey = rootKey +  "\\Group";
			for(int i=0;i<count;i++)
			{
				GroupNode group = new GroupNode(this);
				group.LoadFromRegistry(rootKey + i.ToString());
				SubInfoTree.Add(group);
			}
		}
		#endregion //Virtual method
	}
}
