/*
 * Cleans an article body before it is saved: script, style and iframe blocks and HTML comments
 * are removed.
 */
using System.Text.RegularExpressions;

namespace BlogGather
{
    public class Filter
    {
        public static string FilterAll(string strContent)
        {
            strContent = Regex.Replace(strContent, @"<(script|style|iframe)[\w\W]*?</\1>", "", RegexOptions.IgnoreCase);
            return Regex.Replace(strContent, @"<!--[\w\W]*?-->", "");
        }
    }
}
