/*
 * Crawls one site into a database table of layer nodes and into local HTML folders, with
 * subclasses supplying the seed URLs, encoding, URL filter rule and CSS selectors. GatherBlog or
 * GatherOneBlog seeds a fresh WebDownloader queue. GatherNextPage then takes one page per pass and
 * hands it to ProcessPageResult. There a page whose URL fails the filter rule is mined for links
 * by SaveUrlToDB, which adds rows and queues new links; a page that matches goes through
 * SaveFinalPageContent, which fills in the stored row. The BloomFilter offsets of a URL act as its
 * duplicate key in the table and as the local image file name. Progress and results reach the
 * caller only through the two TaskDelegate objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using JALVORIA.BLL;
using JALVORIA.Model;
using FormDelegate;
using HtmlAgilityPack;
using Microsoft.VisualBasic;
using Fizzler.Systems.HtmlAgilityPack;
using mshtml;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;

namespace BlogGather
{
    /// <summary>
    /// Base of every site crawler. The instance keeps the downloader, the page counter and the
    /// recent-link queue between calls, so one instance runs one crawl at a time.
    /// </summary>
    public abstract class BlogGatherBase
    {
        #region Data structs
        /// <summary>
        /// Called by GatherBlog with the page number to start from (1 or more); it must put that
        /// page's listing URL(s) into m_wd's queue, or GatherNextPage finds nothing to do.
        /// </summary>
        protected abstract void GatherInitFirstUrls(int index);
        /// <summary>
        /// Static, so every crawler instance and subclass shares it. GatherBlog increments it per
        /// run, and its parity decides between restarting at page 1 and resuming near m_nPageIndex.
        /// </summary>
        protected static int m_nDownWay = 0;
        /// <summary>
        /// Keyed by account name. GetPageDefaultGB2312 and GetPageDefaultUTF8 pick a cookie string
        /// from the first fixed key found here.
        /// </summary>
        public Dictionary<string, SiteLoginCookieInfo> m_dicSite2Cookie;

        #endregion

        #region "Config setting function"

        /// <summary>
        /// The next four hooks build the text the host window shows for a task, result or URL
        /// prompt; nothing in this class calls them.
        /// </summary>
        public abstract string GetTitle(string strTaskName);
        public abstract string GetTip(string strResult);
        public abstract string GetUrlTip(string strTaskName);
        /// <summary>
        /// Used by GatherNextPage to decode every page the downloader returns.
        /// </summary>
        protected abstract Encoding GetBlogEncoding();
        /// <summary>
        /// Regex that decides two things: which harvested links are kept in SaveUrlToDB, and, in
        /// ProcessPageResult, whether a page URL counts as an article page.
        /// </summary>
        protected abstract string GetUrlFilterRule();
        /// <summary>
        /// Key into m_dicSiteName2MainContent; GetMainContentCss fails if the key has no entry.
        /// </summary>
        protected abstract string GetSiteEngName();
        protected abstract void CheckLastAdsComment();

        #endregion

        #region "Config setting values"
        protected string m_strSetKv = "";
        /// <summary>
        /// Starts at the number of layer-2 rows in the database (see constructor) and grows by one
        /// per article saved, so the log numbering continues across runs.
        /// </summary>
        protected int m_nArticlesCount;
        /// <summary>
        /// Extra listing pages ProcessPageResult lets through after a page that gave no new links;
        /// with the start value 1, the second such page ends the run.
        /// </summary>
        protected int m_nTryTimes = 1;
        /// <summary>
        /// When false, SaveUrlToDB queues every newly seen link even if its row is already marked
        /// visited.
        /// </summary>
        protected bool m_bHaveAdsCommemt = true;
        protected string m_strAdsComment = "";
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetSetKv()
        {
            return m_strSetKv;
        }
        #endregion

        /// <summary>
        /// Pieces that CreateIndexHtml wraps around each index entry.
        /// </summary>
        private string m_strLinkBegin = "<a href=\"";
        private string m_strLinkMiddle = "\" onclick=\"myFunction()\">";
        private string m_strLinkEnd = "</a>";
        /// <summary>
        /// Handed to each new WebDownloader built by GatherBlog and GatherOneBlog, so SetWebBrowser
        /// must be called before those.
        /// </summary>
        protected ExtendedWebBrowser m_ewb;
        /// <summary>
        /// Set by GatherOneBlog; while true, ProcessPageResult sends every page down the article
        /// branch whatever the filter rule says.
        /// </summary>
        private bool m_bHaveOneLink;
        // Set by ProcessPageResult when the run goes on with the next queued page.
        private bool m_bNextPage;
        /// <summary>
        /// Only getOffset is used here: it gives two ints per string, which serve as the duplicate
        /// key of a URL row and as the local name of a downloaded image.
        /// </summary>
        protected BloomFilter m_bf;
        /// <summary>
        /// Worker whose CancellationPending ProcessPageResult checks before each page.
        /// </summary>
        private BackgroundWorker myTask;
        /// <summary>
        /// Receives log lines (PrintLog) and the not-VIP flag (ReportNotVip and ProcessPageResult).
        /// </summary>
        private TaskDelegate delegateTask;
        /// <summary>
        /// Receives one record per processed article page through AddRecord.
        /// </summary>
        private TaskDelegate delegateReport;
        /// <summary>
        /// Replaced by a new instance at the start of GatherBlog and GatherOneBlog, which discards
        /// any queue left from a previous run.
        /// </summary>
        protected WebDownloader m_wd;
        /// <summary>
        /// Passed to every AU_LayerNode call. GetProjectName also cuts it to build the local output
        /// folder, so it needs at least 15 characters.
        /// </summary>
        protected string m_strWholeDbName;
        protected string m_strSiteName;
        public string m_strTaskName;
        protected string m_strNetService;
        /// <summary>
        /// Marker strings GetCate searches for in category text. The parameterless constructor
        /// leaves it empty, so GetCate then returns "" and the category stays at its default.
        /// </summary>
        protected List<string> lstCate;
        protected JALVORIA.BLL.AU_LayerNode m_bllAU_LayerNode;
        /// <summary>
        /// Recently seen links across listing pages of one run. SaveUrlToDB reports "no new links"
        /// when every link it keeps is already here. GatherBlog clears it.
        /// </summary>
        protected Queue<string> m_queueCheckUrls;
        /// <summary>
        /// Static for all crawlers. When false, ProcessPageResult stops the run at any listing page
        /// past page 1, and ProduceFinalHtmlFile appends a footer with the source URL.
        /// </summary>
        public static bool m_bVip = false;
        protected const string SITENAME_TUID = "qqzone";
        protected const string ENCODING_NAME_GB2312 = "gb2312";
        protected const string HTML_DIV_TAG_BEGIN_ESCAPE = "&lt;div&gt;";
        protected const string SCRIPT_TAG_TAG_BEGIN_ESCAPE = "&lt;script&gt;";
        protected string m_strPicturesDirShort = "Pictures\\";

        #region "Update AU_Reserver field"
        /// <summary>
        /// Marks the first row returned by GetListTop1 by setting AU_ReserveInt8 to 1; does nothing
        /// when the query returns no table or no row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void UpdateAdsComment()
        {
            DataSet dsNode = m_bllAU_LayerNode.GetListTop1(m_strWholeDbName, "");
            if (dsNode.Tables.Count > 0 && dsNode.Tables[0].Rows.Count > 0)
            {
                int nLayerNodeID = (int)(dsNode.Tables[0].Rows[0]["AU_LayerNodeID"]);
                JALVORIA.Model.AU_LayerNode model = m_bllAU_LayerNode.GetModel(m_strWholeDbName, nLayerNodeID);
                model.AU_ReserveInt8 = 1;
                m_bllAU_LayerNode.Update(m_strWholeDbName, model);
            }
        }
        #endregion

        /// <summary>
        /// Current listing page number. GatherBlog sets it before seeding, and ProcessPageResult
        /// raises it each time a listing page yields new links.
        /// </summary>
        protected int m_nPageIndex = 0;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual int GetPageIndex()
        {
            return this.m_nPageIndex;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void SetPageIndex(int index)
        {
            this.m_nPageIndex = index;
        }

        /// <summary>
        /// Sends a UTF-8 POST with the given cookies and returns the whole response body as a
        /// string; network or HTTP errors surface as WebException to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string PostHttp(string purl, string para, string contenttype, string cookies, string referer)
        {
            CookieContainer cook = new System.Net.CookieContainer();
            cook.PerDomainCapacity = 50; //解决了同一URL返回SetCookie头只有十个COOKIE 
            // The cookie string is read as "name=value; name=value". Each part is split on '=', so
            // a value keeps only the text between the first and second '='.
            string[] arrCookiePairs = cookies.Split(';');
            var distinctstr = arrCookiePairs.Distinct();
            foreach (var strPair in arrCookiePairs)
            {

                string[] tmp = strPair.Split('=');
                // Parts without '=' (such as an empty trailing segment after the last ';') are
                // skipped.
                if (tmp.Length > 1)
                {
                    // Escapes '&' in the value as %26; for example "a=x&y" becomes the cookie a
                    // with value x%26y.
                    string scookie = tmp.Length > 1 ? tmp[1].Trim().Replace("&", "%26") : "";
                    Cookie k = new Cookie(tmp[0].Trim(), scookie);

                    // The cookie domain is set only for the three fixed hosts, checked in this
                    // order against the target URL.
                    if (purl.Contains("wx.qq.com"))
                    {
                        k.Domain = "wx.qq.com";

                    }
                    else if (purl.Contains("web.wechat.com"))
                    {
                        k.Domain = "web.wechat.com";
                    }
                    else if (purl.Contains("web1.wechat.com"))
                    {
                        k.Domain = "web1.wechat.com";

                    }
                    cook.Add(k);
                }
            }
            HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(purl);
            webReq.ContentType = contenttype;
            webReq.Method = "Post";
            webReq.Timeout = 20000;
            webReq.CookieContainer = cook;
            // The referer argument is appended to a fixed base referer, so callers pass only the
            // query part.
            webReq.Referer = "https://wx.qq.com/?&lang=zh_CN" + referer;
            webReq.Accept = "*/*";
            webReq.UserAgent = "Mozilla/5.0 (Windows NT 6.1) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/39.0.2171.99 Safari/537.36";
            // Stops HttpWebRequest from sending "Expect: 100-continue" and waiting for the
            // server's go-ahead before writing the body.
            webReq.ServicePoint.Expect100Continue = false;   // 关键
            byte[] postData = Encoding.UTF8.GetBytes(para);
            // ContentLength must be set before GetRequestStream; it is the byte count of the UTF-8
            // body, not the character count.
            webReq.ContentLength = postData.Length;
            Stream stream = webReq.GetRequestStream();
            stream.Write(postData, 0, postData.Length);
            HttpWebResponse webResp = (HttpWebResponse)webReq.GetResponse();
            Stream webStream = webResp.GetResponseStream();
            StreamReader responseReader = new StreamReader(webStream);
            // The StreamReader uses its default UTF-8 decoding unless the body starts with a
            // byte-order mark.
            string jsonStr = responseReader.ReadToEnd();
            webResp.Close();
            webStream.Close();
            webReq.Abort();
            return jsonStr;
        }

        #region 针对单个具体网站的采集，虚函数

        /// <summary>
        /// CSS selector of the page region SaveUrlToDB mines for links; the empty default means the
        /// whole page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual String GetUrlCss()
        {
            return "";
        }

        /// <summary>
        /// Site name to CSS selector of the article body. It must be filled through
        /// FillSiteName2MainContentDic with an entry for GetSiteEngName before an article page is
        /// processed, because the lookup in GetMainContentCss throws KeyNotFoundException on a
        /// missing key.
        /// </summary>
        public static Dictionary<string, string> m_dicSiteName2MainContent = new Dictionary<string, string>();
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FillSiteName2MainContentDic(Dictionary<string, string> dic)
        {
            m_dicSiteName2MainContent = dic;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual string GetMainContentCss()
        {
            string strSiteEngName = GetSiteEngName();
            return m_dicSiteName2MainContent[strSiteEngName];
        }

        /// <summary>
        /// Turns an HTML fragment into plain text through an MSHTML document.
        /// AddLayerNodeToSaveUrlToDB uses it to clean link text before the text becomes a title.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual String StripHTML2(String strHtml)
        {
            String strText = strHtml;
            IHTMLDocument2 htmlDoc = new HTMLDocumentClass();
            string preHtml = "<head>";
            string postHtml = "</head>";
            //内容中已包含<head>时，不再添加前后标签
            if (strText.Contains("<head>"))
            {
                preHtml = postHtml = "";
            }
            // Entities are decoded first, so "a &amp; b" is written to the document as "a & b".
            if (strText != HttpUtility.HtmlDecode(strText))
            {
                strText = HttpUtility.HtmlDecode(strText);
            }
            htmlDoc.clear();
            htmlDoc.write(preHtml+strText+postHtml);
            htmlDoc.close();
            // outerText of the body gives the rendered text of what was written, without tags.
            strText = htmlDoc.body.outerText;
            return strText;
        }

        /// <summary>
        /// Base version accepts every input.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool CheckAdsComment(string strPatten, string strContent)
        {
            return true;
        }

        /// <summary>
        /// Begin and end regex pieces that SaveFinalPageContent uses to cut the body down further;
        /// they take effect only when both are non-empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual String GetMainContentBegin()
        {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual String GetMainContentEnd()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual String GetCategoryCss()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual String GetDateCss()
        {
            return "";
        }

        /// <summary>
        /// Returns "未分类" unless the first node matching strCateCss holds one of the lstCate markers
        /// followed by usable text; any exception from the selector or the lookup also gives that
        /// default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual string GetCategoryContent(HtmlDocument doc, string strCateCss)
        {
            string strCategory = "未分类";
            try
            {
                IEnumerable<HtmlNode> node = doc.DocumentNode.QuerySelectorAll(strCateCss);
                // Only the first matching node is read.
                if (node.Count() > 0)
                {
                    string strText = node.ToArray()[0].InnerText;
                    strText = GetCate(strText);
                    if (strText != "")
                    {
                        strCategory = strText;
                    }
                }
            }
            catch (Exception)
            {
                return strCategory;
            }
            return strCategory;
        }

        /// <summary>
        /// Returns the first word after the first lstCate marker found in strText, or "" when no
        /// marker leads to a non-empty word.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual string GetCate(string strText)
        {
            string strCate = "";
            // Markers are tried in list order; the loop breaks at the first one that yields a
            // word.
            foreach (string strKey in lstCate)
            {
                int nPos = strText.IndexOf(strKey);
                if (nPos >= 0)
                {
                    // Example: strText "x work_aspiration/poems extra". Cutting before the marker
                    // and removing it leaves "/poems extra", '/' becomes ' ', trimming gives
                    // "poems extra", and the first space-separated part "poems" is returned.
                    strCate = strText.Remove(0, nPos);
                    strCate = strCate.Replace(strKey, "");
                    strCate = Regex.Replace(strCate, @"/", " ");
                    strCate = strCate.Replace("：", " ");
                    strCate = strCate.TrimStart().TrimEnd();
                    string[] arrParts = strCate.Split(' ');
                    // Split always returns at least one element, so arrParts[0] is the text up to
                    // the first space.
                    if (arrParts.Length >= 1)
                    {
                        strCate = arrParts[0];
                    }
                    // An empty word (marker at the end of the text) lets the loop try the next
                    // marker.
                    if (strCate != "")
                    {
                        break;
                    }
                }
            }
            return strCate;
        }

        /// <summary>
        /// Finds a date written as a four-digit year, a separator (-, /, 年 or .), a one- or
        /// two-digit month, the same kind of separator and a one- or two-digit day, with an
        /// optional 日. Returns the default DateTime when nothing matches or parsing fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual DateTime GetDateContent(string strText)
        {
            string strDate = "";
            DateTime dt = default(DateTime);
            try
            {
                string strSource = strText;
                // The text is first rewritten to year-month-day with '-' separators, then matched
                // again with the same pattern. This works because '-' is one of the accepted
                // separators, and it gives DateTime.Parse a form it accepts.
                string strPattern = @"(\d{4})[-/年.](\d{1,2})[-/月.](\d{1,2})日?";
                string strNormalized = Regex.Replace(strSource, @"(\d{4})[-/年.](\d{1,2})[-/月.](\d{1,2})日?", "$1-$2-$3", RegexOptions.IgnoreCase);
                MatchCollection mc = Regex.Matches(strNormalized, strPattern, RegexOptions.Singleline);
                if (mc.Count > 0)
                {
                    strSource = mc[0].Groups[0].Value;
                    strDate = strSource.TrimStart().TrimEnd();
                    dt = DateTime.Parse(strDate);
                }
            }
            catch (Exception)
            {
            }
            // .Date drops any time part; only the first match in the text counts.
            return dt.Date;
        }

        /// <summary>
        /// Same date extraction as the string overload, applied to the inner text of the first node
        /// matching strDateCss.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual DateTime GetDateContent(HtmlDocument doc, string strDateCss)
        {
            string strDate = "";
            DateTime dt = default(DateTime);
            try
            {
                IEnumerable<HtmlNode> node = doc.DocumentNode.QuerySelectorAll(strDateCss);
                if (node.Count() > 0)
                {
                    string strSource = node.ToArray()[0].InnerText;
                    string strPattern = @"(\d{4})[-/年.](\d{1,2})[-/月.](\d{1,2})日?";
                    string strNormalized = Regex.Replace(strSource, @"(\d{4})[-/年.](\d{1,2})[-/月.](\d{1,2})日?", "$1-$2-$3", RegexOptions.IgnoreCase);
                    MatchCollection mc = Regex.Matches(strNormalized, strPattern, RegexOptions.Singleline);
                    if (mc.Count > 0)
                    {
                        strSource = mc[0].Groups[0].Value;
                        strDate = strSource.TrimStart().TrimEnd();
                        dt = DateTime.Parse(strDate);
                    }
                }
            }
            catch (Exception)
            {
            }
            return dt.Date;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual String GetCateBegin()
        {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual String GetCateEnd()
        {
            return "";
        }  
        /// <summary>
        /// Empty means no Referer header is set in DownloadPic and an empty referer is queued with
        /// each URL.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual String GetReferer()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetUrlLeftPart(string strUrl)
        {
            int nPos = strUrl.LastIndexOf("/");
            if (nPos > -1)
            {
                return strUrl.Substring(0, nPos + 1);
            }
            // Reached only for strings with no '/' at all; new Uri throws UriFormatException when
            // such a string is not an absolute URI.
            return new Uri(strUrl).GetLeftPart(System.UriPartial.Authority);
        }
        /// <summary>
        /// Mines a listing page for links that match the filter rule, stores each new one as a
        /// layer-2 row and queues it for download. Returns false as soon as at least one kept link
        /// was not yet in m_queueCheckUrls, which ProcessPageResult reads as "this page had new
        /// links".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool SaveUrlToDB(string strCurrentPageUrl, string strPageContents,
                                           string strDate, DoWorkEventArgs e)
        {
            string strFilterRule = GetUrlFilterRule();
            //获取目标div元素
            HtmlDocument doc = GetHtmlDocument(strPageContents);
            
            //特例化：只在指定的Html区域中提取链接
            string strUrlCss = GetUrlCss();
            // When a region selector is set and matches, only the first matching node's inner HTML
            // is searched; when it matches nothing, the whole page is used.
            if (strUrlCss != "")
            {
                IEnumerable<HtmlNode> node = doc.DocumentNode.QuerySelectorAll(strUrlCss);
                if (node.Count() > 0)
                {
                    strPageContents = node.ToArray()[0].InnerHtml;//这是InnerHtml,别写成OuterHtml
                    doc = GetHtmlDocument(strPageContents);
                }
            }
            string strPageCurrentUrlLeftPart = GetUrlLeftPart(strCurrentPageUrl);
            // Links (anchors) and References (other referenced URLs) are merged by Union, which
            // drops exact duplicate strings.
            DocumentWithLinks links = HtmlToText.GetLinks(doc);
            bool bHaveCollection = true;
            List<string> lstUrls = new List<string>();
            foreach (var url in links.Links.Union(links.References))
            {
                if (string.IsNullOrEmpty(url))
                {
                    continue;
                }
                // Relative links are resolved against the page's folder from GetUrlLeftPart; an
                // empty result skips the link.
                string strUrl = GetNormalizedLink(strPageCurrentUrlLeftPart, url);

                if (string.IsNullOrEmpty(strUrl)) continue;
                // Links not matching GetUrlFilterRule are dropped here, before any database work.
                MatchCollection mc = Regex.Matches(strUrl, strFilterRule, RegexOptions.Singleline);
                if (mc.Count <= 0)
                {
                    continue;
                }

                //Note:采集网站时，不同网页的连接可能指向同一个地址，因此对某些链接的名字会出现乱码！！！（一般是个别字出现问题，有点随机，目前采取这种方式处理，将就用，以后有机会再好好处理这类问题吧。）
                string strLinkText = "";
                // The link text comes from the first key that contains the normalized URL. When
                // none matches, the raw link is looked up as written and then in lower case, and
                // the lower-case hit wins when both exist.
                foreach (string strKey in links.m_dicLink2Text.Keys)
                {
                    if (strKey.Contains(strUrl))
                    {
                        strLinkText = links.m_dicLink2Text[strKey];
                        break;
                    }
                }
                if (strLinkText == "")
                {
                    if (links.m_dicLink2Text.Keys.Contains(url))
                    {
                        strLinkText = links.m_dicLink2Text[url].TrimEnd().TrimStart();
                    }
                    if (links.m_dicLink2Text.Keys.Contains(url.ToLower()))
                    {
                        strLinkText = links.m_dicLink2Text[url.ToLower()].TrimEnd().TrimStart();
                    }
                }
                // lstUrls keeps the same URL from being stored and queued twice within one page.
                if (!lstUrls.Contains(strUrl))
                {
                    lstUrls.Add(strUrl);
                    // Returns true for a new row or an existing unvisited row; when the row is
                    // already visited, strLinkText is replaced with the stored title.
                    bool bRet = AddLayerNodeToSaveUrlToDB(m_strWholeDbName, strUrl, ref strLinkText);
                    // Only a link absent from the recent-link queue marks the page as having new
                    // links.
                    if (!m_queueCheckUrls.Contains(strUrl))
                    {
                        bHaveCollection = false;
                        m_queueCheckUrls.Enqueue(strUrl);
                    }
                    // So an already visited link is queued again only when m_bHaveAdsCommemt is
                    // false.
                    if (bRet || !m_bHaveAdsCommemt)
                    {
                        m_wd.AddUrlQueue(strUrl, GetReferer(), "");
                        PrintLog("[已保存] " + strLinkText + " 这是本源网站内部链接。");
                    }
                    else
                    {
                        PrintLog("[已存在] " + strLinkText + " 这是本源网站内部链接，本项目中已经采集过此文章。");
                    }
                }
            }
            // Keeps the recent-link queue bounded: once it exceeds 200 entries, the oldest 100 are
            // dropped, so 201 entries become 101.
            if (m_queueCheckUrls.Count > 200)
            {
                for (int j = 0; j < 100; j++)
                {
                    m_queueCheckUrls.Dequeue();
                }
            }
            return bHaveCollection;
        }

        /// <summary>
        /// Checks the given worker rather than myTask; a null worker counts as not cancelled. On
        /// cancel it also sets e.Cancel so the worker reports a cancelled run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool IsTaskCancel(DoWorkEventArgs e, BackgroundWorker backgroundWorker)
        {
            bool bCancel = false;
            if (backgroundWorker != null && backgroundWorker.CancellationPending)
            {
                e.Cancel = true;
                bCancel = true;
            }
            return bCancel;
        }

        /// <summary>
        /// Drops the first 12 and the last 3 characters of m_strWholeDbName and replaces a fixed
        /// site token in the rest with strProjectName. The result is used as a relative folder
        /// path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetProjectName(string strProjectName)
        {
            return m_strWholeDbName.Substring(12, m_strWholeDbName.Length - 15).Replace("toutiaocom", strProjectName);
        }
        /// <summary>
        /// Ensures "&lt;project&gt;\&lt;category&gt;\" exists under the current directory and
        /// returns it with a trailing backslash. Existing folders are reused.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetHtmlSavedPathBlogCate(string strCate)
        {
            string strCurrentPath = GetProjectName("BlogGather") + "\\";
            if (!Directory.Exists(strCurrentPath))
            {
                Directory.CreateDirectory(strCurrentPath);
            }
            // Example: category "a/b:c" loses '/' to give "ab:c", then ToPathSegment drops ':',
            // which Windows forbids in file names, leaving "abc".
            string strCate2 = ToPathSegment(strCate.Replace("/", ""));
            //判断这种类型的blog是否已经存在，不是删除操作，而是先建立新目录。
            string strCurrentCatePath = strCurrentPath + strCate2 + "\\";
            if (!Directory.Exists(strCurrentCatePath))
            {
                Directory.CreateDirectory(strCurrentCatePath);
            }

            return strCurrentCatePath;
        }

        /// <summary>
        /// Removes every character that Path.GetInvalidFileNameChars lists and then trailing dots
        /// and spaces, which Windows does not keep at the end of a folder name; "x?y. " becomes
        /// "xy".
        /// </summary>
        private static string ToPathSegment(string strName)
        {
            string strSegment = string.Join("", strName.Split(Path.GetInvalidFileNameChars()));
            return strSegment.TrimEnd('.', ' ');
        }

        /// <summary>
        /// Ensures "&lt;project&gt;\&lt;category&gt;\&lt;title&gt;\" exists and returns it; images
        /// and article HTML files of one article go into this folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetHtmlSavedPathBlogUserTitle(string strTitle, string strCate)
        {
            string strCurrentPath = GetProjectName("BlogGather") + "\\";
            if (!Directory.Exists(strCurrentPath))
            {
                Directory.CreateDirectory(strCurrentPath);
            }

            string strCate2 = ToPathSegment(strCate.Replace("/", ""));
            //判断这种类型的blog是否已经存在，不是删除操作，而是先建立新目录。
            string strCurrentCatePath = strCurrentPath + strCate2 + "\\";
            if (!Directory.Exists(strCurrentCatePath))
            {
                Directory.CreateDirectory(strCurrentCatePath);
            }

            // The title loses path- and file-invalid characters, '/', '(' and ')' before
            // ToPathSegment trims it; a title that ends up empty makes the returned path the
            // category folder plus "\".
            string strTitle3 = RemoveFileNameInvalidChar.RemoveFileNameInvalidChars(RemoveFileNameInvalidChar.RemovePathInvalidChars(strTitle));
            strTitle3 = strTitle3.Replace("/", "");
            strTitle3 = strTitle3.Replace("(", "");
            strTitle3 = strTitle3.Replace(")", "");
            strTitle3 = ToPathSegment(strTitle3);
            //判断这篇文章在这个类型中的目录，不是删除操作，而是先建立新目录。
            string strCurrentTitlePath = strCurrentCatePath + strTitle3 + "\\";
            // A failure to create the title folder is swallowed, and the path is returned anyway,
            // so later writes into it can fail.
            try
            {
                if (!Directory.Exists(strCurrentTitlePath))
                {
                    Directory.CreateDirectory(strCurrentTitlePath);
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
            return strCurrentTitlePath;
        }

        /// <summary>
        /// Writes strContent plus a line break as UTF-8 with a byte-order mark, replacing any
        /// existing file. Empty content writes nothing, and any I/O error is swallowed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteHtmlFile(string strContent, string strHtmlFilePatn)
        {
            if (strContent != "")
            {
                //如果存在该文件则删除
                try
                {
                    FileInfo finfo = new FileInfo(strHtmlFilePatn);
                    UTF8Encoding utf8 = new System.Text.UTF8Encoding(true);
                    if (!finfo.Exists)
                    {
                        using (StreamWriter sw = new StreamWriter(strHtmlFilePatn, false, utf8))
                        {
                            sw.WriteLine(strContent);
                            sw.Close();
                        }
                        return;
                    }
                    File.Delete(strHtmlFilePatn);
                    using (StreamWriter sw = new StreamWriter(strHtmlFilePatn, false, utf8))
                    {
                        sw.WriteLine(strContent);
                        sw.Close();
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Builds a list page in which each entry links to "&lt;URL-encoded title&gt;.html", so "a
        /// b" links to "a+b.html", and writes it to strPath through WriteHtmlFile.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateIndexHtml(List<string> lstArcitles, string strPath, bool bSaveToDb, string strCateName)
        {
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            strBuilder.Append("<html>");
            strBuilder.Append("<head>");

            // Only per-category lists (bSaveToDb false) get the leading paragraph with the
            // category name; the summary list built by SetUpStaticWebSite has none.
            if (!bSaveToDb)
            {
                strBuilder.Append("<p>SendPage " + strCateName + "<br/>");
            }
            string strLeftItem;
            string strRightItem;
            foreach (string strTitle in lstArcitles)
            {
                strLeftItem = HttpUtility.UrlEncode(strTitle) + ".html";
                strRightItem = strTitle;
                strBuilder.Append(m_strLinkBegin);
                strBuilder.Append(strLeftItem);
                strBuilder.Append(m_strLinkMiddle);
                strBuilder.Append(strRightItem);
                strBuilder.Append(m_strLinkEnd);
                strBuilder.Append("<br/>");
            }
            strBuilder.Append("</head>");
            strBuilder.Append("</html>");
            WriteHtmlFile(strBuilder.ToString(), strPath);
        }
        /// <summary>
        /// Deletes each category's _0_total.html and the project's _sum_total.html.
        /// GetHtmlSavedPathBlogCate creates the category folders as a side effect, even when they
        /// did not exist.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveStaticWebSite(Dictionary<string, List<string>> dicCate2Arcitle)
        {
            List<string> lstCate = new List<string>();
            foreach (string strCate in dicCate2Arcitle.Keys)
            {
                lstCate.Add(strCate);

                string strCurrentCatePath = GetHtmlSavedPathBlogCate(strCate) + "_0_total.html";
                if (File.Exists(strCurrentCatePath))
                {
                    File.Delete(strCurrentCatePath);
                }
            }

            string strTotalCategoryHtmlPath = GetProjectName("BlogGather") + "_sum_total.html";
            if (File.Exists(strTotalCategoryHtmlPath))
            {
                File.Delete(strTotalCategoryHtmlPath);
            }
        }
        /// <summary>
        /// Writes one list page per category listing its articles, then a summary page listing the
        /// category names. The summary is built from the dictionary's keys in their enumeration
        /// order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetUpStaticWebSite(Dictionary<string, List<string>> dicCate2Arcitle)
        {
            List<string> lstCate = new List<string>();
            foreach (string strCate in dicCate2Arcitle.Keys)
            {
                lstCate.Add(strCate);

                string strCurrentCatePath = GetHtmlSavedPathBlogCate(strCate) + "_0_total.html";
                List<string> lstArticle = dicCate2Arcitle[strCate];
                CreateIndexHtml(lstArticle, strCurrentCatePath, false, strCate);
            }
            string strTotalCategoryHtmlPath = GetProjectName("BlogGather") + "_sum_total.html";
            CreateIndexHtml(lstCate, strTotalCategoryHtmlPath, true, "");
        }

        /// <summary>
        /// Downloads the images of an article into its title folder, rewrites their references in
        /// the page to the local file names, and then writes the final HTML files through
        /// ProduceFinalHtmlFile, even after a cancel or an error in the loop.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void DownloadPic(string strReferenceUrl, string strPageContents, string strTitle,
                                   DoWorkEventArgs e, BackgroundWorker backgroundWorker, string strCate, bool bIsDefaultType = true)
        {
            string localFile = GetHtmlSavedPathBlogUserTitle(strTitle, strCate);

            var web = new WebClient();
            HtmlDocument doc = GetHtmlDocument(strPageContents);
            DocumentWithLinks links = HtmlToText.GetSrcLinks(doc);
            // Counts downloads for the log only; DownLoadPicInternal raises it by reference.
            int nImg = 1;
            string pageCurrentUrlLeftPart = GetUrlLeftPart(strReferenceUrl);
            foreach (string link in links.Links)
            {
                if (string.IsNullOrEmpty(link))
                {
                    continue;
                }
                // Cancellation is checked per link; returning here skips ProduceFinalHtmlFile, so
                // no HTML file is written for this article.
                if (IsTaskCancel(e, backgroundWorker)) return;
                try
                {
                    string ext = Path.GetExtension(link);//获取文件扩展名
                    // Script and style sheet links are skipped, because only their extension
                    // separates them from images here.
                    if (ext == ".js" || ext == ".css")
                    {
                        continue;
                    }
                    // Path.GetExtension keeps a query string, so "a.jpg?x=1" gives ".jpg?x=1";
                    // cutting at '?' leaves ".jpg".
                    int index = ext.IndexOf("?");
                    if (index >= 0)
                    {
                        ext = ext.Substring(0, index);
                    }
                    // A link without an extension is saved as .png.
                    if (ext == "")
                    {
                        ext = ".png";
                    }
                    string strReferer = GetReferer();
                    if (strReferer != "")
                    {
                        web.Headers["Referer"] = strReferer;
                    }
                    // Reaching a link with this fixed prefix ends the whole loop, so later images
                    // of the page are not downloaded.
                    if (link.Contains("http://mmbiz.qpic.cn/mmbiz?"))
                    {
                        break;
                    }
                    string strWebPageUrl = GetNormalizedLink(pageCurrentUrlLeftPart, link);
                    // strPageContents carries the rewritten references forward, so each link's
                    // replacement builds on the previous ones; an exception for one link leaves
                    // the page as it was before that link.
                    strPageContents = DownLoadPicInternal(web, strPageContents, strTitle, link, strWebPageUrl, ext, localFile, ref nImg);
                }
                catch (System.Exception)
                {
                }
            }
            ProduceFinalHtmlFile(strReferenceUrl, localFile, strPageContents, strTitle, strCate, bIsDefaultType);
        }

        /// <summary>
        /// The local file name is the two BloomFilter offsets of the original link written one
        /// after the other, plus the extension. This makes the name depend on the link text only.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual string DownLoadPicInternal(WebClient web, string strPageContents, string strTitle, string strOriginalWebPageUrl,string strWebPageUrl, string strExt,string strLocalFile,ref int nImg)
        {
            int[] arrOffsets = m_bf.getOffset(strOriginalWebPageUrl);
            // Replaces every occurrence of the original link in the page with the bare local file
            // name; this is done even when the file already exists, so pages of a rerun still
            // point at the local copy.
            strPageContents = strPageContents.Replace(strOriginalWebPageUrl, arrOffsets[0].ToString() + arrOffsets[1].ToString() + strExt);        
            string localWholeFileName = Path.Combine(strLocalFile, arrOffsets[0].ToString() + arrOffsets[1].ToString() + strExt);
            // An existing file is not downloaded again and nImg is not raised.
            if (File.Exists(localWholeFileName))
            {
                return strPageContents;
            }
            PrintLog("开始下载： " + strTitle + ", nImg=" + nImg.ToString() + "链接：");
            // The normalized URL is URL-decoded before WebClient.DownloadFile, which throws on
            // failure; DownloadPic catches that per link.
            strWebPageUrl = HttpUtility.UrlDecode(strWebPageUrl);
            web.DownloadFile(strWebPageUrl, localWholeFileName);
            PrintLog("下载完成： " + strTitle + ", nImg=" + nImg.ToString() + "链接：");
            // Waits 300 ms after each real download; skipped files cost no wait.
            Thread.Sleep(300);
            nImg++;
            return strPageContents;
        }

        /// <summary>
        /// Writes three files into the title folder: _0_total.html (link back to the category list,
        /// title, content and the optional source footer), _0_directory.html (the content wrapped
        /// in a full page with a stylesheet) and _1_directory.html, which redirects to
        /// _0_directory.html.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void ProduceFinalHtmlFile(string strCurrentPageUrl, string strLocalFile, string strPageContents, string strTitle, string strCate, bool bIsDefaultType)
        {
            // For URLs with this fixed prefix, the first img tag found in the URL text and the
            // text from the prefix to the next '>' are joined into an img fragment, which then
            // takes the URL's place in the footer.
            if (strCurrentPageUrl.Contains("http://mp.weixin.qq.com/cgi-bin/newcommentreply"))
            {
                string strUrlPattern3 = @"<img.*?>";
                MatchCollection mc5 = Regex.Matches(strCurrentPageUrl, strUrlPattern3, RegexOptions.Singleline);
                if (mc5.Count > 0)
                {
                    strUrlPattern3 = mc5[0].Groups[0].Value;
                    strUrlPattern3 = strUrlPattern3.Replace("http://mp.weixin.qq.com/cgi-bin/newcommentreply", "");
                    strUrlPattern3 = strUrlPattern3.Replace("&quot;", "");
                    strUrlPattern3 = strUrlPattern3.TrimStart().TrimEnd();
                }
                string strUrlPattern4 = @"http://mp.weixin.qq.com/cgi-bin/newcommentreply[\w\W]*?>";
                MatchCollection mc6 = Regex.Matches(strCurrentPageUrl, strUrlPattern4, RegexOptions.Singleline);
                if (mc6.Count > 0)
                {
                    strUrlPattern4 = mc6[0].Groups[0].Value;
                    strUrlPattern4 = strUrlPattern4.Replace("&quot;>", "");
                    strUrlPattern4 = strUrlPattern4.TrimStart().TrimEnd();
                }
                strCurrentPageUrl = "<img " + strUrlPattern3 + " src=\"" + strUrlPattern4;
            }

            // Computed once and appended to both the _0_total.html and the _0_directory.html
            // content.
            string strVip = !m_bVip ? "<div><p>本网文章网址是：" + strCurrentPageUrl + "</p></div>" : "";
            string strContentAll = "";
            // A <title> is prepended only when the content has none; the original title text is
            // used here, before it is shortened below.
            if (!strPageContents.Contains("<title>"))
            {
                strContentAll = "<title>" + strTitle + "</title>" + strPageContents;
            }
            else
            {
                strContentAll = strPageContents;
            }
            strContentAll = "<p><a href=\"http://www.site.example/d/file/ywz/blog_cate/" + strCate + "/_0_total.html\">返回分类首页</a></p><p>" + strTitle + "</p>" + strContentAll;
            strContentAll += strVip;

            // WriteAllText replaces any existing file; unlike WriteHtmlFile, errors here propagate
            // to the caller.
            System.IO.File.WriteAllText(Path.Combine(strLocalFile, "_0_total.html"), strContentAll, System.Text.Encoding.UTF8);

            // Byte counts use the system default encoding. The budget is 248 minus the folder path
            // length minus the 13 characters of "_0_total.html": with a 100-byte folder path it is
            // 135, and a 200-byte title is cut to its first 134 bytes.
            byte[] byt = System.Text.Encoding.Default.GetBytes(strTitle);
            int count = System.Text.Encoding.Default.GetByteCount(strLocalFile);
            int nNewLen = 248 - count - "_0_total.html".Length;
            if (nNewLen > 0 && byt.Length >= nNewLen)
            {
                strTitle = System.Text.Encoding.Default.GetString(byt, 0, nNewLen - 1);
            }

            //跟据标题去除多余的标点符号
            strTitle = strTitle.Replace("\\", "").Replace("/", "").Replace(":", "").Replace("*", "").Replace("?", "").Replace("\"", "").Replace("&lt", "").Replace("&gt", "").Replace("：", "");
            strTitle = Regex.Replace(strTitle, @"\s", "");
            strTitle = Regex.Replace(strTitle, @"　", "");

            // The shortened, punctuation-free title is used only for the <title> of
            // _0_directory.html and for the log line.
            if (!strPageContents.Contains("<title>"))
            {
                strPageContents = "<title>" + strTitle + "</title>" + strPageContents;
            }
            strPageContents += strVip;
            //加入CSS样式到directory.html
            strPageContents = "<html><head><meta charset=\"utf-8\"> <link rel=\"stylesheet\" type=\"text/css\" href=\"http://www.site.example/css/index.css\" /> </head><body>" + strPageContents + "</body></html>";
            System.IO.File.WriteAllText(Path.Combine(strLocalFile, "_0_directory.html"), strPageContents, System.Text.Encoding.UTF8);
            
            // A one-line script page that sends the browser on to _0_directory.html.
            System.IO.File.WriteAllText(Path.Combine(strLocalFile, "_1_directory.html"), "<script language=\"javascript\">window.location=\"_0_directory.html\"</script>", System.Text.Encoding.UTF8);

            PrintLog("保存文件： " + strTitle + " 完成。");
        }
        /// <summary>
        /// Resolves a possibly relative link against the page folder through
        /// UrlExtensions.NormalizeUrl; subclasses can override this or GetNormalizedLink to change
        /// link handling for SaveUrlToDB and DownloadPic.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual string NormalizeLink(string strPageCurrentUrlLeftPart, string strWebPageUrl)
        {
            return UrlExtensions.NormalizeUrl(strWebPageUrl, strPageCurrentUrlLeftPart);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual string GetNormalizedLink(string strPageCurrentUrlLeftPart, string strWebPageUrl)
        {
            return NormalizeLink(strPageCurrentUrlLeftPart, strWebPageUrl);
        }

        /// <summary>
        /// Sends one article result (title, category, content) to the report delegate; a null title
        /// or empty strings pass through unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void AddRecord(string strTitle, string strCate, string strContent)
        {
            DelegatePara para = new DelegatePara();
            para.strTitle = strTitle;
            para.strCate = strCate;
            para.strContent = strContent;
            delegateReport.Refresh(para);
        }

        /// <summary>
        /// Every log line goes through delegateTask, so the instance needs the constructor that
        /// receives the delegates before any logging path runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void PrintLog(string strLog)
        {
            DelegatePara para = new DelegatePara();
            para.strLog = strLog;
            delegateTask.Refresh(para);
        }

        /// <summary>
        /// Sends the same not-VIP flag that ProcessPageResult sends inline when it stops at page 2
        /// or later.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void ReportNotVip()
        {
            DelegatePara para = new DelegatePara();
            para.nIsAdsComment = 1;
            delegateTask.Refresh(para);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetWebBrowser(ExtendedWebBrowser ewb)
        {
            m_ewb = ewb;
        }

        /// <summary>
        /// Stores the caller's dictionary itself, so later changes to it are seen by the page
        /// download helpers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCookieDic(Dictionary<string, SiteLoginCookieInfo> dicSite2Cookie)
        {
            m_dicSite2Cookie = dicSite2Cookie;
        }
        #endregion

        #region 采集流程基础函数(启动器)
        /// <summary>
        /// Sets up collections and helpers only: the delegates, the worker and the advertisement
        /// text stay unset, lstCate stays empty and no database query runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlogGatherBase()
        {
            m_dicSite2Cookie = new Dictionary<string, SiteLoginCookieInfo>();
            m_bf = new BloomFilter(10485760);
            m_wd = new WebDownloader();
            m_strWholeDbName = "";
            m_strSiteName = "";
            m_strTaskName = "";
            m_strNetService = "";
            lstCate = new List<string>();
            m_bllAU_LayerNode = new JALVORIA.BLL.AU_LayerNode();
            m_queueCheckUrls = new Queue<string>();
        }

        public static string m_strWeixinCode = "";
        /// <summary>
        /// Main constructor: keeps the delegates and worker and reads the database named by
        /// strWholeDbName, so that database must already be reachable here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlogGatherBase(string strWholeDbName, string strSiteName, string strNetService,
                              TaskDelegate logInfoDelegate, TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment)
        {
            m_dicSite2Cookie = new Dictionary<string, SiteLoginCookieInfo>();
            m_bf = new BloomFilter(10485760);
            m_wd = new WebDownloader();
            m_strWholeDbName = strWholeDbName;
            m_strSiteName = strSiteName;
            m_strNetService = strNetService;
            delegateTask = logInfoDelegate;
            delegateReport = tdReport;
            myTask = backgroundWorker;
            m_strAdsComment = strAdsComment;
            m_strTaskName = "";
            m_nPageIndex = 0;
            lstCate = new List<string>();
            // Markers that GetCate looks for in category text, tried in this order.
            lstCate.Add("children_literature");
            lstCate.Add("comments_advice");
            lstCate.Add("sudden_amusement");
            lstCate.Add("twilogy_of_poetry");
            lstCate.Add("accidental_encounter");
            lstCate.Add("emotional_literature");
            lstCate.Add("work_aspiration");
            m_bllAU_LayerNode = new JALVORIA.BLL.AU_LayerNode();
            m_queueCheckUrls = new Queue<string>();

            // When the top row has a positive AU_LayerNodeID, m_bHaveAdsCommemt is set true; no
            // path here sets it false.
            DataSet ds = m_bllAU_LayerNode.GetListTop1(m_strWholeDbName, "");
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    int nLayerNodeID = (int)(ds.Tables[0].Rows[0]["AU_LayerNodeID"]);
                    if (nLayerNodeID > 0)
                    {
                        m_bHaveAdsCommemt = true;
                    }
                }
            }

            // Counts the existing layer-2 rows so the article numbering in the log continues from
            // the stored total.
            m_nArticlesCount = GetCurrentArticlesCount(m_strWholeDbName);
        }

        /// <summary>
        /// Called once before each queued page in GatherNextPage; subclasses use it to pace
        /// requests, and the base version does not wait.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void ShortSleep()
        {

        }

        public static Dictionary<string, int> m_dicPicUrl2FailedTimes = new Dictionary<string, int>();
        /// <summary>
        /// Hook applied to the article body after StripJs; the base returns the text unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        virtual protected string ProcessCodeEmbeded(String content)
        {
            return content;
        }

        /// <summary>
        /// ProcessPageResult passes the page URL, not its HTML, so a page counts as an article page
        /// when its URL matches the filter rule anywhere.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool IsFinalPage(string sHtml, string sPattern)
        {
            bool bRet = false;
            MatchCollection mc = Regex.Matches(sHtml.ToString(), sPattern, RegexOptions.Singleline);
            if (mc.Count > 0)
            {
                bRet = true;
            }
            return bRet;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string StripJs(string strHtml)
        {
            try
            {
                // Script blocks are removed before the general tag pass; otherwise only their tags
                // would go and the script text would stay in the output.
                string strOutput = strHtml;
                //从文件中去除JavaScript
                strOutput = System.Text.RegularExpressions.Regex.Replace(strOutput, @"<script[\w\W]*?</script>", "",
                                                                         System.Text.RegularExpressions.RegexOptions.
                                                                             IgnoreCase);
                //从文件中去除html格式 
                strOutput = System.Text.RegularExpressions.Regex.Replace(strOutput, @"<[^>]*>", "",
                                                                         System.Text.RegularExpressions.RegexOptions.
                                                                             IgnoreCase);
                //去除marquee标签
                strOutput = System.Text.RegularExpressions.Regex.Replace(strOutput, @"</?marquee[^>]*>", string.Empty,
                                                                         RegexOptions.IgnoreCase);
                //返回去除js块的内容 
                return strOutput;
            }
            catch
            {
                return strHtml;
            }
        }

        /// <summary>
        /// Runs an external Ruby script on htmlText and returns the part of its output between two
        /// "==" markers. Ruby must be on the PATH, and conversion\WeChat.rb must exist under the
        /// program folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetContent(string htmlText,string strKeyWords)
        {
            string retFilterText = "";
            try
            {
                string strDir = Application.StartupPath;
                FileStream fs=new FileStream(Application.StartupPath+"\\conversion\\WeChat.rb",FileMode.Open);
                StreamReader sr = new StreamReader(fs);
                string strFileContent = sr.ReadToEnd();
                sr.Close();
                fs.Close();
                // Backslashes and braces are escaped so the text stays inside the script's %q{...}
                // literal; the escaped text replaces the fixed placeholder in the template, and
                // the result is written to a separate copy of the script.
                string strSafeText = (htmlText ?? "").Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}");
                strFileContent = strFileContent.Replace("SOURCE_CONTENT=%q{bbb}","SOURCE_CONTENT=%q{"+strSafeText+"}");
                File.WriteAllText( Application.StartupPath+"\\conversion\\WeChatDup.rb",strFileContent,Encoding.UTF8);
                // 设置要执行的程序和参数  
                var startInfo = new ProcessStartInfo();
                startInfo.FileName = "ruby.exe"; 
                // ruby runs the script from the program's folder, given as its argument.
                startInfo.Arguments = @"conversion\WeChatDup.rb";
                // The working directory is the program folder, so the relative script path in
                // Arguments resolves there.
                startInfo.WorkingDirectory = strDir;
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardInput = true;
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
                startInfo.CreateNoWindow = true;
                // 创建进程对象  

                var process = new Process();
                process.StartInfo = startInfo; 
                // 启动进程  
                process.Start();
                // Closing standard input tells the script no input will come, so it cannot wait on
                // it.
                process.StandardInput.Close();
                process.StandardInput.Dispose();
                // 从标准输出中找回上述代码的输出结果  
                retFilterText = process.StandardOutput.ReadToEnd();

                // The result starts 6 characters after the first "==" (the marker plus 4 more) and
                // ends at the next "==": output "A==----text==B" gives "text".
                var nIndex = retFilterText.IndexOf("==");
                var outContent = retFilterText.Substring(nIndex + 6, retFilterText.Length - nIndex - 6);
                var nIndex2 = outContent.IndexOf("==");
                retFilterText = outContent.Substring(0, nIndex2);
                process.Close();
                return retFilterText;
            }
            catch (Exception e)
            {
                e.ToString();
                // On any exception the method returns what retFilterText held at that moment: ""
                // before the output was read, or the whole raw output after it.
                return retFilterText;
            }
           
        }

        // 保存最终内容到数据库
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual string SaveFinalPageContent(string strCateCss, string strDateCss, string strContentCss, string strCurrentPageUrl,
                                                              string strSource, ref string strCate, ref string strContent)
        {

            string strContentAll = "";
            // Builds a title, the cleaned body, the category and the date from one article page,
            // then stores them in the row for strCurrentPageUrl. The returned string is the stored
            // title or an empty string.
            HtmlDocument doc = GetHtmlDocument(strSource);
            if (doc == null)
            {
                return "文档中节点为空";
            }


            string strTitle = "";
            // All <title> elements are joined with spaces; a page without one gives an empty
            // title.
            HtmlNodeCollection hc = doc.DocumentNode.SelectNodes("//title");
            if (!Object.Equals(hc,null))
            {
                strTitle = string.Join(" ", hc.Select(p => p.InnerText).ToArray()).Trim();
            }
            // Whitespace, full-width spaces and '/' are removed, so the title can be used as a
            // folder name.
            strTitle = Regex.Replace(strTitle, @"\s", "");
            strTitle = Regex.Replace(strTitle, @"　", "");
            strTitle = Regex.Replace(strTitle, @"/", "");
            strTitle = RemoveFileNameInvalidChar.RemoveFileNameInvalidChars( RemoveFileNameInvalidChar.RemovePathInvalidChars(strTitle));
            // An empty title becomes a 32-character hex GUID, and any title is then cut to 35
            // characters.
            if (strTitle == "")
            {
                strTitle = Guid.NewGuid().ToString().Replace("-", "");
            }
            if (strTitle.Length > 35)
            {
                strTitle = strTitle.Substring(0, 35);
            }
            // Only the first node matching the body selector is used. When nothing matches, the
            // body stays empty and the update step stores its placeholder text instead.
            IEnumerable<HtmlNode> node = doc.DocumentNode.QuerySelectorAll(strContentCss);
            // 获取目标div元素的外部HTML代码
            if (node.Count() > 0)
            {
                strContentAll = node.ToArray()[0].OuterHtml;
                string strBegin = GetMainContentBegin();
                string strEnd = GetMainContentEnd();
                // The narrower Begin...End match replaces the body only when it finds something;
                // otherwise the whole node's HTML is kept.
                if (strBegin != "" && strEnd != "")
                {
                    string strPattern = strBegin + @"[\w\W]*?" + strEnd;
                    Match m = Regex.Match(strContentAll, strPattern, RegexOptions.Singleline);
                    string strNewContent = m.Groups[0].ToString();
                    if (strNewContent != "")
                    {
                        strContentAll = strNewContent;
                    }
                }

                // StripJs removes the tags, so the body that is stored and reported is plain text.
                strContentAll = StripJs(strContentAll);
                strContentAll = ProcessCodeEmbeded(strContentAll);
            }
            // The category and the date fall back to "未分类" and the default DateTime when their
            // selectors find nothing usable.
            string strCategory = GetCategoryContent(doc, strCateCss);
            strCate = strCategory;
            DateTime dt = GetDateContent(doc, strDateCss);
            strContent = strContentAll;
            // With this setting, the ref strContent gets only the "<script" replacement, while
            // strContentAll, which is stored, gets both the opening and the closing replacement.
            if (Config.setting.bIsAutoParseJs)
            {
                strContent = strContent.Replace("<script", "<!--");
                strContentAll = strContent.Replace("</script>", "-->");
            }
            // The database row is looked up by the exact page URL; when no row exists, nothing is
            // saved and "" is returned, which ProcessPageResult does not count as an article.
            return UpdateLayerNodeToSaveFinalPageContent(strCurrentPageUrl, strContentAll, strCategory, dt,
                                                                   strTitle);
        }
        #endregion 采集流程基础函数

        /// <summary>
        /// Looks up the stored title for a URL; single quotes are doubled so the URL fits the SQL
        /// string literal. It returns "" when no row matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetBlogTitleByUrl(string strUrl)
        {
            string strTitle = "";
            DataSet ds = m_bllAU_LayerNode.GetList(m_strWholeDbName, " AU_UrlAddress='" + strUrl.Replace("'", "''") + "'");
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    int nLayerNodeID = Convert.ToInt32(ds.Tables[0].Rows[0]["AU_LayerNodeID"].ToString());
                    JALVORIA.Model.AU_LayerNode model = m_bllAU_LayerNode.GetModel(m_strWholeDbName, nLayerNodeID);
                    strTitle = model.AU_UrlTitle;
                }
            }
            return strTitle;
        }

        #region "普通http网页采集，暂时保留备查"
        /// <summary>
        /// Plain GET through the shared downloader with the given encoding, referer and cookie
        /// string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string NoLoginGetHtml(Encoding ec, string strWebPageUrl, string strReferer, string strCookie)
        {
            return m_wd.NoLoginGetHtml(ec, strWebPageUrl, strReferer, strCookie);
        }
        #endregion
        #region "通用窗口控制线程采集流程"
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GatherNextPage(DoWorkEventArgs e)
        {
            // One page a pass: the loop, not a call per page, takes the pages one after another,
            // so the stack does not grow with the number of pages.
            do
            {
                m_bNextPage = false;
                ShortSleep();
                // A null result leaves m_bNextPage false, so an empty queue ends the loop.
                PageResult result = m_wd.ProcessQueue(GetBlogEncoding());
                if (result != null)
                {
                    ProcessPageResult(result.strVisitUrl, result.strPageContent, result.strDate, e);

                }
            }
            while (m_bNextPage);
        }

        /// <summary>
        /// Runs a full crawl from a listing page. Odd runs of the shared counter start at page 1;
        /// even runs resume one page before the saved index.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GatherBlog(DoWorkEventArgs e)
        {
            m_strTaskName = GetTaskName();
            // A fresh downloader gives each run an empty page queue.
            m_wd = new WebDownloader();
            m_wd.SetWebBrowser(m_ewb);
            
            m_queueCheckUrls.Clear();

            m_nDownWay++;

            // Example: the first run (counter 1) starts at page 1. On the second run (counter 2),
            // a saved index of 0 becomes 1, 5 becomes 4, and 1 stays 1.
            if (m_nDownWay % 2 == 0)
            {
                if (m_nPageIndex < 1)
                {
                    m_nPageIndex = 1;
                }
                else if (m_nPageIndex > 1)
                {
                    m_nPageIndex--;
                }
                GatherInitFirstUrls(m_nPageIndex);
            }
            else
            {
                m_nPageIndex = 1;
                GatherInitFirstUrls(1);
            }
            GatherNextPage(e);
        }

        /// <summary>
        /// Crawls a single article whose URL the caller must have put in e.Result before the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GatherOneBlog(DoWorkEventArgs e)
        {
            string Url = (string)e.Result;
            // Forces every page of this run, including the seed URL, down the article branch of
            // ProcessPageResult.
            m_bHaveOneLink = true;
            m_strTaskName = GetTaskName();
            m_wd = new WebDownloader();
            m_wd.SetWebBrowser(m_ewb);
            GatherInitFirstOneUrls((string)e.Result);

            GatherNextPage(e);
        }
        /// <summary>
        /// Queues one URL with the subclass referer and an empty cookie.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void GatherInitFirstOneUrls(string strUrl)
        {
            m_wd.AddUrlQueue(strUrl, GetReferer(), "");
        }
        /// <summary>
        /// Handles one downloaded page and sets m_bNextPage when the loop in GatherNextPage should
        /// take another page. A cancel, a non-VIP stop or running out of retries leaves it false
        /// and ends the run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessPageResult(string strCurrentPageUrl, string strPageContents, string strDate, DoWorkEventArgs e)
        {
            // Checks myTask directly, so this needs the constructor that receives a worker.
            if (myTask.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            // Listing pages harvest links; article pages are saved. The branch is decided by
            // whether the page URL matches this rule, unless m_bHaveOneLink forces the article
            // branch.
            string strFilterRule = GetUrlFilterRule();

            //是否到达正文节点判断
            if (!IsFinalPage(strCurrentPageUrl, strFilterRule) && !m_bHaveOneLink)
            {
                // Without VIP, any listing page after page 1 stops the run and sends the not-VIP
                // flag to the log delegate.
                if (m_nPageIndex > 1 && !m_bVip)
                {
                    e.Cancel = true;
                    if (!m_bVip)
                    {
                        DelegatePara logrefresh = new DelegatePara();
                        logrefresh.nIsAdsComment = 1;
                        delegateTask.Refresh(logrefresh);
                        
                    }
                    return;
                }

                bool bRet = SaveUrlToDB(strCurrentPageUrl, strPageContents, strDate, e);
                // False means the page had new links: the page index moves on and the loop
                // continues with the queue, which now holds those links.
                if (!bRet)
                {
                    m_nPageIndex++;
                    m_bNextPage = true;
                    return;
                }

                // A page with no new links still continues while retries remain; with m_nTryTimes
                // at 1, the first such page goes on and the second ends the run.
                if (m_nTryTimes > 0)
                {
                    m_nTryTimes--;
                    m_bNextPage = true;
                    return;
                }
            }
            else
            {
                // An empty page body is logged as already present, using the title stored for its
                // URL.
                if (strPageContents != "")
                {
                    string strCate = "";
                    string strContent = "";
                    string strResult = SaveFinalPageContent(GetCategoryCss(), GetDateCss(), GetMainContentCss(),
                                                                strCurrentPageUrl, strPageContents, ref strCate,
                                                                ref strContent);
                    // Only a non-empty result, which is the stored title, raises the article
                    // counter.
                    if (strResult != "")
                    {
                        m_nArticlesCount++;
                        PrintLog(m_nArticlesCount.ToString() + ") " + strResult);
                    }
                    // The record is sent even when the result is empty, so the report also lists
                    // pages with no matching row.
                    AddRecord(strResult, strCate, strContent);
                }
                else
                {
                    string strTitle = GetBlogTitleByUrl(strCurrentPageUrl);
                    PrintLog("[已存在] " + strTitle + " 这是本源网站内部链接，并且保证子目录下内容已经存在。");
                }
     
                // The article branch continues whatever happened above, so the run goes on until
                // the queue is empty, a cancel comes, or the listing branch stops it.
                m_bNextPage = true;
            }
        }

        // 保存最终内容到数据库
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual string UpdateLayerNodeToSaveFinalPageContent(string strCurrentPageUrl, string strContentAll,
                                                              string strCategory, DateTime dt, string strTitle)
        {
            // Stores the article in the row whose AU_UrlAddress equals the page URL, marks it
            // visited, and returns its AU_UrlTitle, or "" when there is no such row.
            if (string.IsNullOrEmpty(strContentAll))
            {
                strContentAll = "无正文";
            }
            string strUrlTitle = "";
            // Single quotes are doubled so the URL fits inside the SQL string literal.
            DataSet ds = m_bllAU_LayerNode.GetList(m_strWholeDbName, " AU_UrlAddress='" + strCurrentPageUrl.Replace("'", "''") + "'");
            // Certain characters are replaced or removed before the text is stored.
            strContentAll = strContentAll.Replace("\x1D4C", "(数字4c)");
            strContentAll = strContentAll.Replace("\x1D48", "(数字4c)");
            strContentAll = Microsoft.VisualBasic.Strings.Replace(strContentAll, "\x1d4c", "", 1, -1, CompareMethod.Text);
      
            // Only the first matching row is updated.
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    int nLayerNodeID = Convert.ToInt32(ds.Tables[0].Rows[0]["AU_LayerNodeID"].ToString());
                    JALVORIA.Model.AU_LayerNode model = m_bllAU_LayerNode.GetModel(m_strWholeDbName, nLayerNodeID);
                    model.AU_UrlContent = strContentAll;
                    model.AU_IsVisit = 1;
                    string strSubtring = Regex.Replace(strCategory, @"\s", "");
                    strSubtring = Regex.Replace(strSubtring, @"　", "");
                    strSubtring = Regex.Replace(strSubtring, @"/", "");
                    // The category is stored without whitespace, full-width spaces or '/',
                    // matching how titles are cleaned.
                    model.AU_ReserveNStr1 = strSubtring;
                    model.AU_ReserveDateTime1 = dt;
                    m_bllAU_LayerNode.Update(m_strWholeDbName, model);

                    strUrlTitle = model.AU_UrlTitle;
                }
            }

            return strUrlTitle;
        }
        /// <summary>
        /// Returns AU_TaskName of the top row, or "" when the table returns no row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetTaskName()
        {
            string strTaskName = "";
            DataSet ds = m_bllAU_LayerNode.GetListTop1(m_strWholeDbName, "");
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    strTaskName = ds.Tables[0].Rows[0]["AU_TaskName"].ToString();
                }
            }
            return strTaskName;
        }
        /// <summary>
        /// Counts layer-2 rows, the level at which SaveUrlToDB stores article links; the query
        /// result must contain at least one table.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected int GetCurrentArticlesCount(string strCurrentDbName)
        {
            DataSet ds = m_bllAU_LayerNode.GetList(strCurrentDbName, " AU_UrlLayer=2");
            return ds.Tables[0].Rows.Count;
        }
        /// <summary>
        /// Returns true when the URL still needs an article fetch and false when it is already
        /// done. On false, strTitle is set to the stored title; on true for a new row, it holds the
        /// cleaned link text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool AddLayerNodeToSaveUrlToDB(string strDbName, string strUrl, ref string strTitle)
        {
            int[] arrOffsets = m_bf.getOffset(strUrl);
            // Duplicates are found by the two BloomFilter offsets of the URL rather than by
            // comparing the URL text.
            DataSet ds = m_bllAU_LayerNode.GetList(strDbName, " AU_RemoveSameOffset1=" + arrOffsets[0] + " and AU_RemoveSameOffset2=" + arrOffsets[1] + " ");
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    int nIsVisit = Convert.ToInt32(ds.Tables[0].Rows[0]["AU_IsVisit"].ToString());
                    if (nIsVisit > 0)
                    {
                        strTitle = ds.Tables[0].Rows[0]["AU_UrlTitle"].ToString();
                        return false;
                    }
                    // An existing row that has not been visited returns true and leaves strTitle
                    // as passed in.
                    return true;
                }
            }

            JALVORIA.Model.AU_LayerNode model = new JALVORIA.Model.AU_LayerNode();
            model.AU_ParentLayerNodeID = -1;
            // The new row's id comes from GetMaxId.
            model.AU_LayerNodeID = m_bllAU_LayerNode.GetMaxId(strDbName);
            model.AU_UrlLayer = 2;
            model.AU_UrlAddress = strUrl;
            // The link text is rendered to plain text first, then cleaned the same way
            // SaveFinalPageContent cleans titles.
            strTitle = StripHTML2(strTitle);
            string strTitle3 = "";
            if (!string.IsNullOrEmpty(strTitle))
            {
                strTitle3 = Regex.Replace(strTitle, @"\s", "");
                strTitle3 = Regex.Replace(strTitle3, @"　", "");
                strTitle3 = Regex.Replace(strTitle3, @"/", "");
                strTitle3 = RemoveFileNameInvalidChar.RemoveFileNameInvalidChars(RemoveFileNameInvalidChar.RemovePathInvalidChars(strTitle3));
            }
            
            // An empty title becomes a GUID, and AU_ReserveInt7 = 1 marks the title as generated.
            if (strTitle3 == "")
            {
                strTitle3 = Guid.NewGuid().ToString().Replace(@"-", "");
                model.AU_ReserveInt7 = 1;
            }
           
            if (strTitle3.Length > 35)
            {
                strTitle3 = strTitle3.Substring(0, 35);
            }
            // A title already in the table gets a GUID appended and the generated flag, then is
            // cut again to 35 characters: a 10-character title plus 32 GUID characters is cut from
            // 42 to 35.
            ds = m_bllAU_LayerNode.GetList(strDbName, " AU_UrlTitle='" + strTitle3.Replace("'", "''") + "' ");
            string classname = this.GetType().Name;
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // For this one subclass, checked by type name, a repeated title adds no row
                    // and reports the link as done.
                    if (classname == "HuXiuSpliter")
                    {
                        return false;
                    }
                    strTitle3 += System.Guid.NewGuid().ToString().Replace(@"-", "");

                    model.AU_ReserveInt7 = 1;
                    if (strTitle3.Length > 35)
                    {
                        strTitle3 = strTitle3.Substring(0, 35);
                    }
                }
            }
            model.AU_UrlTitle = strTitle3;
            model.AU_UrlContent = "";
            model.AU_IsVisit = 0;
            model.AU_RemoveSameOffset1 = arrOffsets[0];
            model.AU_RemoveSameOffset2 = arrOffsets[1];
            // The new row starts unvisited with empty content, so SaveFinalPageContent fills it
            // later when the article page arrives.
            model.AU_LastUpdateDate = DateTime.Now.Date;
            m_bllAU_LayerNode.Add(strDbName, model);
            return true;
        }
 
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected HtmlDocument GetHtmlDocument(string strWebPageContents)
        {
            // Parses with nested-tag fixing and auto-closing at the end, so unbalanced markup
            // still gives a usable tree; a new document is returned for every call.
            var htmlDoc = new HtmlDocument
            {
                OptionAddDebuggingAttributes = false,
                OptionAutoCloseOnEnd = true,
                OptionFixNestedTags = true,
                OptionReadEncoding = true
            };
            htmlDoc.LoadHtml(strWebPageContents);

            return htmlDoc;
        }

        //获取网页编码为gb2312的网页字符串
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetPageDefaultGB2312(string strUrl)
        {
            // With neither of the two fixed account keys present, the page is fetched without a
            // cookie. Otherwise the first key's cookie is used, and the second key's only when the
            // first is absent.
            if (!m_dicSite2Cookie.Keys.Contains("user01@example") && !m_dicSite2Cookie.Keys.Contains("user02@example"))
            {
                WebDownloader wd = new WebDownloader();
                string strHtmlByPath = wd.GetPageByHttpWebRequest(strUrl, Encoding.GetEncoding("gb2312"), GetReferer(), "");
                return strHtmlByPath;
            }
            if (m_dicSite2Cookie.Keys.Contains("user01@example"))
            {
                SiteLoginCookieInfo model = m_dicSite2Cookie["user01@example"];
                WebDownloader wd = new WebDownloader();
                string strHtmlByPath = wd.GetPageByHttpWebRequest(strUrl, Encoding.GetEncoding("gb2312"), GetReferer(), model.strCookie);
                return strHtmlByPath;
            }
            SiteLoginCookieInfo model01 = m_dicSite2Cookie["user02@example"];
            WebDownloader wd01 = new WebDownloader();
            string strHtmlByPath01 = wd01.GetPageByHttpWebRequest(strUrl, Encoding.GetEncoding("gb2312"), GetReferer(),model01.strCookie);
            return strHtmlByPath01;
        }
        //获取网页编码为utf8的网页字符串
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetPageDefaultUTF8(string strUrl)
        {
            // With none of the three fixed account keys present, the shared m_wd fetches without a
            // cookie. Otherwise the first present key in order provides the cookie and a fresh
            // WebDownloader fetches the page.
            if (!m_dicSite2Cookie.Keys.Contains("user01@example") && !m_dicSite2Cookie.Keys.Contains("user02@example") && !m_dicSite2Cookie.Keys.Contains("user03@example"))
            {
                string strHtmlByPath = m_wd.GetPageByHttpWebRequest(strUrl, Encoding.UTF8, GetReferer(), "");
                return strHtmlByPath;
            }
            if (m_dicSite2Cookie.Keys.Contains("user01@example"))
            {
                SiteLoginCookieInfo model = m_dicSite2Cookie["user01@example"];
                WebDownloader wd = new WebDownloader();
                string strHtmlByPath = wd.GetPageByHttpWebRequest(strUrl, Encoding.UTF8, GetReferer(),model.strCookie);
                return strHtmlByPath;
            }
            if (m_dicSite2Cookie.Keys.Contains("user02@example"))
            {
                SiteLoginCookieInfo model = m_dicSite2Cookie["user02@example"];
                WebDownloader wd = new WebDownloader();
                string strHtmlByPath = wd.GetPageByHttpWebRequest(strUrl, Encoding.UTF8, GetReferer(),model.strCookie);
                return strHtmlByPath;
            }
            SiteLoginCookieInfo model01 = m_dicSite2Cookie["user03@example"];
            WebDownloader wd01 = new WebDownloader();
            string strHtmlByPath01 = wd01.GetPageByHttpWebRequest(strUrl, Encoding.UTF8, GetReferer(), model01.strCookie);
            return strHtmlByPath01;
        }
        #endregion
    }
}
