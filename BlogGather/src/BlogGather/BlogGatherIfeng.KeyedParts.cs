/*
 * The keyed part of the ifeng gatherer (the other part is BlogGatherIfeng.SiteSettings.cs): the list-link
 * selector and the title come from the portal's older blog layout by key. CheckAdsComment inspects
 * one block of the article content. GetTitle fetches the article as GB2312, reads the
 * title through an XPath query and strips an embedded time and another keyed marker from it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using wojilu;

namespace BlogGather
{
    /// <summary>
    /// 凤凰
    /// </summary>
    public partial class BlogGatherIfeng : BlogGatherBase
    {
        /// <summary>
        /// 获取网址列表页面链接样式
        /// </summary>
        /// <returns></returns>
        protected override string GetUrlCss()
        {
            string sCss = DG_UiPath.CP("CM");
            return sCss;
        }

        /// <summary>
        /// 检查内容是否包含广告信息
        /// </summary>
        /// <returns></returns>
        protected override bool CheckAdsComment(string sContent, string sAdsComment)
        {
            // The non-greedy pattern with Singleline spans line breaks and stops at the first
            // closing div after the artical_sth opening tag.
            string pattern = "<div id=\"artical_sth\">(.*?)</div>";
            MatchCollection Matches = Regex.Matches(sContent, pattern, RegexOptions.Singleline);
            string MatchString = "";
            // Only the first match, the content block itself, is searched; with no match
            // MatchString stays empty, and the test below still compares against the
            // m_strAdsComment field, not sAdsComment.
            if (Matches.Count > 0)
            {
                string sMatch = Matches[0].Groups[0].Value;
                sMatch = sMatch.Substring(0, sMatch.Length - 1);
                MatchString = sMatch;
            }
            bool bResult = false;
            if (MatchString.Contains(m_strAdsComment))
            {
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// 获取标题
        /// </summary>
        /// <param name="blogUrl"></param>
        /// <returns></returns>
        public override string GetTitle(string blogUrl)
        {
            // Same address pattern as GetUrlTip, so blogUrl is an identifier placed inside the
            // template.
            string blogUrlTemp = DG_UiPath.CP("CX") + blogUrl + DG_UiPath.CP("CQ");
            string result = GetPageDefaultGB2312(blogUrlTemp);
            HtmlAgilityPack.HtmlDocument document = new HtmlAgilityPack.HtmlDocument();
            document.OptionAddDebuggingAttributes = false;
            document.OptionAutoCloseOnEnd = true;
            document.OptionFixNestedTags = true;
            document.OptionReadEncoding = true;
            document.LoadHtml(result);
            string blogTitle = "";
            HtmlNodeCollection TitleNodes = document.DocumentNode.SelectNodes(DG_UiPath.CP("CR"));
            // HtmlAgilityPack's SelectNodes returns null rather than an empty collection when
            // nothing matches, so the title then stays empty.
            if (!object.Equals(TitleNodes, null))
            {
                string strjoin = DG_UiPath.CP("CS");
                // All matched nodes are joined with the keyed separator, so a query that matches
                // several parts yields them all.
                blogTitle = string.Join(strjoin, TitleNodes.Select(o => o.InnerText).ToArray()).Trim();
            }
            //首页标题有自带的时间,去掉时间  
            int indexoftime = blogTitle.IndexOf(DG_UiPath.CP("CT"));
            // Only a marker after position 0 cuts the title; one at the very start is left in
            // place, since cutting there would empty it.
            if (indexoftime > 0)
            {
                blogTitle = blogTitle.Substring(0, indexoftime);
            }

            blogTitle = blogTitle.Replace(DG_UiPath.CP("CU"), "");
            blogTitle = Regex.Replace(blogTitle, @"(?is)<[^>]*>", "");
            blogTitle = Regex.Replace(blogTitle, @"[\s]{2,}", "");
            // Only trailing whitespace is trimmed here, unlike the newer variant's Trim, so
            // leading spaces stay.
            blogTitle = blogTitle.TrimEnd();
            return blogTitle;
        }
    }
}
