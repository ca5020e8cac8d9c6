/*
 * Adapts the shared blog gatherer to hupu forum posts (my.hupu.com, posts on bbs.hupu.com); the task name is a user id.
 * List pages are queued from page 500 down to the start page, links found inside the first
 * table.mytopic element that match GetUrlFilterRule are saved as articles, and category and date are
 * read with CSS selectors. The article body selector is the base one, read from the GatherConfig
 * data under "hupu".
 */
using FormDelegate;
using System.ComponentModel;
using System.Text;

namespace BlogGather
{
    public class BlogGatherHupu : BlogGatherBase
    {
        protected override string GetUrlCss()
        {
            return "table.mytopic";
        }

        protected override void CheckLastAdsComment()
        {
            // The task's own page is searched for the ads comment text.
            string strPage = GetPageDefaultUTF8(GetUrlTip(m_strTaskName));
            if (strPage.Contains(m_strAdsComment))
            {
                m_bHaveAdsCommemt = true;
                UpdateAdsComment();
            }
        }

        protected override string GetSiteEngName()
        {
            return "hupu";
        }

        public BlogGatherHupu()
        {
        }

        public BlogGatherHupu(string strWholeDbName, string strSiteName, string strNetService, TaskDelegate logInfoDelegate, TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment) :
             base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {
        }

        protected override string GetCategoryCss()
        {
            return "div.breadCrumbs";
        }

        protected override string GetDateCss()
        {
            return "span.stime";
        }

        protected override string GetUrlFilterRule()
        {
            return @"http://bbs\.hupu\.com/\d+\.html";
        }

        protected override void GatherInitFirstUrls(int nMinPage)
        {
            string strUrlFirst = "http://my.hupu.com/" + m_strTaskName + "/topic?page={0}";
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
            return "http://my.hupu.com/" + strTaskName;
        }

        public override string GetTip(string strResult)
        {
            return "分析虎扑用户主题完毕" + strResult;
        }

        public override string GetTitle(string strTaskName)
        {
            // The title of the task's own page, cut at the first "_".
            HtmlAgilityPack.HtmlDocument doc = GetHtmlDocument(GetPageDefaultUTF8(GetUrlTip(strTaskName)));
            HtmlAgilityPack.HtmlNode node = doc.DocumentNode.SelectSingleNode("//title");
            string strTitle = node == null ? "" : node.InnerText.Trim();
            int nIndex = strTitle.IndexOf("_");
            if (nIndex > 0)
            {
                strTitle = strTitle.Substring(0, nIndex);
            }
            return strTitle.Trim();
        }
    }
}
