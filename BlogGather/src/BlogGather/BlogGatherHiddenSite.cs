/*
 * Supplies BlogGatherBase with the rules for one blog site. The base class asks it for selectors,
 * a URL filter rule, the text encoding and the first list-page URLs, and calls it for tip URLs,
 * titles and comment checks. Most strings come from numbered lookups. The prefix 18258 begins the
 * list-page, tip and title URLs, so all of them point at the same host path. m_strTaskName is
 * inherited and spliced into the list-page, filter and comment URLs, so it must be set before
 * GatherInitFirstUrls, GetUrlFilterRule or either comment check runs.
 */
using System;
using System.Linq;
using System.Text;
using AU_HTML2TXT.BLL;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.ComponentModel;
using HtmlAgilityPack;
using Fizzler.Systems.HtmlAgilityPack;
using System.Web;
using mshtml;
using Newtonsoft.Json;
using Microsoft.VisualBasic.Devices;
using Microsoft.VisualBasic;
using FormDelegate;
using BlogGather;

namespace BlogGather
{
    internal class BlogGatherHiddenSite : BlogGatherBase
    {  
        /// <summary>
        /// Returns an empty string for the URL selector, while the other selector methods return
        /// numbered lookups.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetUrlCss()
        {
            return "";
        }

        /// <summary>
        /// Fetches, as UTF-8, a page built from the 3714 prefix and the task name. Only if that
        /// page contains the 3760 marker does it set m_bHaveAdsCommemt and call UpdateAdsComment.
        /// When the marker is missing, the flag keeps whatever value it already had.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void CheckLastAdsComment()
        {
            string urlLast = HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(3714) + m_strTaskName;
            string html = GetPageDefaultUTF8(urlLast);
            if (html.Contains(HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(3760)))
            {
                m_bHaveAdsCommemt = true;
                UpdateAdsComment();
            }
        }

        /// <summary>
        /// Builds a comment-page URL from the last path segment of the article URL and reports
        /// whether that page holds m_strAdsComment. For a URL ending in '/a/b' the segment is 'b'.
        /// The 2824 string is removed from it when present, otherwise the 3780 string is, so only
        /// one of the two is ever stripped. A URL ending in '/' gives an empty segment, and a null
        /// url throws at Split.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool CheckAdsComment(string P, string url)
        {
            string[] aryurl = url.Split('/');
            string endurlcur = aryurl[aryurl.Length - 1];
            if (endurlcur.Contains(HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(2824)))
            {
                endurlcur = endurlcur.Replace(HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(2824), "");
            }
            else
            {
                endurlcur = endurlcur.Replace(HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(3780), "");
            }
            // The stripped segment sits between the task name and two fixed pieces, so the same
            // task and article always map to the same comment page.
            string urlcom = HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(3714) + m_strTaskName + HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(3792) + endurlcur + HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(3824);
            string html = GetPageDefaultUTF8(urlcom);
            bool bHaveAdsComment = false;
            // string.Contains is an ordinal, case-sensitive match, and a null m_strAdsComment
            // makes it throw ArgumentNullException.
            if (html.Contains(m_strAdsComment))
            {
                bHaveAdsComment = true;
            }
            return bHaveAdsComment;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetSiteEngName()
        {
            return HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18078);
        }

        /// <summary>
        /// Both constructors end with the same static call, so it runs whichever constructor is
        /// used. In the seven-argument one it runs after the base constructor has finished.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BlogGatherHiddenSite()
        {
            KKBIPOAJBENCMGMGAPMIOICKGILENKAACHLA.AJDBCNELHNHDEBHPBMPOEAKEJLGFHKOOKAIP.FDHMIMOPJIOPEHOKOJHDJHCBOJPACIAENONI();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BlogGatherHiddenSite(string strWholeDbName, string strSiteName, string strNetService, FormDelegate.TaskDelegate logInfoDelegate, FormDelegate.TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment)
            : base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {
            KKBIPOAJBENCMGMGAPMIOICKGILENKAACHLA.AJDBCNELHNHDEBHPBMPOEAKEJLGFHKOOKAIP.FDHMIMOPJIOPEHOKOJHDJHCBOJPACIAENONI();
        }

        /// <summary>
        /// The category, date and main-content selectors are fixed lookups that don't involve
        /// m_strTaskName, so they are the same for every task.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetCategoryCss()
        {
            return HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18096);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetDateCss()
        {
            return HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18126);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetMainContentCss()
        {
            return HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18154);
        }

        /// <summary>
        /// Unlike the selectors, the filter rule wraps m_strTaskName between the 18188 and 18226
        /// pieces, so each task gets its own rule.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetUrlFilterRule()
        {
            return HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18188) + m_strTaskName + HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18226);
        }

        /// <summary>
        /// Queues list-page URLs from page 500 down to nMinPage inclusive, highest first. With nMinPage = 498 it
        /// queues pages 500, 499 and 498. With nMinPage above 500 it queues nothing, and with nMinPage of 0 or
        /// less it queues 501 or more pages. The prefix, task name and suffix together form the
        /// string.Format pattern, with i as its argument, so a brace in the task name can make
        /// string.Format throw FormatException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void GatherInitFirstUrls(int nMinPage)
        {
            string urlprefix = HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18258);
            string urlsuffix = HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18306);
            string url = urlprefix + m_strTaskName + urlsuffix;
            for (int i = 500; i >= nMinPage; i--)
            {
                string tmpurl = string.Format(url, i);
                // Every queued URL carries the same referer from GetReferer and an empty third
                // argument.
                m_wd.AddUrlQueue(tmpurl, GetReferer(), ""); 
            }
        }

        /// <summary>
        /// Reports UTF-8, which matches GetPageDefaultUTF8, the reader used for every fetch in this
        /// class.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Encoding GetBlogEncoding()
        {
            return Encoding.UTF8;
        }

        /// <summary>
        /// Joins the shared 18258 prefix, strTaskName and the 2364 suffix. The front is the same as in
        /// GatherInitFirstUrls, but the ending differs from the 1470 suffix that GetTitle uses.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetUrlTip(string strTaskName)
        {
            string urlprefix = HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18258);
            return urlprefix + strTaskName + HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(2364);
        }

        /// <summary>
        /// Prepends a fixed lookup to strResult. strResult is neither checked nor altered, and string concatenation
        /// turns a null strResult into just the prefix.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetTip(string strResult)
        {
            return HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18386) + strResult;
        }

        /// <summary>
        /// Applies two replacements in sequence, the second running on the output of the first.
        /// Text produced by the first can therefore be matched by the second, and swapping the two
        /// can change the result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string ProcessCodeEmbeded(string content)
        {
            string result = content.Replace(HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(5464), HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(5486));
            result = result.Replace(HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(5552), HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(5578));
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetTitle(string strTaskName)
        {
            string url = HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18258) + strTaskName + HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1470);
            string html = GetPageDefaultUTF8(url);
            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument() { OptionAddDebuggingAttributes = false, OptionAutoCloseOnEnd = true, OptionFixNestedTags = true, OptionReadEncoding = true };
            doc.LoadHtml(html);
            string title = "";
            var nodes = doc.DocumentNode.SelectNodes(HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1228));
            // SelectNodes in HtmlAgilityPack returns null rather than an empty collection when
            // nothing matches. Without this check the join would throw; with it, the title stays
            // empty.
            if (!object.Equals(nodes, null))
            {
                // All matched nodes are joined with the 1246 separator and then trimmed, so
                // several matches become one title.
                title = string.Join(HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1246), (from node in nodes select node.InnerText).ToArray()).Trim();
            }
            int index = title.LastIndexOf(HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1296));
            // The cut requires index above 0. A marker at position 0 would leave an empty title,
            // so in that case the title is kept whole. With the last occurrence at index 12, only
            // the first 12 characters stay. Earlier occurrences are ignored.
            if (index > 0)
            {
                title = title.Substring(0, index);
            }
            // Three numbered patterns are removed in order, each running on the result of the
            // previous one.
            title = Regex.Replace(title, HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(2868), "");
            title = Regex.Replace(title, HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1286), "");
            title = Regex.Replace(title, HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(368), "");
            // Path-invalid characters are removed before file-name-invalid ones. Trailing
            // whitespace is trimmed last because the removals can leave some at the end.
            title = RemoveFileNameInvalidChar.RemoveFileNameInvalidChars(RemoveFileNameInvalidChar.RemovePathInvalidChars(title));
            title = title.TrimEnd();
            return title;
        }
    }
}
