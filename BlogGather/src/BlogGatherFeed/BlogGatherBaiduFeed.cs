using System;
using System.Linq;
using System.Text;
using System.Web;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Fizzler.Systems.HtmlAgilityPack;

using AU_HTML2TXT.BLL;
using FormDelegate;
using BlogGather;

namespace BlogGatherFeed
{
    internal class BlogGatherBaiduFeed : BlogGatherBase {
        public override string GetUrlTip(string taskName) {
            return "http://www.baidu.com/p/" + taskName + "?from=saads&amp;s_retry=2";
        }


        public override string GetTip(string taskName) {
            return "http://www.baidu.com/p/" + taskName;
        }


        /// <summary>
        /// Fetches the first listing page and joins the inner text of every h1 element. It then
        /// cuts the text before a fixed marker, strips script blocks and a centred paragraph tag,
        /// and removes characters that are invalid in paths and file names. With no h1 element the
        /// result is an empty string.
        /// </summary>
        public override string GetTitle(string taskName) {
            string url = "http://www.baidu.com/p/" + taskName + "?from=saads&amp;s_retry=2";
            string res = GetPageDefaultUTF8(url);
            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument { OptionAddDebuggingAttributes = false, OptionAutoCloseOnEnd = true, OptionFixNestedTags = true, OptionReadEncoding = true };
            doc.LoadHtml(res);
            string titile = "";
            HtmlAgilityPack.HtmlNodeCollection node_h1 = doc.DocumentNode.SelectNodes("//h1");
            if (!object.Equals(node_h1, null))
            {
                titile = string.Join("", node_h1.Select(p => p.InnerText).ToArray()).Trim();
            }
            int index = titile.IndexOf("网易博客");
            // A marker at index 5 keeps the first five characters, while a marker at index 0 or no
            // marker leaves the title whole.
            if (index > 0)
            {
                titile = titile.Substring(0, index);
            }
            titile = Regex.Replace(titile, @"<SCRIPT.+?/SCRIPT>", "");
            titile = Regex.Replace(titile, @"<script.+?</script>", "");
            titile = Regex.Replace(titile, @"<p style=\""text-align:center\"">", "");
            // Path-invalid characters are removed before file-name-invalid ones, and the cleaned
            // text is then trimmed at the end.
            titile = BlogGather.RemoveFileNameInvalidChar.RemoveFileNameInvalidChars(BlogGather.RemoveFileNameInvalidChar.RemovePathInvalidChars(titile));
            titile = titile.TrimEnd();
            return titile;
        }


        /// <summary>
        /// Sets m_bHaveAdsCommemt and calls UpdateAdsComment only when the home page contains the
        /// fixed spread-link address; otherwise the flag is left unchanged.
        /// </summary>
        protected override void CheckLastAdsComment() {
            string url = "http://www.baidu.com/p/" + m_strTaskName;
            string res = GetPageDefaultUTF8(url);
            if (res.Contains("http://www.blogbus.com/spread/"))
            {
                m_bHaveAdsCommemt = true;
                UpdateAdsComment();
            }
        }


        protected override bool CheckAdsComment(string name, string pageUrl) {
            string[] temp = pageUrl.Split(new char[] { '/' });
            string last = temp[temp.Length - 1];
            if (last.Contains("baidu_"))
            {
                last = last.Replace("baidu_", "");
            }
            else
            {
                last = last.Replace("index.htm", "");
            }
            string url = "http://www.baidu.com/p/" + m_strTaskName + "_pagefeed" + "/" + last + "/" + "info.htm";
            string res = GetPageDefaultUTF8(url);
            bool result = false;
            if (res.Contains(m_strAdsComment))
            {
                result = true;
            }
            return result;
        }


        protected override string GetSiteEngName() {
            return "blog_baidu";
        }


        public BlogGatherBaiduFeed () : base () {
            
        }


        protected override string GetCategoryCss() {
            return "";
        }


        protected override string GetDateCss() {
            return "";
        }


        public BlogGatherBaiduFeed (string strWholeDbName, string strSiteName, string strNetService, FormDelegate.TaskDelegate logInfoDelegate, FormDelegate.TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment) : base (strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment) {
            
        }


        protected override string GetUrlFilterRule() {
            return "";
        }


        protected override string GetUrlCss() {
            string res = "";
            return res;
        }


        /// <summary>
        /// Queues pages 500 down to lastPage inclusive, so lastPage 498 queues 500, 499 and 498 in
        /// that order, and a lastPage above 500 queues nothing.
        /// </summary>
        protected override void GatherInitFirstUrls(int lastPage) {
            string t = "http://www.baidu.com/p/";
            string url = t + m_strTaskName + "?from=saads&page={0}&s_retry=2";
            for (int i = 500; i >= lastPage; i--)
            {
                string s = string.Format(url, i);
                m_wd.AddUrlQueue(s, GetReferer(), "");
            }
        }


        protected override Encoding GetBlogEncoding() {
            return Encoding.UTF8;
        }


        /// <summary>
        /// Turns the ad-section start and end comments into a matching pair of ignore_js_op tags
        /// that wrap the ad content.
        /// </summary>
        protected override string ProcessCodeEmbeded(string html) {
            string res = html.Replace("<!-- google_ad_section_start -->", "<ignore_js_op>");
            res = res.Replace("<!-- google_ad_section_end -->", "</ignore_js_op>");
            return res;
        }
    }
}
