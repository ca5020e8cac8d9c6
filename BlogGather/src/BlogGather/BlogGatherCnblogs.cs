/*
 * Adapts the shared gathering base class to one blog host by supplying its CSS selectors,
 * post-link filter, encoding and site name, and by queuing numbered listing pages from high to
 * low. For each post link, SaveFinalPageContent loads the page, takes the date element and the
 * body matched by the caller's selector, gets a category through GetCategoryContent, and hands
 * title, body, category and date to the base for saving. The category lookup chains GetBlogGuid
 * for quoted script values, SendHttpRequest for the POST, and two text scanners that read the
 * reply. The tip and title helpers build a fixed post address under a given blog name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using HtmlAgilityPack;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Data;
using System.ComponentModel;
using FormDelegate;
using Fizzler.Systems.HtmlAgilityPack;
using System.Windows.Forms;
using Newtonsoft.Json;
using AU_HTML2TXT.BLL;

namespace BlogGather
{

    public class BlogGatherCnblogs : BlogGatherBase
    {


        #region 22

        /// <summary>
        /// Selector handed to the base class for the region that holds the post links: the main
        /// content with its post items.
        /// </summary>
        protected override string GetUrlCss()
        {
            string strCss = "#mainContent";
            return strCss;
        }

        //检查是否存在广告评论
        protected override void CheckLastAdsComment()
        {
            // Fetches the blog's admin login page; this is a plain substring test, so the word
            // login anywhere in the reply sets the ads-comment flag and calls UpdateAdsComment.
            string webUrl = Config.setting.strCnBlogsUrl + m_strTaskName + "/admin/login.aspx";
            string strPageContent = GetPageDefaultUTF8(webUrl);
            if (strPageContent.Contains("login"))
            {
                m_bHaveAdsCommemt = true;
                UpdateAdsComment();
            }
        }

        protected override string GetSiteEngName()
        {
            string strSiteEngName = "CnBlog";
            return strSiteEngName;
        }


        #endregion

        public BlogGatherCnblogs()
        {
        }


        public BlogGatherCnblogs(String strWholeDbName, string strSiteName, string strNetService, FormDelegate.TaskDelegate logInfoDelegate,
            TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment)
            : base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {


        }


        #region reget content
        //只会取一组值,如果想取多组值,新增另一个方法
        private string GetBlogGuid(string strPageContent, string strRegexValueStart)
        {
            string RegexValue = "";
            // Only the first match is used, and its whole text (group 0), prefix='value', is what
            // gets searched below.
            string strTempStart = strRegexValueStart + "='(?<" + "match" + ">.*?)'";
            MatchCollection matchs = System.Text.RegularExpressions.Regex.Matches(strPageContent, strTempStart, RegexOptions.Singleline);
            if (matchs.Count > 0)
            {
                string strMatch = matchs[0].Groups[0].Value;
                // When the prefix followed by =' is found, everything before it and the prefix
                // itself are removed, then the text up to the next single quote is kept and
                // trimmed; for example cb_blogId='abc' gives abc. Otherwise the result stays
                // empty.
                int cbblogidbegin = strMatch.IndexOf(strRegexValueStart + "='");
                if (cbblogidbegin >= 0)
                {
                    strMatch = strMatch.Remove(0, cbblogidbegin);
                    strMatch = strMatch.Replace(strRegexValueStart + "='", "");
                    int blogendleft = strMatch.IndexOf("'");
                    strMatch = strMatch.Remove(blogendleft, strMatch.Length - blogendleft);
                    RegexValue = strMatch.TrimStart().TrimEnd();
                }
            }
            return RegexValue;
        }

        private CnblogsBlogerInfo GetCnblogsBlogerInfo(string strPageContent)
        {
            CnblogsBlogerInfo blogerInfo = new CnblogsBlogerInfo();
            // All five values come from the same text, and any one not found stays an empty
            // string.
            blogerInfo.cb_blogId = GetBlogGuid(strPageContent, "cb_blogId");
            blogerInfo.cb_entryId = GetBlogGuid(strPageContent, "cb_entryId");
            // This prefix and the entry-date one start with a space, so they only match where a
            // space comes before the name.
            blogerInfo.cb_blogApp = GetBlogGuid(strPageContent, " cb_blogApp");
            blogerInfo.cb_blogUserGuid = GetBlogGuid(strPageContent, "cb_blogUserGuid");
            blogerInfo.cb_entryCreatedDate = GetBlogGuid(strPageContent, " cb_entryCreatedDate");
            return blogerInfo;
        }

        #endregion

        #region "重写父类方法"
        protected override string SaveFinalPageContent(string strCateCss, string strDateCss,
              string strContentCss, string strCurrentPageUrl, string strSource, ref string strCate, ref string strContent)
        {
            string strBodyHtml = "";  //最终文章内容
            string strDateHtml = "";  //最终时间值

            // Returns "Page NULL" without saving when the post page cannot be loaded.
            HtmlDocument htmldoc = GetHtmlDocument(strSource);
            if (htmldoc == null)
            {
                return "Page NULL";
            }
            //Date Value
            var NodesDate = htmldoc.DocumentNode.QuerySelectorAll(GetDateCss());
            if (Enumerable.Count(NodesDate) > 0)
            {
                // strDateHtml holds the inner HTML of the first date element (GetDateCss).
                strDateHtml = Enumerable.ToArray(NodesDate)[0].InnerHtml;
            }
            //Post Content
            var NodesPost = htmldoc.DocumentNode.QuerySelectorAll(strContentCss);
            if (Enumerable.Count(NodesPost) > 0)
            {
                // strBodyHtml holds the inner HTML of the first node matched by the caller's post
                // selector, that is, the body.
                strBodyHtml = Enumerable.ToArray(NodesPost)[0].InnerHtml;
            }

            // Date text defaults to today's short date; when a body was found it becomes the date
            // element's HTML with any copy of the body removed.
            string strFinalLayerDateValue =  DateTime.Now.Date.ToShortDateString();
            if (!string.IsNullOrEmpty(strBodyHtml))
            {
                strFinalLayerDateValue = strDateHtml.Replace(strBodyHtml, "");
            }

            //cate
            CnblogsBlogerInfo blogerInfo = GetCnblogsBlogerInfo(strSource);

            //CategoryContent 不能进行压缩 一定要逐行
            strCate = "";
            // The category comes only from the host's endpoint, never from strCateCss.
            strCate = GetCategoryContent(blogerInfo);


            ////Date
            DateTime dtFinalLayerDateValue = DateTime.Now.Date;
            // GetDateContent turns the date text into a DateTime, replacing the today default set
            // above.
            dtFinalLayerDateValue = GetDateContent(strFinalLayerDateValue);

            // The ref output receives the body before any script filtering.
            strContent = strBodyHtml;


            //过滤JS
            if (Config.setting.bIsAutoParseJs == true)
            {
                // With auto JS parsing on, the ref output loses only comment openers, while the
                // copy that goes to the save call also loses closing script tags.
                strContent = strContent.Replace("<!--", "");
                strBodyHtml = strContent.Replace("</script>", "");
            }

            return UpdateLayerNodeToSaveFinalPageContent(strCurrentPageUrl, strBodyHtml, strCate, dtFinalLayerDateValue, "");
        }

        public static string SendHttpRequest(string strBlogApp, string strBlogUserGuid, string strPostData)
        {
            try
            {
                // The first two arguments become the blogApp and blogUserGuid query values; the
                // third is the form body, sent as UTF-8 bytes with a matching Content-Length.
                string Url = string.Format("http://www.cnblogs.com/mvc/blog/CategoriesTags.aspx?blogApp={0}&blogUserGuid={1}", strBlogApp, strBlogUserGuid);
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(Url);
                byte[] bytes = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(strPostData);
                request.Headers.Add("Accept-Language", "en-us");
                request.Method = "POST";
                request.ContentLength = bytes.Length;
                request.Referer = "http://www.referer-site.example/";
                request.ContentType = "application/x-www-form-urlencoded";
                // At most one redirect is followed.
                request.MaximumAutomaticRedirections = 1;
                request.AllowAutoRedirect = true;
                Stream writer = request.GetRequestStream();
                writer.Write(bytes, 0, bytes.Length);
                writer.Close();
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                System.IO.StreamReader sr = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                string strResult = sr.ReadToEnd();
                sr.Close();
                response.Close();
                return strResult;
            }
            catch (WebException ex)
            {
            }
            // A WebException yields an empty string; any other exception propagates to the caller.
            return "";
        }


        private string GetCategoryValueRestpose(string strPageContent)
        {
            string strResultResponse = "";
            // The reply is reduced to plain text before searching for the pid variable.
            AU_HTML2TXT.BLL.AU_HTML2TextBLL htmlclear = new AU_HTML2TextBLL(strPageContent);
            strPageContent = htmlclear.ToString();
            int nFindPos = strPageContent.IndexOf("var pid");
            if (nFindPos >= 0)
            {
                string strStarTemp = strPageContent.Substring(nFindPos, strPageContent.Length - nFindPos);
                strStarTemp = StripHTML2(strStarTemp);
                if (strStarTemp != null)
                {
                    // Split always yields at least one part, so the text before the first comma is
                    // kept and everything up to its first '=' is dropped; for example "var pid=7,x"
                    // gives "var pid=7", then "7".
                    string[] arrayPart = strStarTemp.Split(',');
                    if (arrayPart.Length > 0)
                    {
                        strStarTemp = arrayPart[0].TrimStart().TrimEnd();
                        strResultResponse = strStarTemp.Remove(0, strStarTemp.IndexOf('=') + 1);
                        strResultResponse = strResultResponse.TrimStart().TrimEnd();
                    }
                }
            }
            return strResultResponse;
        }



        /// <summary>
        /// Same scan as GetCategoryValueRestpose but for "var cid"; GetCategoryContent tries this
        /// one first.
        /// </summary>
        private string GetCategoryValueCate(string strPageContent)
        {
            string strResultCateGory = "";
            AU_HTML2TXT.BLL.AU_HTML2TextBLL htmlclear = new AU_HTML2TextBLL(strPageContent);
            strPageContent = htmlclear.ToString();
            int nFindPos = strPageContent.IndexOf("var cid");
            if (nFindPos >= 0)
            {
                string strStarTemp = strPageContent.Substring(nFindPos, strPageContent.Length - nFindPos);
                strStarTemp = StripHTML2(strStarTemp);
                if (strStarTemp != null)
                {
                    string[] arrayPart = strStarTemp.Split(',');
                    if (arrayPart.Length > 0)
                    {
                        strStarTemp = arrayPart[0].TrimStart().TrimEnd();
                        strResultCateGory = strStarTemp.Remove(0, strStarTemp.IndexOf('=') + 1);
                        strResultCateGory = strResultCateGory.TrimStart().TrimEnd();
                    }
                }
            }
            return strResultCateGory;
        }

        protected string GetCategoryContent(CnblogsBlogerInfo blogerInfo)
        {
            string strResultCateGory = "";
            try
            {
                string url = "http://www.cnblogs.com/mvc/blog/CategoriesTags.aspx";
                string strHost = "www.cnblogs.com";
                // blogApp comes from the task name rather than cb_blogApp, and the trailing _
                // parameter is left empty.
                string postData = "blogId=" + blogerInfo.cb_blogId + "&postId=" + blogerInfo.cb_entryId + "&blogApp=" + m_strTaskName + "&blogUserGuid=" + blogerInfo.cb_blogUserGuid + "&_=";
                string strResultContent = SendHttpRequest(m_strTaskName, blogerInfo.cb_blogUserGuid, postData);
                strResultCateGory = GetCategoryValueCate(strResultContent);
                // Falls back to the pid scan only when the cid scan finds nothing.
                if (strResultCateGory == "")
                {
                    strResultCateGory = GetCategoryValueRestpose(strResultContent);
                }

            }
            catch (Exception ex)
            {
            }
            return strResultCateGory;
        }




        protected override string GetCategoryCss()
        {
            // Selector the base class receives for the category links.
            return ".default_signature a";
        }

        protected override string GetDateCss()
        {
            // Selector the base class receives for the date block.
            return "#post-date-blocks";
        }


        #endregion


        #region gather 22


        protected override string GetUrlFilterRule()
        {
            // Prefix the base class receives as its post-link filter: the site address, the blog
            // name, then /p/.
            string filterRule = Config.setting.strCnBlogsUrl + m_strTaskName + "/p/";
            return filterRule;
        }


        protected override void GatherInitFirstUrls(int nStartPage)
        {
            string url = Config.setting.strCnBlogsUrl;
            string allurl = url + m_strTaskName + "/default.html?page={0}";

            // Queues page 500 down to the start index inclusive; a start of 498 queues pages 500,
            // 499 and 498, while a start above 500 queues nothing.
            for (Int32 i = 500; i >= nStartPage; i--)
            {
                string purl = string.Format(allurl, i);
                m_wd.AddUrlQueue(purl, GetReferer(), "");
            }
        }

 

        /// <summary>
        /// Tells the base class to decode this host's pages as UTF-8.
        /// </summary>
        protected override Encoding GetBlogEncoding()
        {
            //utf8
            return System.Text.Encoding.UTF8;
        }




        #region "URLTip Title"
        public override string GetUrlTip(string strBlogName)
        {
            // Builds the same fixed post address that GetTitle fetches, under the given blog name.
            string url = Config.setting.strCnBlogsUrl + strBlogName + "/p/" + "33422" + ".html";
            return url;
        }

        public override string GetTip(string strTitleParam)
        {
            // Returns an h1 with an opening anchor id attribute and the given text appended; input
            // x gives <h1> <a id="x.
            string strTip = "<h1> <a id=" + "\"";
            return strTip + strTitleParam;
        }


        public override string GetTitle(string strBlogName)
        {
            string url = Config.setting.strCnBlogsUrl + strBlogName + "/p/" + "33422" + ".html";
            string strContent = GetPageDefaultUTF8(url);
            HtmlDocument hdo = new HtmlDocument();
            hdo.OptionAddDebuggingAttributes = false;
            hdo.OptionAutoCloseOnEnd = true;
            hdo.OptionFixNestedTags = true;
            hdo.OptionReadEncoding = true;
            hdo.LoadHtml(strContent);
            string strTitle = "";
            var nodesHtml = hdo.DocumentNode.SelectNodes("//title");
            // SelectNodes returns null when no title element exists, which leaves the title empty.
            if (!object.Equals(nodesHtml, null))
            {
                string strSplitChar = "<";
                // Texts of all title elements are joined with "<" between them.
                strTitle = string.Join(strSplitChar, (from o in nodesHtml select o.InnerText).ToArray()).Trim();
            }
            //提取之后要恢复文本
            strTitle = strTitle.Replace("<stringcode>", "");
            // Removes every whitespace character, including line breaks, so "My Blog" becomes
            // "MyBlog" and the next two steps find nothing left to remove.
            strTitle = Regex.Replace(strTitle, @"\s", "");
            strTitle = Regex.Replace(strTitle, "\r\n", "");
            strTitle = strTitle.TrimEnd();
            return strTitle;
        }
        #endregion

        #endregion

        /// <summary>
        /// Holds the five script values read by GetBlogGuid; GetCategoryContent reads only blogId,
        /// entryId and blogUserGuid.
        /// </summary>
        public class CnblogsBlogerInfo
        {
            public string cb_blogId;
            public string cb_entryId;
            public string cb_blogApp;
            public string cb_blogUserGuid;
            public string cb_entryCreatedDate;

            public CnblogsBlogerInfo()
            {
            }
        }
        }
}
