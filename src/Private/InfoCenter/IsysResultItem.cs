/*
 * A search result whose tooltip is built lazily from a full-text index. GetToolTip calls
 * PerformFind only while the tooltip is empty. PerformFind selects the stored engine instance,
 * opens the index at the stored path, runs the UTF-8 query into the result block and sorts.
 * GetHitLine then opens document mDocNum, reads the first non-empty line with a hit, and
 * StripStyleCodes cleans that line before it becomes the tooltip.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Autodesk.Private.InfoCenter
{
	internal class IsysResultItem : Autodesk.Internal.InfoCenter.ResultItem
	{
        public short mIsysInstance;
	    public string mQueryString;
        public string mIsysIndexPath;
	    /// <summary>
	    /// Filled by Perform_Find and read by GetHitLine for its document and hit counts.
	    /// </summary>
	    private Query_Result_Block mQrb;
        public int mDocNum;

		public short IsysInstance
		{
			get { return mIsysInstance; }
			set { mIsysInstance = value; }
		}

		public string QueryString
		{
			get { return mQueryString; }
			set { mQueryString = value; }
		}

        public string IsysIndexPath
        {
            get { return mIsysIndexPath;}
            set { mIsysIndexPath = value;}
        }

        public override string GetToolTip()
        {
            if (TooltipText == null || TooltipText == "")
                PerformFind();

            return TooltipText;
        }

        public void PerformFind()
        {
            Error_Control_Block ecb = new Error_Control_Block();

            // With instance 0 no search runs and the tooltip is left as it was.
            if (mIsysInstance == 0)
                return;

            ISYS.Switch_Instance(mIsysInstance, ref ecb);
            ISYS.Open_Database(mIsysIndexPath, 0, ref ecb);
                byte[] querybuffer = System.Text.Encoding.UTF8.GetBytes(mQueryString);
            ISYS.Perform_Find(querybuffer, 0x11, System.IntPtr.Zero/*iNumOfRes*/, ref mQrb, ref ecb);
            ISYS.Sort_Documents(8, ref ecb);

            GetHitLine();
        }

        void GetHitLine()
        {
            int iNumOfLines = 0;
            short flags = 0;
            StringBuilder DocName = new StringBuilder(256);
            string LineStr;
            byte[] DocLine = new byte[255];
            Document_Control_Block pDCB = new Document_Control_Block();
            Error_Control_Block ecb = new Error_Control_Block();

            if (mQrb.Num_Docs <= 0 || mQrb.Total_Hits <= 0)
                return;

            ISYS.Get_Document_Record(mDocNum, ref pDCB, ref ecb);
            int iDoc = ISYS.Open_Document(mDocNum, 1 /*OPEN_INC_FILTER */, ref iNumOfLines, ref flags, DocName, ref ecb);

            int lindex = 0;
            if (iDoc >= 0)
            {
                int iTries = 0;
                // Asks for the hit line after lindex and moves lindex one line on per pass. It
                // stops at the first non-empty line, when lindex reaches the line count, or after
                // six reads.
                do
                {
                    int iLineWHit = ISYS.Get_Line_With_Hit_After(iDoc, lindex, ref ecb);
                    ISYS.Get_Document_Line(iDoc, iLineWHit, DocLine, ref ecb);
                    LineStr = System.Text.Encoding.UTF8.GetString(DocLine).TrimEnd('\0');
                    lindex++;
                    iTries++;
                } while (System.String.IsNullOrEmpty(LineStr) && lindex < iNumOfLines && iTries <= 5);

                TooltipText = StripStyleCodes(LineStr);
                // A line that strips down to nothing falls back to the item's title.
                if (TooltipText == "")
                    TooltipText = Title;

                ISYS.Close_Document(iDoc, ref ecb);
            }
        }

        string StripStyleCodes(string strOrigin)
        {
            string strRtn = strOrigin;
            for (int i = 0; i < strRtn.Length; i++)
            {
                char c = strRtn[i];
                if (c == 0x06 && (i + 1) < strRtn.Length)
                {
                    strRtn = strRtn.Remove(i + 1, 1);
                }
                if (c <= 0x10)
                {
                    strRtn = strRtn.Remove(i, 1);
                    // Steps back so the character that moved into position i is checked as well.
                    i--;
                }
            }
            strRtn = strRtn.TrimStart(' ');
            strRtn = strRtn.TrimEnd(' ');

            int pos = strRtn.IndexOf('\0');
            if (strRtn.Length > 1 && pos > 0)
                strRtn = strRtn.Substring(0, pos);

            return strRtn;
        }
	}
}
