/*
 * Adapts the shared blog gatherer to one site: each override gives the base class a site-specific
 * CSS selector, URL pattern, URL builder or encoding, and the base class does the gathering.
 * m_strTaskName is the blogger value spliced into the page, list and comment URLs. GetTitle and
 * both ads checks fetch pages themselves through GetPageDefaultUTF8.
 */
using BlogGather;
using FormDelegate;
using System;
using System.Linq;
using System.Text;
using HtmlAgilityPack;
using System.Text.RegularExpressions;
using System.ComponentModel;


namespace BlogSites
{
    class JobboleBlogGather : BlogGatherBase
    {
        protected override string GetUrlCss()
        {
            string strCss = "a[href^=\"http://blog.jobbole.com/\"]";
            return strCss;
        }


        protected override void CheckLastAdsComment()
        {
            string strUrl = "http://blog.jobbole.com/" + m_strTaskName;
            String strHtml = GetPageDefaultUTF8(strUrl);
            // Finding the fixed marker text sets m_bHaveAdsCommemt before UpdateAdsComment is
            // called, so that call already sees the flag as true.
            if (strHtml.Contains("更多优质博文，请点击"))
            {
                m_bHaveAdsCommemt = true;
                UpdateAdsComment();
            }

        }

        protected override bool CheckAdsComment(string strSource, string strUrl)
        {
            String strShortUrl = strUrl.TrimEnd('/').Split('/').Last();
            if (strShortUrl.Contains("/"))
            {
                strShortUrl = strShortUrl.Replace("/", "");
            }
            else
            {
                // Drops the preview query, so a last segment of "123?type=preview" gives the
                // comment id "123".
                strShortUrl = strShortUrl.Replace("?type=preview", "");
            }
            String strCommentUrl = "http://blog.jobbole.com/" + m_strTaskName + "/comment-page-1?comment-id=" + strShortUrl;


            String html = GetPageDefaultUTF8(strCommentUrl);

            bool bResult = false;

            // True only when the first comment page for that id contains the text held in
            // m_strAdsComment.
            if (html.Contains(m_strAdsComment))
            {
                bResult = true;
            }

            return bResult;
        }



        protected override string GetSiteEngName()
        {
            return "jobbole";
        }

        public JobboleBlogGather()
        {

        }
        public JobboleBlogGather(String strWholeDbName, String strSiteName, String strNetService, TaskDelegate logInfoDelegate, TaskDelegate tdReport, BackgroundWorker backgroundWorker, String strAdsComment)
            : base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {

        }
        protected override string GetCategoryCss()
        {
            return "a[rel=\"category tag\"]";
        }

        protected override string GetDateCss()
        {
            return "p.jan_p1";
        }
        protected override string GetUrlFilterRule()
        {
            // Accepts only URLs with a lowercase, optionally dotted host, then three numeric path
            // segments and one word segment ending in a slash.
            return "^http://[a-z]+[0-9]*\\.?[a-z]+\\.?[a-z]+/[0-9]+/[0-9]+/[0-9]+/\\w+/$";
        }
        protected override void GatherInitFirstUrls(int nStartPage)
        {
            string strPre = "http://blog.jobbole.com/";
            string strLast = @"/?blogger=" + m_strTaskName;
            string strHeadUrl = strPre + m_strTaskName + "/page/{0}" + strLast;
            // Counts down from 500 to nStartPage inclusive and queues each page's URL through m_wd
            // with the base referer; if nStartPage is above 500, nothing is queued.
            for (int i = 500; i >= nStartPage; --i)
            {
                String strUrl = string.Format(strHeadUrl, i);
                m_wd.AddUrlQueue(strUrl, GetReferer(), "");
            }
        }
        protected override Encoding GetBlogEncoding()
        {
            return Encoding.UTF8;
        }

        public override string GetUrlTip(string strSource)
        {
            string strUrl = "http://blog.jobbole.com/" + strSource + "/";
            return strUrl;
        }
        public override string GetTip(string strSource)
        {
            string strUrl = "http://blog.jobbole.com/";
            return strUrl + strSource;
        }
        protected override string ProcessCodeEmbeded(string strfilter)
        {
            // Every opening code tag becomes pre plus code, and every closing one gets a matching
            // closing pre, so inline code shows as a block.
            string strPost = strfilter.Replace("<code>", "<pre><code>");
            strPost = strPost.Replace("</code>", "</code></pre>");
            return strPost;
        }

        public override string GetTitle(string strSource)
        {
            string url = @"http://blog.jobbole.com/" + strSource + "/";
            String strPageSource = GetPageDefaultUTF8(url);

            HtmlDocument htmlDoc = new HtmlDocument();
            htmlDoc.OptionAddDebuggingAttributes = false;
            htmlDoc.OptionAutoCloseOnEnd = true;
            htmlDoc.OptionFixNestedTags = true;
            htmlDoc.OptionReadEncoding = true;
            htmlDoc.LoadHtml(strPageSource);
            String strTitle = "";
            HtmlNodeCollection titleNodes = htmlDoc.DocumentNode.SelectNodes("/html/head/title");
            if (!object.Equals(titleNodes, null))
            {
                // Joins the text of every head title node; with none found the title stays empty.
                strTitle = string.Join("", titleNodes.Select(o => o.InnerText).ToArray()).Trim();
            }
            // Keeps only the text before the first hyphen, so "My Post - Site" becomes "My Post ";
            // a hyphen at position 0 leaves the title whole.
            int nPos = strTitle.IndexOf("-");
            if (nPos>0)
            {
                strTitle = strTitle.Substring(0, nPos);
            }
            // Removes surrogate pairs, which are the characters outside the Basic Multilingual
            // Plane such as emoji.
            strTitle = Regex.Replace(strTitle, "[\xD800-\xDBFF][\xDC00-\xDFFF]", "");
            strTitle = Regex.Replace(strTitle, "[\ud800\udc00-\udbff\udfff\ud800-\udfff]", "");
            // Strips every whitespace character except the plain space, such as tabs and line
            // breaks.
            strTitle = Regex.Replace(strTitle, @"[^\S ]", "");
            // Removes the characters these helpers treat as invalid, first for paths and then for
            // file names.
            strTitle = RemoveFileNameInvalidChar.RemoveFileNameInvalidChars(
                                          RemoveFileNameInvalidChar.RemovePathInvalidChars(strTitle));
            // An empty char array makes TrimEnd remove trailing white space, such as the space
            // left by the hyphen cut.
            strTitle = strTitle.TrimEnd(new char[0]);
            return strTitle;


        }


    }
}
