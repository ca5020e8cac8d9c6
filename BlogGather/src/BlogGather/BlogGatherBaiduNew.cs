/*
 * Site-specific gatherer that plugs into BlogGatherBase through overrides: it supplies selectors,
 * a link filter and the page encoding, seeds the download queue with numbered thread URLs, and
 * handles each fetched page. SaveUrlToDB turns a JSON search response into HTML, keeps the links
 * that match the filter, records them through AddLayerNodeToSaveUrlToDB and queues them on m_wd.
 * SaveFinalPageContent later builds a folder-safe name from highlighted text, pulls out the main
 * content and date, and stores them through UpdateLayerNodeToSaveFinalPageContent. Seeding, image
 * download and title lookup all read the login cookie stored under the "explorer.baidu.com" key of
 * m_dicSite2Cookie, and each of them returns early when that entry is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;
using System.Threading;
using System.Runtime.CompilerServices;
using HtmlAgilityPack;
using System.Collections;
using System.ComponentModel;
using JALVORIA.BLL;
using JALVORIA.Model;
using System.Data;
using Fizzler.Systems.HtmlAgilityPack;
using FormDelegate;

namespace BlogGather
{
    /// <summary>
    /// Most members are NoInlining overrides that the base class calls during a gathering run; the
    /// constructors only set string fields, so the cookie map and queues come from the base.
    /// </summary>
    public class BlogGatherBaiduNew : BlogGatherBase
    {
        /// <summary>
        /// Counts links that were recorded as already stored and were therefore not queued again in
        /// SaveUrlToDB.
        /// </summary>
        private int SaveUrlToDB_Repeat_2;
        private int m_nRepeatCount;
        /// <summary>
        /// Position counter for svaeFirstUrl: its value mod 3 picks the URL form, and divided by 3
        /// plus 1 gives the page number; each call adds one.
        /// </summary>
        private int m_nFirstUrlIndex;
        private string m_strReferer;
        /// <summary>
        /// Appended verbatim into the URLs built by svaeFirstUrl, so it must already be in URL
        /// form.
        /// </summary>
        private string m_strContextURL;
        private string m_strDateCssName;
        private int m_nPageCount;

        /// <summary>
        /// Intentionally empty override.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CheckLastAdsComment()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetSiteEngName()
        {
            return "baiduNew";
        }

        /// <summary>
        /// CSS selector for the post body, in the Fizzler QuerySelectorAll syntax used in
        /// SaveFinalPageContent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetMainContentCss()
        {
            return "div[id=article]";
        }

        /// <summary>
        /// Parameterless form, which sets the same defaults as the task constructor below but skips
        /// the base task setup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlogGatherBaiduNew()
        {
            m_strReferer = "";
            m_strContextURL = "";
            m_strDateCssName = "span[class=grey]";
        }

        /// <summary>
        /// Forwards the task name, id, status and log delegates and the BackgroundWorker to the
        /// base, then sets the same string defaults as the parameterless constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlogGatherBaiduNew(string strWholeDbName, string strSiteName, string strNetService, TaskDelegate logInfoDelegate, TaskDelegate tdReport, System.ComponentModel.BackgroundWorker backgroundWorker, string strAdsComment)
            : base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {
            m_strReferer = "";
            m_strContextURL = "";
            m_strDateCssName = "span[class=grey]";
        }

        /// <summary>
        /// Every request queued by this class therefore carries an empty referer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetReferer()
        {
            return "";
        }

        /// <summary>
        /// Both branches leave bFlag true, so this returns true for every URL and page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool CheckAdsComment(string strUrl, string strBlogPageHtml)
        {
            bool bFlag = true;
            if (strUrl.Contains(m_strAdsComment))
            {
                bFlag = true;
            }
            return bFlag;
        }

        /// <summary>
        /// Handles a search-result response: result is JSON whose second property holds another
        /// JSON object, and the first property of that object is escaped HTML. Returns true only
        /// when none of the matching links was newly added to m_queueCheckUrls in this call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool SaveUrlToDB(string strUrl, string result, string strDate, DoWorkEventArgs e)
        {
            // Property values are taken in document order as strings, so retText0[1] is the second
            // top-level property; fewer than two properties throws.
            Newtonsoft.Json.Linq.JObject o = Newtonsoft.Json.Linq.JObject.Parse(result);
            IEnumerable<Newtonsoft.Json.Linq.JProperty> content = o.Properties();
            string[] retText0 = content.Select(p => "" + p.Value).ToArray();

            Newtonsoft.Json.Linq.JObject p1 = Newtonsoft.Json.Linq.JObject.Parse(retText0[1]);
            IEnumerable<Newtonsoft.Json.Linq.JProperty> content1 = p1.Properties();
            string[] retText = content1.Select(p => "" + p.Value).ToArray();
            result = System.Text.RegularExpressions.Regex.Unescape(retText[0]);

            string rule = GetUrlFilterRule();
            HtmlAgilityPack.HtmlDocument doc = GetHtmlDocument(result);
            string strUrlLeftPart = GetUrlLeftPart(strUrl);
            DocumentWithLinks linksOnPage = HtmlToText.GetLinks(doc);
            bool IsResultLess = true;
            List<string> ret = new List<string>();
            // Anchor links and other references are merged with Union, so a URL present in both
            // lists is handled once.
            foreach (string s1 in linksOnPage.Links.Union(linksOnPage.References))
            {
                if (!String.IsNullOrEmpty(s1))
                {
                    string strLink = s1;
                    // Resolves the raw link against the scheme and host of strUrl; an empty result
                    // means the link is dropped.
                    string strFilteredLink = GetNormalizedLink(strUrlLeftPart, strLink);
                    if (!String.IsNullOrEmpty(strFilteredLink))
                    {
                        // Any match anywhere counts. The top-level alternatives of the rule are
                        // joined by |, so a link passes when any one of them matches.
                        MatchCollection matches = Regex.Matches(strFilteredLink, rule, RegexOptions.Singleline);
                        if (matches.Count > 0)
                        {
                            string strBlogTitle = "";
                            // The title comes from the first anchor-text key that contains the
                            // normalized link. If none does, the exact raw link is tried as a
                            // fallback and its text is trimmed at both ends.
                            foreach (string KEY in linksOnPage.m_dicLink2Text.Keys)
                            {
                                if (KEY.Contains(strFilteredLink))
                                {
                                    strBlogTitle = linksOnPage.m_dicLink2Text[KEY];
                                    break;
                                }
                            }
                            if (strBlogTitle == "")
                            {
                                if (linksOnPage.m_dicLink2Text.Keys.Contains(strLink))
                                {
                                    strBlogTitle = linksOnPage.m_dicLink2Text[strLink].TrimEnd().TrimStart();
                                }
                            }
                            // ret stops duplicates within this one response; m_queueCheckUrls
                            // below stops duplicates across recent calls.
                            if (!ret.Contains(strFilteredLink))
                            {
                                ret.Add(strFilteredLink);
                                // The title is passed by ref, so the database step may change it
                                // before it is used in the log line.
                                bool AddToResult = AddLayerNodeToSaveUrlToDB(m_strWholeDbName, strFilteredLink, ref strBlogTitle);
                                if (!m_queueCheckUrls.Contains(strFilteredLink))
                                {
                                    IsResultLess = false;
                                    m_queueCheckUrls.Enqueue(strFilteredLink);
                                }
                                // A link is queued when the database step returns true, or always
                                // when m_bHaveAdsCommemt is false; otherwise it is only counted
                                // and logged as already stored.
                                if (AddToResult || m_bHaveAdsCommemt == false)
                                {
                                    m_wd.AddUrlQueue(strFilteredLink, GetReferer(), "");
                                }
                                else
                                {
                                    SaveUrlToDB_Repeat_2++;
                                    PrintLog("博文《" + strBlogTitle + "》最后广告评论已经抓取，但是博文已经插入数据库，不再抓取!");
                                }


                            }
                        }
                    }
                }
            }
            // Keeps the duplicate-check queue bounded by dropping the 100 oldest entries once it
            // passes 200. For example, 201 entries become 101.
            if(m_queueCheckUrls.Count>200)
            {
                for (int i = 0; i < 100; i++)
                    m_queueCheckUrls.Dequeue();
            }
            return IsResultLess;
        }


        /// <summary>
        /// Regex applied to each normalized link in SaveUrlToDB.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetUrlFilterRule()
        {
            return @".*?(?=tieba\.baidu\.com\/p\/.*|.+(product|detail|news|tips|zhishi|zhidao|xueshu|caipu|z|stu|vbc|ziyuan|postbar).*?html?$|.+info.*htm)^(?!.+(photo|club|feed|T|PP|game).*htm).*.html?|.+um.baidu.com.*|^javascript:.*";
        }

        /// <summary>
        /// Queues one list page per call with the stored cookie and then advances m_nFirstUrlIndex.
        /// The entry is read directly from m_dicSite2Cookie, so a missing "hi.baidu.com" key
        /// throws. It always returns an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string svaeFirstUrl()
        {

            SiteLoginCookieInfo cookieinfo = m_dicSite2Cookie["hi.baidu.com"];
            // Three URL forms rotate on the counter. For example, an index of 4 gives 4 % 3 = 1,
            // so the tag form is used with page 4 / 3 + 1 = 2.
            if (m_nFirstUrlIndex % 3 == 0)
            {
                int nPageIndex = m_nFirstUrlIndex / 3 + 1;
                string strGourl = "http://hi.baidu.com/" + nPageIndex + "/item/" + (nPageIndex - 1) + "/page/" + m_strContextURL + ".html";
                m_wd.AddUrlQueue(strGourl, GetReferer(), cookieinfo.strCookie);

            }
            else if (m_nFirstUrlIndex % 3 == 1)
            {
                int nPageIndex = m_nFirstUrlIndex / 3 + 1;
                string strGourl = "http://hi.baidu.com/" + nPageIndex + "/item/" + (nPageIndex) + "/tag?page=" + m_strContextURL + ".html";
                m_wd.AddUrlQueue(strGourl, GetReferer(), cookieinfo.strCookie);
            }
            else
            {
                int nPageIndex = m_nFirstUrlIndex / 3 + 1;
                string strGourl = "http://hi.baidu.com/" + nPageIndex + "/item/" + (nPageIndex) + ".html?page=" + m_strContextURL + ".html";
                m_wd.AddUrlQueue(strGourl, GetReferer(), cookieinfo.strCookie);
            }
            m_nFirstUrlIndex = m_nFirstUrlIndex + 1;
            return "";
        }

        /// <summary>
        /// Seeds the queue with thread URLs from number 300 down to the page count already covered
        /// by stored articles. nStartType is not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void GatherInitFirstUrls(int nStartType)
        {
            // Without the login cookie entry no URLs are queued at all.
            if (!m_dicSite2Cookie.Keys.Contains("explorer.baidu.com"))
            {
                return;
            }
            int nArticlesCount = GetCurrentArticlesCount(m_strWholeDbName);
            // Integer division by 30. For example, 95 stored articles give 3, so pages 300 down to
            // 3 are queued (298 URLs with numbers 9000 down to 90), and the highest numbers are
            // queued first.
            int nShouldPageCount = nArticlesCount / 30;
            SiteLoginCookieInfo cookieinfo = m_dicSite2Cookie["explorer.baidu.com"];
            string strTitle = GetTitle(m_strTaskName);
            for (int nPageIndex = 300; nPageIndex >= nShouldPageCount; nPageIndex--)
            {
                string strGourl = "http://tieba.baidu.com/p/" + (nPageIndex * 30).ToString() + "?see_lz=1";
                m_wd.AddUrlQueue(strGourl, GetReferer(), cookieinfo.strCookie);
            }
        }

        /// <summary>
        /// Selector for the element that holds a post's date, used through the base date lookup in
        /// SaveFinalPageContent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetDateCss()
        {
            return "div[class=floor-tail-right]";    
        }



        #region 私有函数
        /// <summary>
        /// Sends Data as a UTF-8 POST body with the cookies parsed from the cookie string, and
        /// returns the whole response body as text. Network or HTTP errors surface as WebException
        /// from GetResponse.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string PostHttp(string Url, string Data, string ContentType, string cookie, string strRef)
        {
            CookieContainer cookieContainer = new System.Net.CookieContainer();
            cookieContainer.PerDomainCapacity = 50;
            {
                // The cookie string is split on ';'. A piece without '=' is skipped, and for
                // "a=b=c" only "b" becomes the value.
                foreach (var xx in cookie.Split(';'))
                {
                    var arr = xx.Split('=');
                    if (arr.Length > 1)
                    {
                        // Surrounding spaces and every single quote are removed from the value.
                        var value = arr.Length > 1 ? arr[1].Trim().Replace("'", "") : "";
                        Cookie cc = new Cookie(arr[0].Trim(), value);
                        // The cookie domain is chosen from whichever host name the URL contains,
                        // and the first match in this order wins.
                        if (Url.Contains("tieba.baidu.com"))
                            cc.Domain = "tieba.baidu.com";
                        else if (Url.Contains("baike.baidu.com"))
                            cc.Domain = "baike.baidu.com";
                        else if (Url.Contains("explorer.baidu.com"))
                            cc.Domain = "explorer.baidu.com";
                        cookieContainer.Add(cc);
                    }
                }
            }


            HttpWebRequest request = null;
            request = (HttpWebRequest)WebRequest.Create(Url);
            request.ContentType = ContentType;
            request.Method = "POST";
            // Timeout is in milliseconds, so 20 seconds.
            request.Timeout = 20000;
            request.CookieContainer = cookieContainer;
            // strRef is inserted unencoded as the kw query value of the referer.
            request.Referer = "http://tieba.baidu.com/f?kw=" + strRef + "&fr=home";

            request.Accept = "text/html, application/xhtml+xml, */*";
            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1; WOW64; Trident/4.0; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0; .NET4.0E)";// ==ie8

            // Sends the body straight away instead of waiting for an HTTP 100-continue reply.
            request.ServicePoint.Expect100Continue = false;

            // ContentLength must equal the byte count and be set before the request stream is
            // written.
            byte[] bs = Encoding.UTF8.GetBytes(Data);
            request.ContentLength = bs.Length;
            request.GetRequestStream().Write(bs, 0, bs.Length);
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            StreamReader sr = new StreamReader(response.GetResponseStream());
            String content = sr.ReadToEnd();
            response.Close();
            sr.Close();
            request.Abort();
            response.Close();
            return content;
        }
        #endregion


        /// <summary>
        /// Replaces downUrl in ptXmlData with a local file name and downloads the image into folder
        /// strLocalDir unless that file is already there. It returns the rewritten text, or an empty
        /// string when the login cookie entry is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string DownLoadPicInternal(WebClient wc, string ptXmlData, string PicAttribute, string downUrl,
            string strImgUrl, string fileExtent, string strLocalDir, ref int fileI)
        {
            WebDownload myWebClient = new WebDownload();
            string cookie = "";
            if (!m_dicSite2Cookie.Keys.Contains("explorer.baidu.com"))
            {
                return "";
            }
            SiteLoginCookieInfo cookieinfo = m_dicSite2Cookie["explorer.baidu.com"];
            cookie = cookieinfo.strCookie;

            // When the path has more than three parts, an encoded folder name is built from three
            // of them, but nothing later reads it.
            string[] files = strLocalDir.Split('\\');
            if (files.Length > 3)
            {
                string foldername = System.Web.HttpUtility.UrlEncode(files[files.Length - 4]) + "\\" + System.Web.HttpUtility.UrlEncode(files[files.Length - 3]) +
                    "\\" + System.Web.HttpUtility.UrlEncode(files[files.Length - 2]) + "\\";
            }


            int[] offset = new int[2];
            // The two numbers are concatenated with no separator. For example, 12 and 34 with
            // ".jpg" give "1234.jpg".
            offset = m_bf.getOffset(downUrl);
            ptXmlData = ptXmlData.Replace(downUrl, offset[0].ToString() + offset[1].ToString() + fileExtent);
            string strPicFilePath = Path.Combine(strLocalDir, offset[0].ToString() + offset[1].ToString() + fileExtent);
            // An existing file short-circuits: the text is still rewritten, but nothing is
            // downloaded and fileI is not increased.
            if (File.Exists(strPicFilePath))
            {
                return ptXmlData;
            }
            PrintLog("图片下载开始：" + PicAttribute + "，第" + fileI + "个结束……");
            // The image is fetched from the URL-decoded strImgUrl, not from downUrl.
            strImgUrl = System.Web.HttpUtility.UrlDecode(strImgUrl);
            myWebClient.Headers.Add("Cookie", cookie);
            myWebClient.Headers.Add("User-Agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)");
            // DownloadFile throws on failure, so in that case the success log, the pause and the
            // counter increase below are skipped.
            myWebClient.DownloadFile(strImgUrl, strPicFilePath);
            PrintLog("图片下载成功：" + PicAttribute + "，第" + fileI + "个结束……");
            // Pauses 300 ms after each download; fileI is passed by ref so the caller's running
            // image number advances.
            Thread.Sleep(300);
            fileI = fileI + 1;
            return ptXmlData;
        }

        /// <summary>
        /// Builds a folder-safe name from highlighted text, then works out the page that holds the
        /// post, selects its content and date, and stores them. It returns what
        /// UpdateLayerNodeToSaveFinalPageContent returns, or a failure message when no document
        /// can be built.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string SaveFinalPageContent(string strCateCss, string strDateCss, string ContentCssName, string strCurrentPageUrl, string result, ref string firstStepContent, ref string strSubject)
        {
            string strContent = "";
            HtmlAgilityPack.HtmlDocument doc = GetHtmlDocument(result);
            string strInstitute = "";
            string strPageSource = result;
            try
            {
                // Texts of em elements with class "background" are joined with '-' and trimmed.
                // For example, "A" and "B" give "A-B".
                HtmlNodeCollection colDels = doc.DocumentNode.SelectNodes("//em[@class='background']");
                if (!object.Equals(null, colDels))
                {
                    strInstitute = String.Join("-", colDels.Select(p => p.InnerText).ToArray()).Trim();
                }

                // Removes characters that are not allowed in Windows file names, then the listed
                // bracket and punctuation characters, then spaces, then anything the helper treats
                // as invalid in paths or file names.
                strInstitute = Regex.Replace(strInstitute, @"[\\/*?:<>|^\n\r]", "");//windows文件名中不能出现的7个字符 
                strInstitute = Regex.Replace(strInstitute, @"[【】()# ]", "");// 百度贴吧文件名中的非法字符 
                strInstitute = Regex.Replace(strInstitute, @" ", "");
                strInstitute = RemoveFileNameInvalidChar.RemoveFileNameInvalidChars(RemoveFileNameInvalidChar.RemovePathInvalidChars(strInstitute));

                // An empty name becomes a 32-character GUID in hex without dashes, so the folder
                // name is never empty.
                if (strInstitute == "")
                {
                    strInstitute = System.Guid.NewGuid().ToString().Replace("-", "");
                }
                // Names are capped at 35 characters.
                if (strInstitute.Length > 35)
                {
                    strInstitute = strInstitute.Substring(0, 35);
                }


                // Looks for a value after "cid=" in the page text. The start is skipped by length
                // 4 + 1 = 5, so one character after "=" (such as an opening quote) is dropped, and
                // the value runs up to the next single quote.
                string PreInfo = "cid=";
                int preLength2 = "cid=".Length + 1;
                int nCidIndex = strPageSource.IndexOf(PreInfo);
                // Both checks use > 0, so a "cid=" at position 0 or an empty value leaves result
                // unchanged.
                if (nCidIndex > 0)
                {
                    string strAfterCid = strPageSource.Substring(nCidIndex + preLength2, strPageSource.Length - nCidIndex - preLength2);
                    int nQuoteIndex = strAfterCid.IndexOf("'");
                    if (nQuoteIndex > 0)
                    {
                        result = strAfterCid.Substring(0, nQuoteIndex);
                    }

                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            // resultStore is overwritten by the next line, so only the HTML-decoded text is used.
            string resultStore = System.Web.HttpUtility.UrlEncode(result);
            resultStore = System.Web.HttpUtility.HtmlDecode(result);
            // When a cid value was found, the decoded value is passed to GetPageDefaultUTF8, the
            // same call GetTitle uses to fetch a page from a URL; otherwise the page itself is read.
            if (result != strPageSource)
            {
                result = GetPageDefaultUTF8(resultStore);
            }

            doc = GetHtmlDocument(result);
            if (doc == null)
            {
                return "获取文章失败";
            }




            // Only the first element matching ContentCssName is kept, as full OuterHtml. With no
            // match the content stays empty but is still stored.
            IEnumerable<HtmlNode> divContentSelect = doc.DocumentNode.QuerySelectorAll(ContentCssName);
            if (divContentSelect.Count() > 0)
            {
                strContent = divContentSelect.ToArray()[0].OuterHtml;
            }

            // The date is read from the newly loaded document.
            DateTime blogdate = GetDateContent(doc, strDateCss);
            return UpdateLayerNodeToSaveFinalPageContent(strCurrentPageUrl, strContent, "原创", blogdate, strInstitute);

        }


        /// <summary>
        /// Updates the parent record of article nArticleFirstId: it marks the record as visited and
        /// stores the date, the HTML body with the title prefixed, and a cleaned title. It returns
        /// the cleaned title, or the title unchanged when no row is found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string UpdateLayerNodeToSaveFinalPageContentWeibo(string nArticleFirstId, string blogContent, string strBlogTitle, DateTime blogdate)
        {
            //读取这篇文章的一些属性 
            int nArticleId;
            // A non-numeric id parses to 0, so the query looks for AU_ID = 0.
            int.TryParse(nArticleFirstId, out nArticleId);
            DataSet ds = m_bllAU_LayerNode.GetList(m_strWholeDbName, " AU_ID =" + nArticleId.ToString() + " ");
            // Both class markers are renamed to layerNodeOld in the stored HTML.
            blogContent = blogContent.Replace("layerNodeTitleImg", "layerNodeOld");
            blogContent = blogContent.Replace("layerNodeExtend", "layerNodeOld");


            // Nothing is written when the query returns no table or no rows.
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // The record that gets updated is the parent named in AU_ParentID, not the row
                // matched by AU_ID.
                int layerNodeId = Convert.ToInt32(ds.Tables[0].Rows[0]["AU_ParentID"].ToString(), 10);
                JALVORIA.Model.AU_LayerNode model = m_bllAU_LayerNode.GetModel(m_strWholeDbName, layerNodeId);
                model.AU_IsVisit = 1;
                model.AU_ReserveNStr1 = "原创";
                model.AU_ReserveDateTime1 = blogdate;
                // The HTML is built from the title before cleaning; the cleaned title is only used
                // for AU_UrlTitle.
                model.AU_UrlContent = "<HTML><BODY>" + strBlogTitle + "<br>" + blogContent;
                strBlogTitle = Regex.Replace(strBlogTitle, @"[\\/*?:<>|^\n\r]", "");//windows文件名中不能出现的7个字符 
                strBlogTitle = Regex.Replace(strBlogTitle, @"[【】()# ]", "");// 百度贴吧文件名中的非法字符 
                strBlogTitle = Regex.Replace(strBlogTitle, @" ", "");
                strBlogTitle = RemoveFileNameInvalidChar.RemoveFileNameInvalidChars(RemoveFileNameInvalidChar.RemovePathInvalidChars(strBlogTitle));
                // Same 35-character cap as the folder name in SaveFinalPageContent.
                if (strBlogTitle.Length > 35)
                {
                    strBlogTitle = strBlogTitle.Substring(0, 35);
                }
                model.AU_UrlTitle = strBlogTitle;
                m_bllAU_LayerNode.Update(m_strWholeDbName, model); //更新当前链接为已访问
                // Short pause after each database update.
                Thread.Sleep(10);
            }
            return strBlogTitle;
        }

        /// <summary>
        /// Pages are decoded as UTF-8.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Encoding GetBlogEncoding()
        {
            return Encoding.UTF8;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetUrlTip(string strUrl)
        {
            return "";
        }

        /// <summary>
        /// Status text shown for a URL: the page label followed by the URL.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTip(string strUrl)
        {
            return "博客页面: " + strUrl;
        }

        /// <summary>
        /// Returns strBlogName with the highlighted terms from a fixed search page appended. It
        /// returns an error message instead when the login cookie entry is missing or empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTitle(string strBlogName)
        {
            if (!m_dicSite2Cookie.Keys.Contains("explorer.baidu.com"))
            {
                return "抓取出错，权限未认证。";
            }
            SiteLoginCookieInfo cookieinfo = m_dicSite2Cookie["explorer.baidu.com"];
            // An entry that exists but has an empty cookie is rejected the same way as a missing
            // one.
            if (String.IsNullOrEmpty(cookieinfo.strCookie))
            {
                return "抓取出错，权限未认证。";
            }

            // The query string ends in "pn=" with no value, so the default first results page is
            // requested.
            string m_TiebaPage = "http://tieba.baidu.com/f/search/ures?kw=%D0%E4%C0%DA%BC%AA&qw=&un=example_user&rn=10&sd=2002-4-11&ed=2079-3-31&sm=1&only_thread=0&pn=";

            // The page is fetched through the base helper with no login cookie passed in.
            string strIndexSource = GetPageDefaultUTF8(m_TiebaPage);

            HtmlAgilityPack.HtmlDocument docSource = new HtmlAgilityPack.HtmlDocument();
            // These options make the parser close open tags at the end of input, repair wrongly
            // nested tags and detect the encoding.
            docSource.OptionAddDebuggingAttributes = false;
            docSource.OptionAutoCloseOnEnd = true;
            docSource.OptionFixNestedTags = true;
            docSource.OptionReadEncoding = true;
            docSource.LoadHtml(strIndexSource);
            string d = "";
            // Same em "background" extraction as in SaveFinalPageContent, but without the
            // file-name cleanup.
            HtmlNodeCollection colDels = docSource.DocumentNode.SelectNodes("//em[@class='background']");
            if (!object.Equals(null, colDels))
            {
                d = String.Join("-", colDels.Select(p => p.InnerText).ToArray()).Trim();
            }
            // With no highlighted elements, strBlogName is returned unchanged.
            return strBlogName + d;
        }


    }
}
