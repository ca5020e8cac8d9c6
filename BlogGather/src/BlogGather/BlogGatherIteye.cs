/*
 * Adapts the shared blog gatherer to one blogging site by giving the base class its XPath
 * selectors, URL patterns, UTF-8 encoding and site name. Every path is built relative to the site
 * from the task name, in the form /blog/{name}/... or /blog/{name}_{page}. Listing pages are
 * queued from the highest page number down. The trackbacks page is fetched twice over: once to
 * look for a marker text and once to read a heading as the title. When the marker appears, the
 * flag is set before UpdateAdsComment runs.
 */
using FormDelegate;
using System;
using System.Linq;
using System.Text;
using HtmlAgilityPack;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace BlogGather
{
    public class BlogGatherIteye : BlogGatherBase
    {
        protected override string GetUrlCss()
        {
            // The list that holds the post links (li > a).
            return "ul";
        }

        protected override void CheckLastAdsComment()
        {
            string strUrl = "/blog/" + this.m_strTaskName + "/trackbacks";

            // The relative path is fetched as UTF-8 and strUrl is reused to hold the returned
            // HTML, so the Contains check below searches page content, not the address.
            strUrl = GetPageDefaultUTF8(strUrl);
            if (strUrl.Contains("目前没有引用"))
            {
                // The flag is only ever set to true here; when the marker text is absent it keeps
                // whatever value it already had.
                m_bHaveAdsCommemt = true;
                UpdateAdsComment();
            }
        }

        protected override string GetSiteEngName()
        {
            return "iteye";
        }

        public BlogGatherIteye()
        {

        }

        public BlogGatherIteye(string strWholeDbName, string strSiteName, string strNetService, TaskDelegate logInfoDelegate, TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment) :
             base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {

        }

        protected override string GetCategoryCss()
        {
            // Category and date return the same selector, so both read the same elements with
            // class "title".
            return ".title";
        }

        protected override string GetDateCss()
        {
            return ".title";
        }

        protected override string GetUrlFilterRule()
        {
            return "/blog/" + this.m_strTaskName + "/";
        }


        protected override void GatherInitFirstUrls(int nMinPage)
        {
            string strUrlFirst = "http://www.iteye.com/blog/" + this.m_strTaskName + "_{0}";
            // Counts down from a fixed page 500 to nMinPage inclusive: nMinPage = 498 queues _500,
            // _499 and _498, and an nMinPage above 500 queues nothing.
            for (int i = 500; i >= nMinPage; i--)
            {
                string strUrl = string.Format(strUrlFirst, i);
                this.m_wd.AddUrlQueue(strUrl, GetReferer(), "");
            }
        }

        protected override Encoding GetBlogEncoding()
        {
            return Encoding.UTF8;
        }


        public override string GetUrlTip(string strTaskName)
        {
            string strTip = "/blog/" + strTaskName + "/trackbacks";
            return strTip;
        }

        public override string GetTip(string strResult)
        {
            string strTip = "分析博客站点完毕";
            return strTip + strResult;
        }

        public override string GetTitle(string strTaskName)
        {
            // The title comes from the trackbacks page for the given path segment, not from the
            // post page itself.
            string fromUrl = "/blog/" + strTaskName + "/trackbacks";
            string strHtml = GetPageDefaultUTF8(fromUrl);
            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            doc.OptionAddDebuggingAttributes = false;
            doc.OptionAutoCloseOnEnd = true;
            doc.OptionFixNestedTags = true;
            doc.OptionReadEncoding = true;
            doc.LoadHtml(strHtml);

            string strTitle = "";
            HtmlNodeCollection titleNodes = doc.DocumentNode.SelectNodes("//div[@id=\"main_head\"]/h1");
            if (!Equals(titleNodes, null))
            {
                // The texts of all matching h1 headings are joined with spaces; when nothing
                // matches, the title stays empty.
                strTitle = string.Join(" ", titleNodes.Select(o => o.InnerText).ToArray()).Trim();
            }
            strTitle = strTitle.Replace("找引用吧", "");
            // These two replacements remove every tab and space anywhere in the text, not just at
            // the ends, so "  My Title\t" becomes "MyTitle".
            strTitle = Regex.Replace(strTitle, "	", "");
            strTitle = Regex.Replace(strTitle, " ", "");
            strTitle = strTitle.TrimEnd();
            return strTitle;
        }
    }
}
