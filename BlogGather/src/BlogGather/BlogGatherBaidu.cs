/*
 * Site adapter for Baidu blog listing pages reached through "/do/page" addresses.
 * GatherInitFirstUrls queues the numbered listing pages. SaveUrlToDB finds link numbers and titles
 * in each page with the GetFirstUrlFilterRule pattern, decodes escaped titles with ToGB2312,
 * stores new links through AddLayerNodeToSaveUrlToDB and queues them on m_wd. GetTitle reads the
 * blog name from the h1 elements of page 500. The last-ad-comment check does nothing here.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Fizzler.Systems.HtmlAgilityPack;

using AU_HTML2TXT.BLL;
using FormDelegate;

namespace BlogGather
{
    public class BlogGatherBaidu : BlogGatherBase
    {
        protected override void CheckLastAdsComment() {
        }

        protected override string GetSiteEngName()
        {
            return "blog_baidu";
        }


        public BlogGatherBaidu() :
            base()
        {

        }


        public BlogGatherBaidu(string strWholeDbName, string strSiteName, string strNetService, FormDelegate.TaskDelegate logInfoDelegate, FormDelegate.TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment) :
            base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {

        }



        public string ToGB2312(string str)
        {
            string outstr = str;
            MatchCollection reg = Regex.Matches(str, "\\\\u([\\w]{2})([\\w]{2})", RegexOptions.Compiled | RegexOptions.IgnoreCase);

            byte[] bts = new byte[2];
            foreach (Match m in reg)
            {
                bts[0] = (byte)int.Parse(m.Groups[2].Value, System.Globalization.NumberStyles.HexNumber);
                bts[1] = (byte)int.Parse(m.Groups[1].Value, System.Globalization.NumberStyles.HexNumber);
                outstr = outstr.Replace(m.Value, Encoding.Unicode.GetString(bts));
            }
            return outstr;
        }


        protected override bool SaveUrlToDB(string pageUrl, string html, string strDate, DoWorkEventArgs e) {
            bool finishR = false;

            string firstUrlRule = GetFirstUrlFilterRule();
            if (GetSiteEngName() == "blog_baidu")
            {
                html = html.Replace("<p style=\"text-align:center\">", "");
                html = html.Replace("<script></script>", "");
            }
            // In each match, group 1 holds the page value from the link and group 2 holds the
            // title attribute.
            MatchCollection matUrl = Regex.Matches(html, firstUrlRule, RegexOptions.Singleline);
            if (matUrl.Count > 0)
            {//有url 进行保存
                string sresult = "";
                string strUrl = "";

                // Matches are walked from last to first, so links are saved, queued and logged in
                // reverse of their order on the page.
                for (int i = matUrl.Count - 1; i >= 0; i--)
                {
                    strUrl = "http://www.baidu.com/p/" + m_strTaskName + "/do/page?from=saad&page=" + matUrl[i].Groups[1].Value;
                    string strUrlTitile = matUrl[i].Groups[2].Value.Replace("&#160;", "");
                    sresult = ToGB2312(strUrlTitile);
                    if (sresult == "")
                    {
                        sresult = strUrlTitile;
                    }
                    string regUrl = GetUrlFilterRule();
                    // GetUrlFilterRule needs the task name followed by one more path segment. The
                    // "/do/page" address built above supplies "do", so every built link passes
                    // this check.
                    MatchCollection matUrlID = Regex.Matches(strUrl, regUrl, RegexOptions.Singleline);
                    if (matUrlID.Count > 0)
                    {//获取后面部分链接的标识 用正则表达规则来进行匹配 排出掉分类之类的连接标识

                        // A true result means the link was stored as new, so it is queued and
                        // logged as saved. A false result logs it as a repeat and leaves it out of
                        // the queue.
                        bool bAdded = AddLayerNodeToSaveUrlToDB(
                            m_strWholeDbName,
                            strUrl, ref sresult
                            );
                        if (bAdded)
                        {//形成返向的url
                            m_wd.AddUrlQueue(
                                strUrl,
                                 GetReferer(), ""
                                );
                            PrintLog("保存入库成功：" + sresult + "--->目标：");
                        }
                        else
                        {
                            PrintLog("保存入库重复：" + sresult + "--->目标：");
                        }
                    }
                }
            }
            return finishR;
        }


        /// <summary>
        /// The link is appended to the blog root, and baseUrl is not used.
        /// </summary>
        protected override string GetNormalizedLink(string baseUrl, string link) {
            string strHttpName = "http://www.baidu.com/p/" + link;
            return strHttpName;
        }


        protected override string GetMainContentCss() {

            string res = "";
            return res;
        }

        /// <summary>
        /// The pattern must match the exact table-cell markup, including the onclick call and three
        /// closing FONT tags, so any change in that markup stops every match.
        /// </summary>
        protected string GetFirstUrlFilterRule()
        {
            string rule = "<td class=\"column-1\" align=\"center\"><a href=\"http://www.baidu.com/p/" +
                m_strTaskName + "/do/page\\?&amp;page=(.+?)\" onclick='LogActShow\\([^\\)]*?\\)' title='(.+?)'>.+?</a></FONT></FONT></FONT></td></tr>";
            return rule;
        }


        protected override string GetUrlFilterRule() {
            string res = m_strTaskName + "/(.+?)/";
            return res;
        }


        /// <summary>
        /// Queues "/do/page" pages 500 down to lastPage inclusive; lastPage 499 queues 500 and then
        /// 499.
        /// </summary>
        protected override void GatherInitFirstUrls(int lastPage) {
            string t = "http://www.baidu.com/p/";
            string url = t + m_strTaskName + "/do/page?" +
                "&page={0}" + "&s_retryTime=2";
            for (int i = 500; i >= lastPage; i--)
            {
                string s = string.Format(url, i);
                m_wd.AddUrlQueue(s, GetReferer(), "");
            }   
        }


        protected override Encoding GetBlogEncoding() {
            return Encoding.UTF8;
        }


        public override string GetUrlTip(string taskName) {
            string u = "http://www.baidu.com/p/" + taskName + "/do/page?&amp;page=500&amp;s_retryTime=2";
            return u;
        }


        public override string GetTip(string taskName) {
            return "http://www.baidu.com/p/" + taskName;
        }


        /// <summary>
        /// Reads page 500, joins the text of every h1 element, removes a fixed site address and
        /// script blocks, and trims the end. Unlike the feed adapter, no file-name cleaning is
        /// done.
        /// </summary>
        public override string GetTitle(string taskName) {
            string url = "http://www.baidu.com/p/" + taskName + "/do/page?&amp;page=500&amp;s_retryTime=2";
            string res = GetPageDefaultUTF8(url);
            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument { OptionAddDebuggingAttributes = false, OptionAutoCloseOnEnd = true, OptionFixNestedTags = true, OptionReadEncoding = true };
            doc.LoadHtml(res);
            string titile = "";
            HtmlAgilityPack.HtmlNodeCollection node_h1 = doc.DocumentNode.SelectNodes("//h1");
            if (!object.Equals(node_h1, null))
            {
                titile = string.Join("", node_h1.Select(p => p.InnerText).ToArray()).Trim();
            }

            titile = titile.Replace("http://www.sample-site.example", "");
            titile = Regex.Replace(titile, @"<SCRIPT.+?/SCRIPT>", "");
            titile = Regex.Replace(titile, @"<script.+?</script>", "");
            titile = titile.TrimEnd();
            
            return titile;
        }
    }
}
