/*
 * Adapts the shared base gatherer to the portal's newer blog layout by supplying selectors, filter
 * rules, an encoding and address templates, all fetched by key from DG_UiPath.CP.
 * GatherInitFirstUrls fills the crawler queue with numbered list pages built from m_strTaskName,
 * and the base class then applies the link, date and filter rules to those pages. Ads detection
 * happens in two places: CheckAdsComment tests content that has already been fetched, while
 * CheckLastAdsComment fetches one page and flags the blog. GetUrlTip and GetTitle build the same
 * article address from an identifier, and GetTitle reads and tidies the page title.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using wojilu;
using Fizzler.Systems.HtmlAgilityPack;


namespace BlogGather
{
    /// <summary>
    /// 凤凰新
    /// </summary>
    public class BlogGatherIfengNew : BlogGatherBase
    {
        /// <summary>
        /// 获取网址列表页面链接样式
        /// </summary>
        /// <returns></returns>
        protected override string GetUrlCss()
        {
            string sCss = DG_UiPath.CP("date/ul/li/h1/a");
            return sCss;
        }
        /// <summary>
        /// 检查内容是否包含广告信息
        /// </summary>
        /// <returns></returns>
        protected override bool CheckAdsComment(string sContent, string sAdsComment)
        {
            bool bResult = false;
            // Tests against the m_strAdsComment field; the sAdsComment argument is not read.
            if (sContent.Contains(m_strAdsComment))
            {
                bResult = true;
            }
            return bResult;
        }
        /// <summary>
        /// 检查是否存在广告信息
        /// </summary>
        protected override void CheckLastAdsComment()
        {
            string strURL = DG_UiPath.CP("CCR/CC") + this.m_strTaskName + DG_UiPath.CP("CV");
            // This page is fetched as GB2312 no matter what GetBlogEncoding returns.
            string content = GetPageDefaultGB2312(strURL);
            if (content.Contains(DG_UiPath.CP("CE")))
            {
                // The flag is set before UpdateAdsComment runs, so that call sees it; when the
                // marker is absent the flag is left as it was, not cleared.
                m_bHaveAdsCommemt = true;
                UpdateAdsComment();
            }            
        }

        protected override string GetSiteEngName()
        {
            return DG_UiPath.CP("CF");
        }

        public BlogGatherIfengNew()
        {

        }

        public BlogGatherIfengNew(string strWholeDbName, string strSiteName, string strNetService, FormDelegate.TaskDelegate logInfoDelegate, FormDelegate.TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment)
            : base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {

        }
        /// <summary>
        /// 获取页面发布时间列
        /// </summary>
        /// <returns></returns>
        protected override string GetCategoryCss()
        {
            // Returns the same selector as GetDateCss, so category and date are read from the same
            // nodes.
            return DG_UiPath.CP("CH");
        }

        protected override string GetDateCss()
        {
            return DG_UiPath.CP("CH");
        }

        /// <summary>
        /// 获取URL过滤规则
        /// </summary>
        /// <returns></returns>
        protected override string GetUrlFilterRule()
        {
            return DG_UiPath.CP("CI");
        }

        protected override void GatherInitFirstUrls(int iCount)
        {
            string strBaseUrl = DG_UiPath.CP("CC");
            string strSubUrl = DG_UiPath.CP("CD");
            string strTemp = strBaseUrl + this.m_strTaskName + strSubUrl;

            // Counts down from 500 to iCount inclusive and queues the highest-numbered pages
            // first; iCount 498 queues pages 500, 499 and 498, and an iCount above 500 queues
            // nothing.
            for (int Index = 500; Index >= iCount; Index--)
            {
                string strUrl = string.Format(strTemp, Index);
                this.m_wd.AddUrlQueue(strUrl, GetReferer(), "");
            }
        }

        protected override System.Text.Encoding GetBlogEncoding()
        {
            return Encoding.UTF8;
        }

        public override string GetUrlTip(string strTaskName)
        {
            string blogUrl = DG_UiPath.CP("CC") + strTaskName + DG_UiPath.CP("CW");
            return blogUrl;
        }

        public override string GetTip(string blogTitle)
        {
            string blogTip = DG_UiPath.CP("CK");
            return blogTip + blogTitle;
        }

        public override string GetTitle(string strTaskName)
        {
            // Uses the same address pattern as GetUrlTip, so strTaskName is the identifier placed
            // inside the template, not a full address.
            string blogUrlTemp = DG_UiPath.CP("CC") + strTaskName + DG_UiPath.CP("CW");
            string result = GetPageDefaultUTF8(blogUrlTemp);
            HtmlAgilityPack.HtmlDocument document = new HtmlAgilityPack.HtmlDocument();
            document.OptionAddDebuggingAttributes = false;
            document.OptionAutoCloseOnEnd = true;
            document.OptionFixNestedTags = true;
            document.OptionReadEncoding = true;
            document.LoadHtml(result);
            string blogTitle = "";
            // Fizzler CSS query; only the first match is used, and with none the title stays
            // empty.
            var titleNodes = document.DocumentNode.QuerySelectorAll(DG_UiPath.CP("CL"));
            if (titleNodes.Count() > 0)
            {
                blogTitle = titleNodes.ToArray()[0].InnerText;
            }
            blogTitle = Regex.Replace(blogTitle, @"(?is)<[^>]*>", "");
            // Runs of two or more whitespace characters are deleted, not collapsed: "A  B" becomes
            // "AB", while single spaces survive.
            blogTitle = Regex.Replace(blogTitle, @"[\s]{2,}", "");
            blogTitle = blogTitle.Trim();
            return blogTitle;
        }
    }
}
