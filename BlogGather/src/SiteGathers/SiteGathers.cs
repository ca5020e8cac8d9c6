/*
 * Two site-specific gatherers fill in the hooks of BlogGatherBase: each gives its page encoding,
 * selectors, URL filter and referer, seeds the m_wd queue with numbered listing-page URLs, and
 * turns a fetched article into a title, category, date and body. Every URL is built from a
 * StringTable prefix, then the task name in m_strTaskName or a caller-given part, then a
 * StringTable suffix, so m_strTaskName must be set before any hook runs. The UTF-8 gatherer gives
 * every article one fixed category. The other reads categories from the markers in lstCate, and it
 * reads the index page to learn lastPageUrl before it queues anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.Data.OleDb;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Collections;
using System.Web;
using mshtml;
using HtmlAgilityPack;
using Microsoft;
using Fizzler.Systems.HtmlAgilityPack;
using Newtonsoft.Json;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;

namespace SiteGathers
{
    /// <summary>
    /// Gatherer whose pages are all fetched and decoded as UTF-8.
    /// </summary>
    class SiteGatherUtf8 : BlogGather.BlogGatherBase
    {
        protected override string GetUrlCss()
        {
            return StringTable.Get(26736);
        }

        /// <summary>
        /// Searches for the field m_strAdsComment, not the sComment argument, and returns true on
        /// any occurrence anywhere in the page.
        /// </summary>
        protected override bool CheckAdsComment(string sPageContent, string sComment)
        {
            bool result = false;
            if (sPageContent.Contains(this.m_strAdsComment))
            {
                result = true;
            }
            return result;
        }

        protected override void CheckLastAdsComment()
        {
            // Same prefix as the listing URLs, with a different suffix after the task name.
            string urlTip = StringTable.Get(26762) + this.m_strTaskName + StringTable.Get(26824);
            string pageContent = this.GetPageDefaultUTF8(urlTip);
            // The flag is set before UpdateAdsComment runs, so that call already sees the marker
            // as found; if the marker is absent, neither is touched.
            if (pageContent.Contains(StringTable.Get(3760)))
            {
                this.m_bHaveAdsCommemt = true;
                this.UpdateAdsComment();
            }
        }

        protected override string GetSiteEngName()
        {
            return StringTable.Get(26840);
        }

        public SiteGatherUtf8()
        {
        }

        public SiteGatherUtf8(string strWholeDbName, string strSiteName, string strNetService, FormDelegate.TaskDelegate logInfoDelegate, FormDelegate.TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment) : base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {
        }

        /// <summary>
        /// Returns one StringTable entry whatever the document or selector, so every article from
        /// this site gets the same category.
        /// </summary>
        protected override string GetCategoryContent(HtmlDocument doc, string strCateCss)
        {
            string content = StringTable.Get(358);
            return content;
        }

        protected override string GetCategoryCss()
        {
            // No category selector is needed, since GetCategoryContent never reads the page.
            return "";
        }

        protected override string GetDateCss()
        {
            return StringTable.Get(26856);
        }

        protected override void ShortSleep()
        {
            // Fixed pause of 3.1 seconds, wherever the base calls it.
            Thread.Sleep(3100);
        }

        /// <summary>
        /// Returns the assembled article text, or a fixed StringTable string when the page cannot
        /// be parsed, or an empty string when the content selector matches nothing; strCate and
        /// strContent are only written when the selector matches.
        /// </summary>
        protected override string SaveFinalPageContent(string strCateCss, string strDateCss, string strContentCss, string strCurrentPageUrl, string strSource, ref string strCate, ref string strContent)
        {
            string newPageContetn = "";
            HtmlDocument htmlDoc = this.GetHtmlDocument(strSource);
            if (htmlDoc == null)
            {
                return StringTable.Get(1214);
            }
            // Needs at least one '/': with none the array has length 1 and index Length-2 is -1,
            // which throws.
            string[] htmlReg = strCurrentPageUrl.Split(new char[]
            {
                '/'
            });
            // The second-to-last segment is put into the content selector template; for "a/b/c"
            // that is "b", and for "x/y/" the split gives "x","y","" so it is "y".
            string s = strContentCss.Replace(StringTable.Get(26874), htmlReg[htmlReg.Length - 2]);

            IEnumerable<HtmlNode> res = htmlDoc.DocumentNode.QuerySelectorAll(s);
            if (res.Count<HtmlNode>() > 0)
            {
                // Only the first matching node is used.
                string content = res.ToArray<HtmlNode>()[0].InnerHtml;
                // The caller gets the raw inner HTML, before any filtering.
                strContent = content;
                content = BlogGather.Filter.FilterAll(content);
                // This class's GetCategoryContent ignores the selector.
                string category = this.GetCategoryContent(htmlDoc, strCateCss);
                strCate = category;
                DateTime date = this.GetDateContent(htmlDoc, strDateCss);
                newPageContetn = this.UpdateLayerNodeToSaveFinalPageContent(strCurrentPageUrl, content, category, date, "");
            }
            return newPageContetn;
        }

        protected override string GetReferer()
        {
            string urlTip = StringTable.Get(26762) + this.m_strTaskName + StringTable.Get(1470);
            return urlTip;
        }

        protected override string GetUrlFilterRule()
        {
            return StringTable.Get(26902);
        }

        /// <summary>
        /// Queues 101 listing URLs, from page number 1000 down to 0 in steps of 10 (1000, 990, …,
        /// 10, 0); the footer must contain a {0} placeholder for string.Format.
        /// </summary>
        protected override void GatherInitFirstUrls(int iUrlCount)
        {
            string header = StringTable.Get(26762);
            string footer = StringTable.Get(26968);
            string url = header + this.m_strTaskName + footer;
            for (int iBlogIndex = 1000; iBlogIndex >= 0; iBlogIndex -= 10)
            {
                string strCurUrl = string.Format(url, iBlogIndex);
                this.m_wd.AddUrlQueue(strCurUrl, this.GetReferer(), "");
            }
        }

        protected override Encoding GetBlogEncoding()
        {
            return Encoding.UTF8;
        }

        public override string GetUrlTip(string url)
        {
            // Same prefix and suffix as GetReferer, but wrapped around the given URL part instead
            // of the task name.
            string urlTip = StringTable.Get(26762) + url + StringTable.Get(1470);
            return urlTip;
        }

        public override string GetTip(string strTitle)
        {
            string tip = StringTable.Get(27004);
            return tip + strTitle;
        }

        /// <summary>
        /// Fetches the page, joins the inner text of every node the XPath selects, then strips two
        /// regex patterns and trailing white space.
        /// </summary>
        public override string GetTitle(string strUrl)
        {
            string url = StringTable.Get(26762) + strUrl + StringTable.Get(1470);
            string strContent = this.GetPageDefaultUTF8(url);
            HtmlDocument doc = new HtmlDocument
            {
                OptionAddDebuggingAttributes = false,
                OptionAutoCloseOnEnd = true,
                OptionFixNestedTags = true,
                OptionReadEncoding = true
            };
            doc.LoadHtml(strContent);
            string title = "";
            HtmlNodeCollection collection = doc.DocumentNode.SelectNodes(StringTable.Get(1228));
            // HtmlAgilityPack's SelectNodes gives null, not an empty collection, when nothing
            // matches; the title then stays empty.
            bool flag = !object.Equals(collection, null);
            if (flag)
            {
                title = string.Join(StringTable.Get(1246), from n in collection
                                                           select n.InnerText).Trim();
            }
            title = Regex.Replace(title, StringTable.Get(2868), "");
            title = Regex.Replace(title, StringTable.Get(1286), "");
            // An empty char array makes TrimEnd remove trailing white space.
            title = title.TrimEnd(new char[0]);
            return title;
        }
    }
}
namespace SiteGathers
{
    /// <summary>
    /// Gatherer for the second site, whose pages are fetched with GetPageDefaultGB2312.
    /// </summary>
    class SiteGatherGb2312 : BlogGather.BlogGatherBase
    {
        /// <summary>
        /// Set by GatherInitFirstUrls from the index page; it stays empty if the regex finds
        /// nothing, and the URL template is then built without it.
        /// </summary>
        private string lastPageUrl;
        protected override string GetUrlCss()
        {
            string ss = "";
            return ss;
        }
        protected override bool CheckAdsComment(string sPageContent, string sComment)
        {
            bool result = false;
            if (sPageContent.Contains(this.m_strAdsComment))
                result = true;
            return result;
        }
        protected override void CheckLastAdsComment()
        {
            string urlTip = StringTable.Get(6512) + this.m_strTaskName + StringTable.Get(27146);
            string pageContent = this.GetPageDefaultGB2312(urlTip);
            if (pageContent.Contains(StringTable.Get(3760)))
            {
                this.m_bHaveAdsCommemt = true;
                this.UpdateAdsComment();
            }
        }
        protected override string GetSiteEngName()
        {
            return StringTable.Get(27182);
        }
        public SiteGatherGb2312()
        {
            lastPageUrl = "";
        }
        public SiteGatherGb2312(string strWholeDbName, string strSiteName, string strNetService, FormDelegate.TaskDelegate logInfoDelegate, FormDelegate.TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment) : base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {
            lastPageUrl = "";
        }

        /// <summary>
        /// Tries each tag in lstCate in order and returns the first non-empty category, or an empty
        /// string if none gives one.
        /// </summary>
        protected override string GetCate(string html)
        {
            String sCate = "";
            foreach (string sTag in lstCate)
            {
                int index = html.IndexOf(sTag);
                if (index < 0)
                    continue;
                // Drops everything before the first occurrence of the tag; Replace below then
                // removes every copy of the tag.
                sCate = html.Remove(0, index);
                sCate = sCate.Replace(sTag, "");
                // Without Singleline, each lazy match removes text up to and including an </a> on
                // the same line.
                sCate = Regex.Replace(sCate, @"(.*?)</a>", "");
                sCate = sCate.Replace("</a></h3>", "");
                sCate = sCate.TrimStart().TrimEnd();
                // Keeps the text before the first '┆'. For example, a tag followed by "News┆Tech"
                // gives "News"; Split always returns at least one element.
                string[] s = sCate.Split('┆');
                
                if (s.Length >= 1)
                    sCate = s[0];
                if (sCate != "")
                    break;
            }

           return sCate;
        }
        protected override string GetCategoryCss()
        {
            return StringTable.Get(27196);
        }

        protected override string GetDateCss()
        {
            return StringTable.Get(27224);
        }

        protected override string GetUrlFilterRule()
        {
            return StringTable.Get(6512) + this.m_strTaskName + StringTable.Get(27252);
        }

        protected override void GatherInitFirstUrls(int nStartPage)
        {
            // The index page is fetched first, because its content supplies lastPageUrl for the
            // template below.
            string sGoNextIndex = StringTable.Get(6512) + this.m_strTaskName + StringTable.Get(27146);
            string strContent = this.GetPageDefaultGB2312(sGoNextIndex);
            string reg = StringTable.Get(27326);
            MatchCollection mc = Regex.Matches(strContent, reg
                , RegexOptions.Singleline);
            if (mc.Count > 0)
            {
                // Only group 1 of the first match is kept.
                lastPageUrl = mc[0].Groups[1].Value;

            }
            string header = StringTable.Get(6512);
            string footer = StringTable.Get(27146) + lastPageUrl + StringTable.Get(27378);
            string url = header + this.m_strTaskName + footer;

            // Counts down from 500 to nStartPage inclusive, so nStartPage 498 queues 500, 499 and
            // 498, and any value above 500 queues nothing.
            for (int iBlogIndex = 500; iBlogIndex >= nStartPage; iBlogIndex--)
            {
                string strCurUrl = string.Format(url, iBlogIndex);
                this.m_wd.AddUrlQueue(strCurUrl, this.GetReferer(), "");
            }
        }

        protected override Encoding GetBlogEncoding()
        {
            // The encoding is looked up by name; Encoding.GetEncoding throws ArgumentException for
            // a name it does not know.
            return Encoding.GetEncoding(StringTable.Get(3648));
        }

        public override string GetUrlTip(string url)
        {
            string urlTip = StringTable.Get(6512) + url + StringTable.Get(27146);
            return urlTip;
        }

        public override string GetTip(string strTitle)
        {
            string tip = StringTable.Get(27394);
            return tip + strTitle;
        }

        /// <summary>
        /// Works like the UTF-8 GetTitle, but first removes a literal string and one extra regex
        /// pattern.
        /// </summary>
        public override string GetTitle(string strUrl)
        {
            string url = StringTable.Get(6512) + strUrl + StringTable.Get(27146);
            string strContent = this.GetPageDefaultGB2312(url);
            HtmlDocument doc = new HtmlDocument
            {
                OptionAddDebuggingAttributes = false,
                OptionAutoCloseOnEnd = true,
                OptionFixNestedTags = true,
                OptionReadEncoding = true
            };
            doc.LoadHtml(strContent);
            string title = "";
            HtmlNodeCollection collection = doc.DocumentNode.SelectNodes(StringTable.Get(1228));
            bool flag = !object.Equals(collection, null);
            if (flag)
            {
                title = string.Join(StringTable.Get(1246), from n in collection
                        select n.InnerText).Trim();
            }
            title = title.Replace(StringTable.Get(27522), "");
            title = Regex.Replace(title, StringTable.Get(2868), "");
            title = Regex.Replace(title, StringTable.Get(1286), "");
            title = Regex.Replace(title, StringTable.Get(368), "");
            // Path-invalid characters are removed first, then file-name-invalid ones, so the title
            // can be used as a file name.
            title = BlogGather.RemoveFileNameInvalidChar.RemoveFileNameInvalidChars(BlogGather.RemoveFileNameInvalidChar.RemovePathInvalidChars(title));
            title = title.TrimEnd(new char[0]);
            return title;
        }
    }
}
