using System;
using System.Text;

using Autodesk.Internal.InfoCenter;

namespace Autodesk.Private.InfoCenter
{
	/// <summary>
	/// IsysSource
	/// Queries filtered sources.
	/// </summary>
	internal class IsysSource : SourceBase, IDisposable
	{
		private string mIsysInstallPath;
        private short mIsysInstance;
		private string mIsysIndexPath;

		private string mFilterFile;

		private string mGroup;
		private string mCategory;

		/// <summary>
		/// IsysSource
		/// 
		/// IsysSource constructor.  Accepts and initializes the 
		/// parameters for Isys for the query.
		/// </summary>
		/// <param name="installPath">The path to the Isys DLL</param>
		/// <param name="indexPath">Isys index</param>
		public IsysSource(string installPath, string indexPath, string group, string category, string filename)
		{
			mIsysInstallPath = installPath;
			mFilterFile = filename;
			// filename can be the full path : extracts the filename if there is a slash 
			int pos = filename.LastIndexOf('\\') + 1;
			int len = filename.Length - pos;
			mFilterFile = filename.Substring(pos, len);

			mGroup = group;
			mCategory = category;

			mIsysIndexPath = indexPath;

			InitializeIsys();
		}

		public IsysSource(string installPath, string indexPath)
		{
			mIsysInstallPath = installPath;
			mIsysIndexPath = indexPath;

			mFilterFile = "";
			mGroup = "";
			mCategory = "";

			InitializeIsys();

		}

		/// <summary>
		/// InitializeIsys
		/// 
		/// Loads the Isys DLL and configures for this query.  This 
		/// function is called by the constructor.
		/// </summary>
		protected void InitializeIsys()
		{
            Error_Control_Block lErrorInfo = new Error_Control_Block();

			try
			{
                mIsysInstance = InitializeIsysHelper.InitializeIsys(mIsysInstallPath);

				// check that we actually got an instance before progressing
				if (mIsysInstance == 0)
				{
					return;
				}

				// now configure Isys for this query
                ISYS.Switch_Instance(mIsysInstance, ref lErrorInfo);
                ISYS.Set_Metadata_Relevance_Boost(9, ref lErrorInfo);
				
				
				Query_Result_Block qctrl = new Query_Result_Block();

                Filter_Block filter = new Filter_Block();
                filter.Name_Like = "";
                filter.Path_Omits = "";
                filter.Name_Unlike = "";
                filter.Category_Unlike = "Exclude";
                filter.Category_Like = "";
                filter.FileType = 0;
                filter.Path_Contains = mFilterFile;
                //This calls requires the index file to be loaded to work
                ISYS.FileName_Filter(
                    240, 
                    ref filter, 
                    ref qctrl, 
                    ref lErrorInfo);
				
				ISYS.Set_Maximum_Found_Documents(20, ref lErrorInfo);
			}
			catch (Exception e)
			{
				InfoLog.AppendMessage(e.ToString());
			}
		}

		/// <summary>
		/// ExecuteQuery
		/// 
		/// Executes the query that there exists data for within
		/// this object for the specified index.
		/// </summary>
		/// <returns>ResultItemCollection</returns>
		public override ResultItemCollection ExecuteQuery()
		{
			// Is Isys set up so we can acutally do something?
			lock("One Isys search at a time :-(")		// Lock has to be on a reference type not value type
			{
				Error_Control_Block lErrorInfo = new Error_Control_Block();
				StringBuilder lSpelling = new StringBuilder(10000);
				System.IntPtr wordlen = new System.IntPtr((int)mQueryString.Length);
				System.IntPtr location = new System.IntPtr((int)0);
				bool lDatabaseOpen = false;

                Query_Result_Block qctrl = new Query_Result_Block();
				try
				{
					// Check Isys instance
					if (mIsysInstance == 0)
					{	// If no instance bail
						return null;
					}

					ISYS.Switch_Instance(mIsysInstance, ref lErrorInfo);
					// open the database
					ISYS.Open_Database(mIsysIndexPath, 0, ref lErrorInfo);
					lDatabaseOpen = true;
					
					// Setup and Perform the find
					Byte[] byteString = System.Text.Encoding.UTF8.GetBytes(mQueryString);
                    // 1/29/07, for Agg2003 Bug #304255, Change Isys find mode 5 (IS_FIND_MODE_COMPOUND) to 19 (IS_FIND_MODE_PHRASE)
                    ISYS.Perform_Find(
					    byteString,    // Phrase to search on 
					    19,     // Mode of search (Boolean way) 
					    System.IntPtr.Zero,      // No find language 
					    ref qctrl,      // Results 
					    ref lErrorInfo); // Error info 
					// By default, sort in descending relevance order
					ISYS.Sort_Documents(8, ref lErrorInfo);

					// check # of hits
					if (qctrl.Total_Hits == 0)
						ISYS.Get_Query_Spelling_Suggestion(mQueryString, 1, ref location, ref wordlen,
							lSpelling, ref lErrorInfo);

					Convert2ResultItemCollection(ref qctrl);

					ISYS.Close_Database(ref lErrorInfo);
					lDatabaseOpen = false;

					if (mResults.Count == 0 && !string.IsNullOrEmpty(lSpelling.ToString()))
					{
						int endPos = lSpelling.ToString().IndexOf(" ");
						if (endPos <= 0)
							endPos = lSpelling.Length;

						string dymString = lSpelling.ToString().Substring(0, endPos);
						mResults.DidYouMeanStr = dymString;
					}
					AddZeroResultsMsg();

					return mResults;
				}
				catch (Exception e)
				{
                    InfoLog.AppendMessage(e.ToString());
					return null;
				}
				finally
				{
					if (lDatabaseOpen)
						ISYS.Close_Database(ref lErrorInfo);
				}
			}//end of lock
		}

		/// <summary>
		/// Convert2ResultItemCollection
		/// 
		/// Converts the result from Isys to the correct format
		/// that will be used by InfoPallette.  In essence we are above
		/// on the MVC architecture here.  Now we're just going to tweak a few
		/// strings so that they are usable to external components.
		/// </summary>
		private void Convert2ResultItemCollection(ref Query_Result_Block qrb)
		{
            mResults = new ResultItemCollection(mGroup, mCategory);

			if (qrb.Total_Hits > 0 && qrb.Num_Docs > 0)
			{
				IsysResultItem ir;

				Document_Control_Block dcb = new Document_Control_Block();
                Error_Control_Block lErrorInfo = new Error_Control_Block();

				for (int i = 0; i < qrb.Num_Docs; i++) 
				{
					ir = new IsysResultItem();

					ir.IsysIndexPath = mIsysIndexPath;
					ir.IsysInstance = mIsysInstance;
					ir.QueryString = mQueryString;
					ir.mDocNum = i + 1;
                    ISYS.Get_Document_Record((i+1), ref dcb, ref lErrorInfo);

					//convert from UTF-8 to Unicode
					ir.Title = System.Text.Encoding.UTF8.GetString(dcb.Document_Title);

					int endIndex = ir.Title.IndexOf('\0');
					if (ir.Title.Length > 1 && endIndex > 0)
					{
						ir.Title = ir.Title.Substring(0, endIndex);
					}

					// Try and get the mime type so we can determine what to do with the
					// hits we're retrieving from Isys and setup uri.
					
					// AD's Info Sources uses two different chm documents types for local and help
					// chm 49 is the the generic chm
					// chm 50 is the specific Autodesk help chm
					if(dcb.File_Format == 50 || dcb.File_Format == 49)
					{
						ir.Type = ResultType.ChmFile;
						// is there a relative html link
						// c:\windows\help\foo.chm(/DefaultHelp/TOC.html) : !documents in site collections are always with respect to the main chm site.
						string fileName = dcb.Full_File_Name;
						int lastBackslashIndex = fileName.LastIndexOf('\\');
						string uriString;
						string relativeUrl;
						int leftParenIndex = fileName.LastIndexOf('(');
						if (leftParenIndex > 0)
						{
							uriString = fileName.Substring(0, leftParenIndex);
							int numChars = fileName.LastIndexOf(')') - fileName.LastIndexOf('(');
							relativeUrl = fileName.Substring(leftParenIndex+1, numChars-1);
						}
						else
						{
							uriString = fileName;
							relativeUrl = null;
						}

						if (relativeUrl == null)
							ir.Uri = new Uri(uriString);
						else
							ir.Uri = new Uri(uriString + "::/" + relativeUrl);  // uri must be preceeded by ::/ (uri is chm path, "sub-uri" is rel html path)
					}
					else
					{
						ir.Uri = new Uri(dcb.Full_File_Name);
					}
					
					ir.Category = mCategory;
					ir.Group = mGroup;
					ir.Keyword = mQueryString;

					mResults.Add(ir);
				}
			}  // end query number check
		}

		public string Group
		{
			set
			{
				mGroup = value;
			}
			get
			{
				return mGroup;
			}
		}

		public string Category
		{
			set
			{
				mCategory = value;
			}
			get
			{
				return mCategory;
			}
		}
		//------------------------------------------
		/// <summary>
		/// close Isys instance, i.e. end the session
		/// </summary>
		//------------------------------------------
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// actual dispose function 
		/// </summary>
		/// <param name="Disposing">true when call is from managed code</param>
		protected virtual void Dispose(bool Disposing)
		{
			Error_Control_Block lErrorInfo = new Error_Control_Block();

			if (mIsysInstance == 0)		// it was never opened, bail
				return;
			try
			{
                ISYS.Switch_Instance(mIsysInstance, ref lErrorInfo);
                ISYS.Close_Instance(ref lErrorInfo);
			}
			catch (Exception e)
			{
                InfoLog.AppendMessage(e.ToString());
			}
		}
	}
}
