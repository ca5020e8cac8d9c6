/*
 * Gathers chapters of one book on biquge, where m_strTaskName is the path segment of the book
 * under the site root. GatherInitFirstUrls fetches the book's home page through LoadLastPageIndex,
 * which reads a number from the link marked 最新章节, and then queues URLs counting down from that
 * number to index. CheckLastAdsComment looks for the crawler notice on the home page and reports
 * it through the base class. CheckAdsComment turns a queued URL into a chapter page URL and tests
 * that page for m_strAdsComment. GetTitle reads the home page header and turns it into a name that
 * is valid as a file name.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using System.ComponentModel;
using System.Runtime.CompilerServices;
using FormDelegate;
using HtmlAgilityPack;
using Fizzler.Systems;
using Newtonsoft.Json.Linq;

namespace BlogGather
{
	class BiqugeGather : BlogGatherBase
	{
		#region * 更新相关

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetUrlCss()
		{
			// Selects only anchors that have an href and sit inside the element with id list.
			string urlCss = @"#list a[href]";
			return urlCss;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void CheckLastAdsComment()
		{
			string homeUrl = "http://www.biquge.com/" + m_strTaskName;
			string htmlCode = GetPageDefaultUTF8(homeUrl);
			// The flag is only ever set here and never cleared, so a page without the notice
			// leaves any earlier value unchanged.
			if (htmlCode.Contains("本小说为爬虫自动抓取"))
			{
				m_bHaveAdsCommemt = true;
				UpdateAdsComment();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool CheckAdsComment(string pageEngName, string url)
		{
			string[] strArray = url.Split(new char[] { '/' });
			string chapterId = strArray[strArray.Length-1];
			if (chapterId.Contains("index.shtml"))
			{
				// Removes index.shtml wherever it appears in the segment and leaves whatever text
				// is left.
				chapterId = chapterId.Replace("index.shtml","");
			}
			else
			{
				chapterId = chapterId.Replace(".html","");
			}

			string blogUrl = @"http://www.biquge.com/" + m_strTaskName +@"/" + chapterId + @".html";

			string htmlCode = GetPageDefaultUTF8(blogUrl);
			bool value = false;
			// This is a plain substring test, so the result is true only when the whole
			// advertising text appears in the fetched page.
			if (htmlCode.Contains(m_strAdsComment))
			{
				value = true;
			}
			return value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetSiteEngName()
		{
			return "biquge";
		}

		#endregion

		#region * 构造函数

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BiqugeGather() 
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BiqugeGather(string strWholeDbName, string strSiteName, string strNetService, TaskDelegate logInfoDelegate, 
			TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment)
			: base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
		{
		}
		#endregion
		#region * 通用采集提取方式 -- 指定内容的 css，由程序自动分析

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetCategoryCss()
		{
			return ".header .path a ";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetDateCss()
		{
			return "#list a";
		}

		#endregion

		#region 采集

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetUrlFilterRule()
		{
			return ".*?/(\\d+)_(\\d+)/(\\d+)\\.html";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void GatherInitFirstUrls(int index)
		{
			string strFrontTmp = "http://www.biquge.com/";
			string strBackTmp = @"/";

			string stringUrl = strFrontTmp + m_strTaskName + strBackTmp;

			int endIndex = LoadLastPageIndex(m_strTaskName);
			// The loop counts down and includes both ends. With endIndex 3 and index 1 it calls
			// AddUrlQueue three times, for i = 3, 2, 1. If LoadLastPageIndex returns 0 or anything
			// below index, nothing is queued.
			for (int i = endIndex; i >= index; --i)
			{
				string url = string.Format(stringUrl, i);
				m_wd.AddUrlQueue(url, GetReferer(), "");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Encoding GetBlogEncoding()
		{
			Encoding encoding = Encoding.UTF8;
			return encoding;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetUrlTip(string webSite)
        {
            string tip = "http://www.biquge.com/" + webSite + "/";
            return tip;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTip(string taskName)
        {
            string tip = "注：只列出本书主页URL";
            return tip + taskName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string ProcessCodeEmbeded(string htmlCode)
        {
            // The replacements are literal, so the class attribute must match exactly, including
            // spacing and the order of the class names, or the markup passes through unchanged.
            string htmlCode1 = htmlCode.Replace("<div class=\"centent\">", "<div id=\"content\">");
            htmlCode1 = htmlCode1.Replace("<div class=\"content_8 shuqi7-bg2\">", "<div id=\"content_8\">");
            return htmlCode1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual int LoadLastPageIndex(string taskName)
        {
            string url = "http://www.biquge.com/" + m_strTaskName + "/";
            string htmlCode = GetPageDefaultUTF8(url);
            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            doc.OptionAddDebuggingAttributes = false;
            doc.OptionAutoCloseOnEnd = true;
            doc.OptionFixNestedTags = true;
            doc.OptionReadEncoding = true;
            doc.LoadHtml(htmlCode);
            int ret = 0;
            try
            {
                doc = GetHtmlDocument(htmlCode);
                // Only dl elements that are direct children of div.listmain are searched, and only
                // the first one is used.
                var headEles = Fizzler.Systems.HtmlAgilityPack.HtmlNodeSelection.QuerySelectorAll(doc.DocumentNode, "div.listmain  > dl ");
                if (headEles.Count() > 0)
                {
                    string html = headEles.ToArray()[0].InnerHtml;
                    // The character class after 最新章节 lets any run of those colon characters follow
                    // the link text.
                    MatchCollection ms = Regex.Matches(html, "/(\\d+)_(\\d+)/(\\d+)\\.html\">最新章节[::]*");
                    if (ms != null && ms.Count > 0)
                    {
                        // Each match overwrites ret with the second number group, so the last
                        // match wins. For example, /12_345/6789.html">最新章节 gives ret = 345.
                        foreach (Match m in ms)
                        {
                            int aid = int.Parse(m.Groups[1].Value);
                            ret = int.Parse(m.Groups[2].Value);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A parse failure or any other exception returns the value reached so far, which
                // is 0 if no match had been read yet.
                return ret;
            }

            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTitle(string source)
        {
            string url = "http://www.biquge.com/" + source + "/";
            string htmlCode = GetPageDefaultUTF8(url);
            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            doc.OptionAddDebuggingAttributes = false;
            doc.OptionAutoCloseOnEnd = true;
            doc.OptionFixNestedTags = true;
            doc.OptionReadEncoding = true;
            doc.LoadHtml(htmlCode);
            string str = "";
            // The XPath @class test needs the class to be exactly header, so a div with more than
            // one class is not matched.
            HtmlNodeCollection noticeEles = doc.DocumentNode.SelectNodes("//div[@class=\"header\"]/h1");
            if (!Object.Equals(noticeEles, null))
            {
                str = string.Join(" ", noticeEles.Select(d => d.InnerText).ToArray()).Trim();
            }

            int index = str.IndexOf("最新");
            // A 最新 at position 0 is not cut, because only an index greater than 0 truncates the
            // string.
            if (index > 0)
            {
                str = str.Substring(0, index);
            }

            // Removes counts such as 共120章 and 共3部 and literal <p> tags. For example, "Title
            // 共120章" becomes "Title ", and the later TrimEnd removes the trailing space.
            str = Regex.Replace(str, "共(\\d+)章", "");
            str = Regex.Replace(str, "共(\\d+)部", "");
            str = Regex.Replace(str, "<p>", "");

            // Characters that are invalid in paths are removed first, then those invalid in file
            // names, so the result can be used as a single file name.
            str = RemoveFileNameInvalidChar.RemoveFileNameInvalidChars(RemoveFileNameInvalidChar.RemovePathInvalidChars(str));
            str = str.TrimEnd();

            return str;
        }
        #endregion
    }
}
