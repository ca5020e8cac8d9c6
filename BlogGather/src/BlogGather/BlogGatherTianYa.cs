/*
 * Supplies TianYa-specific settings to the BlogGatherBase gathering pipeline through overrides.
 * The task name, which the user enters as an article number, is placed into three addresses: the
 * seed address queued on m_wd, the post-link filter pattern and the title lookup address. Pages
 * are read as UTF-8 and requested with a fixed login-page referer. A comment counts as advertising
 * when it contains m_strAdsComment.
 */
using FormDelegate;
using HtmlAgilityPack;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace BlogGather
{
    public class BlogGatherTianYa : BlogGatherBase
    {
        protected override string GetUrlCss()
        {
            string strUrlCss = "";

            return strUrlCss;
        }


        /// <summary>
        /// Sets m_bHaveAdsCommemt to true without inspecting any comment.
        /// </summary>
        protected override void CheckLastAdsComment()
        {
            m_bHaveAdsCommemt = true;
        }

        protected override string GetSiteEngName()
        {
            return "TianYa";
        }

        public BlogGatherTianYa()
        {
        }

        public BlogGatherTianYa(string strWholeDbName, string strSiteName, string strNetService, TaskDelegate logInfoDelegate, TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment)
            : base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {
        }

        protected override bool CheckAdsComment(string strComment, string data_exp)

        {
            bool bAdsComment = false;

            // A plain substring test, so the text of m_strAdsComment may appear anywhere in the
            // comment.
            if (strComment.Contains(m_strAdsComment))
            {
                bAdsComment = true;
            }

            return bAdsComment;
        }


        protected override string GetCategoryCss()
        {
            return "/";
        }
        protected override string GetDateCss()
        { return "t1";
        }


        protected override string GetReferer()
        {
            string strRef = "http://www.tianya.cn/mytianya/index/ihome?v=login";

            return strRef;

        }


        protected override string GetUrlFilterRule()
        {
            // The task name is inserted unescaped into the pattern, so any regex characters in it
            // take effect; with name abc, a link ending post-abc-12-345.shtml matches.
            string strRule = @"http://blog\.tianya\.cn/post-" + m_strTaskName + @"-\d+-\d+\.shtml";
            return strRule;
        }

        protected override void GatherInitFirstUrls(int nStartPage)
        {
            string strUrl_part1 = "http://bbs.tianya.cn/blog/Title.asp?stritemid=101105433&&messageid=";
            string strUrl_part2 = "&Talkshow=on&Posttime=yes&HitShow=on&replyshow=on&catalogshow=on&page={0}";
            string strUrl = strUrl_part1 + m_strTaskName + strUrl_part2;

            // Queues one entry per value of i from 500 down to nStartPage, each with the
            // login referer; an argument of 498 queues three entries and one above 500 queues
            // none.
            for (int i = 500; i >= nStartPage; i--)
            {
                string strPageUrl = string.Format(strUrl, i);
                m_wd.AddUrlQueue(strPageUrl, GetReferer(), "");
            }
        }

        protected override Encoding GetBlogEncoding()
        {
            return Encoding.UTF8;
        }




        /// <summary>
        /// Builds a Chinese prompt around strBlogId and the constant 101105433, which the query
        /// addresses also use as stritemid.
        /// </summary>
        public override string GetUrlTip(string strBlogId)
        {
            string strBlogUrlTip = "请输入" + "文章地址" + strBlogId + "中你要采集的文章编号(" + "101105433" + ")";
            return strBlogUrlTip;
        }

        public override string GetTip(string strTipPath)
        {
            string strTipMsg = "请输入" + "文章路径信息:" + strTipPath;
            return strTipMsg;
        }
        /// <summary>
        /// Downloads the same listing page the seed address uses and takes the title from its title
        /// elements; if none are found, the result is an empty string.
        /// </summary>
        public override string GetTitle(string strBlogId)
        {
            string strUrl = "http://bbs.tianya.cn/blog/Title.asp?stritemid=101105433&&messageid=" + strBlogId + "&Talkshow=on&Posttime=yes&HitShow=on&replyshow=on&catalogshow=on&page=1";

            string strHtml = GetPageDefaultUTF8(strUrl);

            HtmlAgilityPack.HtmlDocument htmlDoc = new HtmlDocument();

            htmlDoc.OptionAddDebuggingAttributes = false;
            htmlDoc.OptionAutoCloseOnEnd = true;
            htmlDoc.OptionFixNestedTags = true;
            htmlDoc.OptionReadEncoding = true;
            htmlDoc.LoadHtml(strHtml);

            string strTitle = "";



            HtmlNodeCollection hncTitle = htmlDoc.DocumentNode.SelectNodes("//title");



            if (!Equals(hncTitle, null))
            {
                // Several title nodes are joined with a backspace character between them before
                // trimming.
                strTitle = string.Join("\b", hncTitle.Select(o => o.InnerText).ToArray()).Trim();
            }

            strTitle = strTitle.Replace("_博客-天涯博客", "");

            strTitle = Regex.Replace(strTitle, @"[\n\t]", "");
            strTitle = Regex.Replace(strTitle, @"[ 　|\n\t]+$", "");


            strTitle = strTitle.TrimEnd();

            return strTitle;
        }
    }
}
