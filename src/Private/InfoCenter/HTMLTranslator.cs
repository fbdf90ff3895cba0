using System;
using System.Xml;

using System.Text.RegularExpressions;
namespace Autodesk.Private.InfoCenter
{
    class HtmlTranslator
    {
        static System.Text.RegularExpressions.Regex removeHtmlTags = new System.Text.RegularExpressions.Regex(@"<(?![!/]?[][>\s])[^>]*>",RegexOptions.Compiled );

        // Compiled Regex are faster, so we need keep these regex here.
        // also, create xmldocument elements once (in CommunityPalette and ResultItem)to improve performance.

        static XmlDocument document = new XmlDocument();

        public static String TranslateText(String text)
        {
            if(text== null || text== String.Empty )
                return text;

            String regexStr = text;
            regexStr = removeHtmlTags.Replace(text, String.Empty);

            regexStr = regexStr.Replace("&nbsp;", " ");
            regexStr = regexStr.Replace("&lt;","<");
            regexStr = regexStr.Replace("&gt;", ">");
            regexStr = regexStr.Replace("&amp;","&");
            return regexStr;
        }
    }
}
