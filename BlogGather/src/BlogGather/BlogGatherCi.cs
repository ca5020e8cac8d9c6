/*
 * Adapts the shared blog gatherer to the xici forum (www.xici.net), read as GB2312; the task name is a board id such as b1234.
 * List pages are queued from page 500 down to the start page, links found inside the first
 * div.board_list element that match GetUrlFilterRule are saved as articles, and category and date are
 * read with CSS selectors. The article body selector is the base one, read from the GatherConfig
 * data under "xici".
 */
using FormDelegate;
using System.ComponentModel;
using System.Text;

namespace BlogGather
{
    public class BlogGatherCi : BlogGatherBase
    {
        protected override string GetUrlCss()
        {
            return "div.board_list";
        }

        protected override void CheckLastAdsComment()
        {
            // The task's own page is searched for the ads comment text.
            string strPage = GetPageDefaultGB2312(GetUrlTip(m_strTaskName));
            if (strPage.Contains(m_strAdsComment))
            {
                m_bHaveAdsCommemt = true;
                UpdateAdsComment();
            }
        }

        protected override string GetSiteEngName()
        {
            return "xici";
        }

        public BlogGatherCi()
        {
        }

        public BlogGatherCi(string strWholeDbName, string strSiteName, string strNetService, TaskDelegate logInfoDelegate, TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment) :
             base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {
        }

        protected override string GetCategoryCss()
        {
            return "div.board_name";
        }

        protected override string GetDateCss()
        {
            return "span.doc_time";
        }

        protected override string GetUrlFilterRule()
        {
            return @"http://www\.xici\.net/d\d+\.htm";
        }

        protected override void GatherInitFirstUrls(int nMinPage)
        {
            string strUrlFirst = "http://www.xici.net/" + m_strTaskName + "/board.asp?page={0}";
            for (int i = 500; i >= nMinPage; i--)
            {
                string strUrl = string.Format(strUrlFirst, i);
                this.m_wd.AddUrlQueue(strUrl, GetReferer(), "");
            }
        }

        protected override Encoding GetBlogEncoding()
        {
            return Encoding.GetEncoding("gb2312");
        }

        public override string GetUrlTip(string strTaskName)
        {
            return "http://www.xici.net/" + strTaskName + "/";
        }

        public override string GetTip(string strResult)
        {
            return "分析西祠胡同版块完毕" + strResult;
        }

        public override string GetTitle(string strTaskName)
        {
            // The title of the task's own page, cut at the first "_".
            HtmlAgilityPack.HtmlDocument doc = GetHtmlDocument(GetPageDefaultGB2312(GetUrlTip(strTaskName)));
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
