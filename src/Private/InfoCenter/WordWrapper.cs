using System;

using System.Drawing;

using System.Collections;


namespace Autodesk.Private.InfoCenter
{
    class WordWrapper
    {
        //
        // Split line by certain mark, try to make all strings' width < iWidth
        //
        // Input: str: original string, need to be splitted
        //        ft: string's fonrt
        //        iWidth: effect string's width
        //        g: Graphics, used to calculate string's width
        //        startWidth: it the string is the first line of the string, the width need minus it.
        // Return: ArrayList, array of splitted string.
        //
        public static ArrayList SplitLineByMark(string str, Font ft, int iWidth, Graphics g, int startWidth)
        {
            ArrayList newArry = new ArrayList();
            if (str == null || str == "" || ft == null || iWidth <= 0 || startWidth >= iWidth || g == null)
            {
                return newArry;
            }

            char[] chars = new char[] { ' ', '/', ':', '.', ',', '\\', '=', '&', '@','-',',', '[', ']', '(', ')', '{', '}', '<', '?', '>', '#', '!', '\'', '"', '_'};

            string[] strs = str.Split(chars, System.StringSplitOptions.RemoveEmptyEntries);

            string currentStr = "";
            int iBeginIndex;
            if (strs.Length > 0)
            {
                iBeginIndex = str.IndexOf(strs[0]);
                if (iBeginIndex > 0)
                {
                    currentStr = str.Substring(0, iBeginIndex);
                }
            }
            
            int index,currentIndex;
            index = 0;
            currentIndex = 0;
            for (int i = 0; i < strs.Length; i++)
            {
                string sTemp = strs[i];
                index = str.IndexOf(sTemp, currentIndex);
                index += sTemp.Length;
                currentIndex = str.Length;
                if (i != strs.Length - 1)
                {
                    currentIndex = str.IndexOf(strs[i + 1], index);
                }

                string sTempMark = str.Substring(index, currentIndex - index);
                SizeF sizeF = g.MeasureString(currentStr + sTemp + sTempMark, ft);
                int iCompareWidth = (int)sizeF.Width;
                if (newArry.Count == 0)
                {
                    iCompareWidth += startWidth;
                }
                
                if (iCompareWidth < iWidth)
                {
                    currentStr += strs[i];
                    currentStr += (sTempMark);
                }
                else
                {
                    newArry.Add(currentStr);
                    currentStr = strs[i];
                    currentStr += (sTempMark);
                }
            }

            if (!str.EndsWith(" "))
            {
                currentStr.TrimEnd();
            }

            newArry.Add(currentStr);
            return newArry;
        }

        //
        // criterion: string width < iWidth
        // Input: str: original string, need to be splitted
        //        ft: string's fonrt
        //        iWidth: effect string's width
        //        g: Graphics, used to calculate string's width
        // Return: ArrayList, array of splitted string.
        //
        public static ArrayList SplitLineByWidth(string str, Font ft, int iWidth, Graphics g, int startWidth)
        {
            ArrayList newArray = new ArrayList();

            if (str == null || str == "" || ft == null || iWidth <= 0 || startWidth >= iWidth || g == null)
            {
                return newArray;
            }

            SizeF size = g.MeasureString(str, ft);
            if (size.Width <= iWidth - startWidth)
            {
                newArray.Add(str);
                return newArray;
            }

            // get size of lines
            int iLines = 1;
            iLines += ( (int)size.Width - (iWidth - startWidth) ) / iWidth;
            if ( (size.Width - (iWidth - startWidth)) % iWidth != 0)
            {
                iLines++;
            }

            if (iLines <= 1)
            {
                newArray.Add(str);
                return newArray;
            }

            // try to put string into lines
            string testString = "";
            int step = Math.Min(str.Length, str.Length * (iWidth - startWidth) / (int)size.Width);
            int addStep = Math.Min(str.Length, str.Length * iWidth / (int)size.Width);

            int tempStep = step;
            
            int currentIndex = 0;
            for (int i = 0; currentIndex < str.Length; i++)
            {
                if (i == 0)
                {
                    tempStep = step;

                    testString = str.Substring(0, step);
                    SizeF sz = g.MeasureString(testString, ft);
                    if ((int)sz.Width >= iWidth - startWidth)
                    {
                        tempStep -= 4;
                    }
                    
                }
                else
                {
                    tempStep = Math.Min(addStep, str.Length - currentIndex);

                    testString = str.Substring(currentIndex, tempStep);

                    SizeF sz = g.MeasureString(testString, ft);
                    if ((int)sz.Width >= iWidth)
                    {
                        tempStep -= 4;
                    }
                }

                if (tempStep < 0 || (tempStep == 0 && i > 0))
                {
                    break;
                }

                testString = str.Substring(currentIndex, tempStep);
                newArray.Add(testString);


                
                
                currentIndex += tempStep;

                if (currentIndex >= str.Length)
                {
                    break;
                }
            }

            return newArray;
        }

        //
        // Split line by both criterion
        // Input: str: original string, need to be splitted
        //        ft: string's fonrt
        //        iWidth: effect string's width
        //        g: Graphics, used to calculate string's width
        // Return: ArrayList, array of splitted string.
        //
        public static ArrayList SplitLine(string str, Font ft, int iWidth, Graphics g, int startWidth)
        {
            ArrayList arr1 = SplitLineByMark(str, ft, iWidth, g, startWidth);
            if (arr1 == null || arr1.Count == 0)
            {
                return arr1;
            }

            int i = 0;
            for (i = 0; i < arr1.Count; i++)
            {
                if (g.MeasureString( (string)arr1[i], ft).Width > iWidth)
                {
                    break;
                }
            }

            // the string is not splitted by mark, so split it by width.
            if (i < arr1.Count)
            {
                arr1 = SplitLineByWidth(str, ft, iWidth, g, startWidth);
            }

            return arr1;
        }

        //
        // add ... to original string,make new string's width < width
        // This method is used to process with list double insert,aggregate plate,only one row and mutli row
        // parameter: g I add it just because didn't find a way to get graphics instance.
        // return: new string or empty
        // note: if strOrigin + "..." > strOrigin, we simply return strOrigin.
        //
        public static string GetStringWithWidth(Graphics g, string strOrigin, Font ft, int iEffectWidth, int iRow)
        {
            if (strOrigin == null || strOrigin == "" || ft == null || iEffectWidth <= 0 || iRow <= 0)
            {
                return "";
            }

            string strTemp = strOrigin;
            SizeF size = g.MeasureString(strOrigin, ft);
            if (size.Width > iRow * iEffectWidth)
            {
                int iPos = (strOrigin.Length * iRow * iEffectWidth) / (int)size.Width;

                // reduce iPos by 3, so that iPos + 3 is not croped by the panel.
                // it must be 3, because ... cost about 3 char position

                if (iPos >= 3)
                {
                    iPos -= 3;
                }
                strTemp = strOrigin.Substring(0, iPos) + "...";
            }

            return strTemp;
        }
    }
}
