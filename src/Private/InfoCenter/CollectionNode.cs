using System;
using System.Collections;
using Autodesk.Internal.InfoCenter;

namespace Autodesk.Private.InfoCenter
{
	/// <summary>
	/// CollectionNode is the base class to construct the structure for InfoCenter.
	/// </summary>
	internal class CollectionNode
	{
		#region Public Property
		/// <summary>
		/// Showing if the node is visible or not.
		/// </summary>
		public bool IsVisible
		{
			get{ return mVisible; }
			set{ mVisible = value;}
		}
		/// <summary>
		/// Showing if the node is expanded or not.
		/// </summary>
		public bool IsExpanded
		{
			get{ return mExpanded; }
			set{ mExpanded = value;}
		}
		/// <summary>
		/// Title of the node.
		/// </summary>
		public string Title
		{
			get{ return mTitle; }
			set{ mTitle = value;}
		}
		/// <summary>
		/// List of nodes that are under this node.
		/// </summary>
		public ArrayList SubInfoTree
		{
			get{ return mSubInfoTree; }
			set{ mSubInfoTree = value;}
		}
		/// <summary>
		/// Begin index of the node to show in the UI.
		/// </summary>
		public int PageBegin
		{
			get{
				if(mPageBegin < 0 || mPageBegin >= GetTangibleSubNodeCount())
					return 0;
				return mPageBegin;
			}
			set{ mPageBegin = value;}
		}
		/// <summary>
		/// Page capacity of the node.
		/// </summary>
		public int PageCapacity
		{
			get{ return mPageCapacity; }
			set{ mPageCapacity = value;}
		}
		#endregion

		#region Event Hanlder
		/// <summary>
		/// virtual function. 
		/// </summary>
		public virtual void AddResultItemCollection(ResultItemCollection ric)
		{
		}
		/// <summary>
		/// virtual function. 
		/// </summary>
		public virtual void AddResultItem(ResultItem ri)
		{
		}
		#region Remove methods
		/// <summary>
		/// virtual function. 
		/// </summary>
		public virtual void RemoveResultItemCollection(ResultItemCollection ric)
		{
		}
		/// <summary>
		/// virtual function. 
		/// </summary>
		public virtual void RemoveResultItems(ResultItemCollection ric)
		{
		}
		/// <summary>
		/// virtual function. 
		/// </summary>
		public virtual void RemoveResultItem(ResultItem ri)
		{
		}
		/// <summary>
		/// Remove all LeafNode of the sub nodes.
		/// </summary>
		public virtual void RemoveAllLeafNode()
		{
			for(int i=0;i<SubInfoTree.Count;i++)
			{
				CollectionNode node = SubInfoTree[i] as CollectionNode;
				if(node != null)
				{
					node.RemoveAllLeafNode();
				}
			}
		}
		/// <summary>
		/// virtual function. 
		/// </summary>
		public virtual void Remove(System.Object obj)
		{
			if(SubInfoTree == null)
				return;

			SubInfoTree.Remove(obj);
			for(int i=0;i<SubInfoTree.Count;i++)
			{
				CollectionNode node = SubInfoTree[i] as CollectionNode;
				if(node != null)
				{					
					node.Remove(obj);
				}
			}
		}

		#endregion
		#endregion

		#region Public method
		/// <summary>
		/// virtual function. 
		/// </summary>
		public virtual int GetTangibleSubNodeCount()
		{
			if(mSubInfoTree == null)
				return 0;

			//Just return the Count because of CategoryNode will override this function
			if(this is CategoryNode)
				return mSubInfoTree.Count;

			int tangible = 0;
			for(int i=0;i<mSubInfoTree.Count;i++)
			{
				CollectionNode node = mSubInfoTree[i] as CollectionNode;
				if(node != null && node.IsTangible())
					tangible ++;
			}

			return tangible;
		}
		/// <summary>
		/// virtual function. 
		/// </summary>
		public virtual CollectionNode GetTangibleSubNodeAt(int idx)
		{
			if(idx < 0 || SubInfoTree == null)
				return null;
			if(this is CategoryNode)
				return null;

			int tangible = 0;
			for(int i=0;i<SubInfoTree.Count;i++)
			{
				CollectionNode node = SubInfoTree[i] as CollectionNode;
				if(node != null && node.IsTangible())
				{
					if(tangible == idx)
						return node;
					else
						tangible++;
				}
			}

			return null;
		}
		/// <summary>
		/// virtual function. 
		/// </summary>
		public virtual bool IsTangible()
		{
			return !IsEmpty();
		}
		/// <summary>
		/// virtual function. 
		/// </summary>
		public virtual bool IsEmpty()
		{
			bool empty = true;
			for(int i=0;i<SubInfoTree.Count;i++)
			{
				CollectionNode node = SubInfoTree[i] as CollectionNode;
				if(node != null)
				{					
					if(!node.IsEmpty())
					{
						empty = false;
					}
				}
			}

			return empty;
		}
		/// <summary>
		/// Reset the begin and expanded flag to default.
		/// </summary>
		public virtual void ResetPageBeginAndExpanded()
		{
			PageBegin = 0;
			IsExpanded = true;
			if(SubInfoTree == null)
				return;
			for(int i=0;i<SubInfoTree.Count;i++)
			{
				CollectionNode node = SubInfoTree[i] as CollectionNode;
				if(node != null)
				{					
					node.ResetPageBeginAndExpanded();
				}
			}
		}
		#endregion

		#region Virtual method
		/// <summary>
		/// virtual function. 
		/// </summary>
		public virtual LinkItemNode GetLinkItem(LinkItemNode node)
		{
			return null;
		}
		/// <summary>
		/// virtual function. 
		/// </summary>
		public override string ToString()
		{
			string str = this.GetType().ToString() + ": " + Title + "\n" ;
			str = str + "SubCount: " + SubInfoTree.Count.ToString() +  "\n";
			for(int i=0;i<SubInfoTree.Count;i++)
			{
				CollectionNode node = SubInfoTree[i] as CollectionNode;
				if(node!=null)
				{					
					str += node.ToString();
				}
				if(SubInfoTree[i] is LinkItemNode)
				{
					LinkItemNode item = SubInfoTree[i] as LinkItemNode;
					str +=  item.ToString();
				}
			}
			return str;
		}
		/// <summary>
		/// virtual function. 
		/// </summary>
		public virtual void SaveToRegistry(String rootKey)
		{
		}
		/// <summary>
		/// virtual function. 
		/// </summary>
		public virtual void LoadFromRegistry(String rootKey)
		{
		}

		#endregion

		#region Private method
		private bool mVisible;
		private bool mExpanded;
		private string mTitle;
		private ArrayList mSubInfoTree;
		private int mPageBegin;
		private int mPageCapacity = 5;
		#endregion
	}

	
}
