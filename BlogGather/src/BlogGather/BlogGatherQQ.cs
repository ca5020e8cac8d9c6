/*
 * Gathers a signed-in user's space posts into the task database. GatherInitFirstUrls copies the
 * g_tk value and cookie from m_dicSite2Cookie and queues the first feed page. SaveUrlToDB then
 * parses each returned JSONP list, queues the next feed page built by GetFinalCommentURL, and
 * queues one detail address for each post. m_nGtk, m_strLinkUrl, m_nLastLoopCount and
 * m_nDzCount_QQ are shared across these calls, so GatherInitFirstUrls must run before any page is
 * saved. DownloadPic later rewrites saved pages to use local picture copies, and GetTitle fetches
 * the space page to name the archive.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;
using AU_HTML2TXT.BLL;
using System.Windows.Forms;
using FormDelegate;
using wojilu;
using System.Data;
using System.Net;
using System.IO;
using Fizzler;
using HtmlAgilityPack;
using Fizzler.Systems.HtmlAgilityPack;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Runtime.CompilerServices;
using System.Web;
using mshtml;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Microsoft.VisualBasic;

namespace BlogGather
{
    public class BlogGatherQQ : BlogGatherBase
    {
        /// <summary>
        /// Counts posts that SaveUrlToDB found already recorded; once it reaches 50, the paging
        /// offset is rebuilt from the database count and the counter restarts at zero.
        /// </summary>
        int m_nDzCount_QQ;

        /// <summary>
        /// Token copied from the cookie info and appended as g_tk to every feed and detail address,
        /// so it must be set by GatherInitFirstUrls or GetTitle before any address is built.
        /// </summary>
        int m_nGtk;
        string m_strLinkUrlPost;
        /// <summary>
        /// Filled into the lloinkk parameter both by GetFinalCommentURL and by the marker
        /// IsFinalPage searches for, so the two stay in step; every constructor shown leaves it
        /// empty.
        /// </summary>
        string m_strLinkUrl;
        int m_nAiSortEndTime;
        /// <summary>
        /// Offset of the next feed page; it starts at 0 for the first page and SaveUrlToDB advances
        /// it by 50 per saved page, giving 0, 50, 100 and so on.
        /// </summary>
        int m_nLastLoopCount;


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CheckLastAdsComment()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetSiteEngName() { return "qqzone"; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlogGatherQQ()
            : base()
        {
            m_strLinkUrlPost = "";
            m_strLinkUrl = "";
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlogGatherQQ(string strWholeDbName, string strSiteName, string strNetService, TaskDelegate logInfoDelegate, TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment)
            : base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {
            m_strLinkUrlPost = "";
            m_strLinkUrl = "";
            if (strNetService == "gc")
            {
                m_strLinkUrl = "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DownloadPic(string strReferenceUrl, string szContent, string strTitle, DoWorkEventArgs e, BackgroundWorker bgw, string strCate, bool bIsDefaultType)
        {
            // Folder-based path under which the pictures and the final HTML for this page are
            // written.
            string strHtmlSavedPath = GetHtmlSavedPathBlogUserTitle(strTitle, strCate);
            WebClient myWebClient = new WebClient();
            HtmlAgilityPack.HtmlDocument htmlDoc = GetHtmlDocument(szContent);
            DocumentWithLinks doc = HtmlToText.GetSrcLinks(htmlDoc);

            // Passed by ref through every DownLoadPicInternal call, so its value carries over from
            // one picture to the next.
            int PicEndIndex = 1;
            foreach (string url in doc.Links)
            {
                if (!string.IsNullOrEmpty(url))
                {
                    // Checked before each picture, so a cancelled task returns without producing
                    // the final file.
                    if (IsTaskCancel(e, bgw))
                        return;

                    // A failure on one picture is swallowed, so the remaining links are still
                    // processed.
                    try
                    {
                        // Scheme and quotes are removed before the extension is read; for example,
                        // a link ending in /b/c.png gives ".png".
                        string strFilenameUrl = url.Replace("http://", "");
                        strFilenameUrl = strFilenameUrl.Replace("\"", "");
                        string strFileExten = Path.GetExtension(strFilenameUrl);
                        if (strFileExten == ".php" || strFileExten == ".asp")
                            continue;
                        //QQ空间图片地址无后缀
                        if (strFileExten == "")
                        {
                            strFileExten = ".jpg";
                        }

                        // Each call returns the whole content with this link handled, so szContent
                        // accumulates every rewrite made in the loop.
                        szContent = DownLoadPicInternal(myWebClient, szContent, strTitle, url, strFilenameUrl, strFileExten, strHtmlSavedPath, ref PicEndIndex);
                    }
                    catch (System.Exception ex)
                    {

                    }
                }
            }

            szContent = szContent.Replace(m_strPicturesDirShort, "");

            // The placeholder tag is replaced by the page's title.
            szContent = szContent.Replace(@"m_STRURLBLOGUSERTITLE_TAG", strTitle);
            szContent = szContent.Replace("<![endif]-->", HTML_DIV_TAG_BEGIN_ESCAPE);
            szContent = szContent.Replace(@"video-js vjs-default-skin\"">", HTML_DIV_TAG_BEGIN_ESCAPE);
            // Escaped double quotes become plain ones before the content is handed to
            // ProduceFinalHtmlFile.
            szContent = szContent.Replace("\\\"", "\"");

            ProduceFinalHtmlFile(strReferenceUrl, strHtmlSavedPath, szContent, strTitle, strCate, bIsDefaultType);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetReferer()
        {
            // The same fixed referer is sent with every queued request, whichever user is signed
            // in.
            return "http://user.qzone.qq.com/123456789/infocenter";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime GMT2Local(string Value)
        {
            // Any parse failure is swallowed and DateTime.MinValue is returned, so callers must
            // treat MinValue as not parsed.
            DateTime dt = DateTime.MinValue;
            try
            {
                string practiceFormat = "";
                if (Value.IndexOf("GMT") != -1)
                {
                    Value = Value.Replace("+0000", "");
                    practiceFormat = "ddd, dd MMM yyyy HH:mm:ss";
                }

                // A value containing GMT has already lost its "+0000", so only values with "+0000"
                // and no GMT take the zone-aware format.
                if (Value.ToUpper().IndexOf("+0000") != -1)
                {
                    practiceFormat = "ddd, dd MMM yyyy HH:mm:ss zzz";
                }

                if (practiceFormat != "")
                {
                    dt = DateTime.ParseExact(Value, practiceFormat, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                    dt = dt.ToLocalTime();
                }
                else
                {
                    // Values without either marker fall back to Convert.ToDateTime, which uses the
                    // current culture.
                    dt = Convert.ToDateTime(Value);
                }
            }
            catch { }

            return dt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool SaveUrlToDB(string strUrl, string strContent, string strDate, DoWorkEventArgs e)
        {
            bool bRetCode = false;
            // In this override the strContent argument carries the downloaded feed text, and the
            // JSONP callback wrapper is stripped from it to leave JSON.
            string strCountReg = @"http://user.qzone.qq.com/(\d+)/311/(\w+)";
            string strJson = strContent.Replace("_preloadCallback(", "").Replace(");", "").Trim();
            // Keeps the text from 11 characters past the first content key to the end, minus the
            // status marker; tids and contents are matched only within that tail.
            string strMsgList = strJson.Substring(strJson.IndexOf("content\":") + 11, strJson.Length - strJson.IndexOf("content\":") - 11).Replace("\",\"status\"", "");
            string strTidReg = "\"tid\":\"(\\w+)\"";
            string strNameReg = "\"content\":\"([^\"]*)\"";
            // clTid and clName are read with the same index i below, so both must yield matches in
            // the same order and count.
            MatchCollection clTid = Regex.Matches(strMsgList, strTidReg, RegexOptions.Singleline);
            MatchCollection clName = Regex.Matches(strMsgList, strNameReg, RegexOptions.Singleline);
            MatchCollection clCount = Regex.Matches(strJson, strCountReg, RegexOptions.Singleline);
            // With no address match, clCount[0] throws before anything is queued.
            int nTotalCount = Convert.ToInt32(clCount[0].Groups[1].Value, 10);

            bool bLoopReset = false;
            // Reset case: with 137 articles stored, the remainder is 37 and the offset becomes
            // 100, so paging resumes at the last full block of 50.
            if (m_nDzCount_QQ >= 50)
            {
                int nCurrentArticlesCount = GetCurrentArticlesCount(m_strWholeDbName);
                int nRemainder = nCurrentArticlesCount % 50;
                m_nLastLoopCount = nCurrentArticlesCount - nRemainder;
                bLoopReset = true;
                m_nDzCount_QQ = 0;
            }
            else
            {
                // Normal case: the next page starts 50 posts further on.
                m_nLastLoopCount = m_nLastLoopCount + 50;
            }
            SiteLoginCookieInfo s = m_dicSite2Cookie[SITENAME_TUID];

            // Queuing stops once the offset reaches the total. After a reset that still queues a
            // page, the method returns before handling this page's posts.
            if (m_nLastLoopCount < nTotalCount)
            {
                string strNextPageUrl = GetFinalCommentURL();

                m_wd.AddUrlQueue(strNextPageUrl, GetReferer(), s.strCookie);
                if (bLoopReset)
                    return bRetCode;
            }

            // Posts are walked from last to first, so they are recorded in reverse page order.
            for (int i = clTid.Count - 1; i >= 0; i--)
            {
                string strUrl_QQ = clTid[i].Groups[1].Value;
                // Overwritten with the same fixed value on every pass before it goes into
                // aisortendtime.
                m_nAiSortEndTime = 1418413239;
                strUrl_QQ = "http://taotao.qzone.qq.com/cgi-bin/emotion_cgi_msgdetail_v6?inCharset=utf-8&outCharset=utf-8&llink=" + m_strTaskName +
                    "&ref=qzone&tid=" + strUrl_QQ +
                    "&num=20&page=1&aisortendtime=" + m_nAiSortEndTime.ToString() +
                    "&g_tk=" + m_nGtk.ToString();

                // Starts as the post's content text, is passed by ref to
                // AddLayerNodeToSaveUrlToDB, and whatever comes back is what the log lines show.
                string strTitle = clName[i].Groups[1].Value;
                bool bAdded = AddLayerNodeToSaveUrlToDB(m_strWholeDbName, strUrl_QQ, ref strTitle);

                // When m_bHaveAdsCommemt is false, a post is queued even if it was already
                // recorded, and only the other branch counts duplicates.
                if (bAdded || !m_bHaveAdsCommemt)
                {
                    m_wd.AddUrlQueueQQ(strUrl_QQ, GetReferer(), s.strCookie);
                    PrintLog("评论URL： " + strTitle + " 添加成功！");
                }
                else
                {
                    // These duplicates drive the block reset above once 50 have been seen.
                    m_nDzCount_QQ++;
                    PrintLog("评论URL： " + strTitle + " 添加失败，URL已存在！");
                }
            }

            // bRetCode is never changed, so the method returns false on every path.
            return bRetCode;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private string CleanHtmlSource(string strSource)
        {
            // 删除html的注释
            string strReg = "(?s)<!--.*?-->";
            strSource = Regex.Replace(strSource, strReg, string.Empty, RegexOptions.IgnoreCase);

            // Removes a fixed digit sequence and a fixed image marker wherever they appear.
            strReg = "85516717605762841322";
            strSource = Regex.Replace(strSource, strReg, string.Empty, RegexOptions.IgnoreCase);
            strSource = strSource.Replace("!20130531_anim_1f31a.gif!", "");

            // These are the same marker replacements DownloadPic applies.
            strSource = strSource.Replace("<![endif]-->", HTML_DIV_TAG_BEGIN_ESCAPE);
            strSource = strSource.Replace(@"video-js vjs-default-skin\"">", HTML_DIV_TAG_BEGIN_ESCAPE);

            // Only these two exact script tag spellings are escaped; other spellings pass through
            // unchanged.
            strSource = strSource.Replace(@"<script type=\""text/javascript\"">", SCRIPT_TAG_TAG_BEGIN_ESCAPE);
            strSource = strSource.Replace(@"<script language=javascript>", SCRIPT_TAG_TAG_BEGIN_ESCAPE);

            return strSource;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DateTime JsonToDateTime(string strSeconds)
        {
            // The input is seconds since the Unix epoch, scaled by 10^7 to ticks; "60" gives one
            // minute after the epoch in UTC. Non-numeric input throws FormatException, and results
            // outside DateTime's range throw.
            long lSeconds = Convert.ToInt64(strSeconds, 10);
            long lEpochTicks = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
            return new DateTime(lSeconds * 10000000L + lEpochTicks, DateTimeKind.Utc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool CheckAdsComment(string strContent, string strUrl)
        {
            bool bRetCode = false;
            if (strContent.Contains(m_strAdsComment))
            {
                bRetCode = true;
            }

            return bRetCode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool IsFinalPage(string strCurrentPageUrl, string strFilterRule)
        {
            // Returns false only when the address contains the feed-page marker built from the
            // current m_strLinkUrl.
            bool bRetCode = true;
            string strNextPageTag = "http://qzone.wojilu.com/feedpage?lloinkk=" + m_strLinkUrl + "&taskname=";
            if (strCurrentPageUrl.IndexOf(strNextPageTag) >= 0)
            {
                bRetCode = false;
            }

            return bRetCode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetUrlFilterRule()
        {
            return @"http://user.qzone.qq.com/";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetFinalCommentURL()
        {
            // The offset becomes the llink parameter; with m_nLastLoopCount at 100 the address
            // carries llink=100.
            return "http://qzone.wojilu.com/feedpage?lloinkk=" + m_strLinkUrl +
                "&taskname=" + m_strTaskName + "&llink=" + Convert.ToString(m_nLastLoopCount) +
                "&g_tk=" + m_nGtk.ToString() + "&inCharset=utf-8&outCharset=utf-8";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void GatherInitFirstUrls(int nPageIndex)
        {
            // Without the cookie entry nothing is queued and m_nGtk stays unset.
            if (!m_dicSite2Cookie.Keys.Contains(SITENAME_TUID))
            {
                return;
            }

            SiteLoginCookieInfo s = m_dicSite2Cookie[SITENAME_TUID];
            m_nGtk = s.nGtk;

            string strFirstPageUrl = GetFinalCommentURL();
            // The first feed page is queued before the incremental check, so it is fetched on
            // every run.
            m_wd.AddUrlQueue(strFirstPageUrl, GetReferer(), s.strCookie);


            DataSet ds = m_bllAU_LayerNode.GetList(m_strWholeDbName, "");
            // The test is Rows.Count > 1, so a table holding a single row still goes through the
            // setup below.
            if (ds.Tables[0].Rows.Count > 1)
            {
                //是增量更新，不用添加，直接不用抓取
                return;
            }

            strFirstPageUrl = @"http://api.qzone.qq.com/cgi-bin/emotion?num=40&show=0&cgi_host=http://taotao.qzone.qq.com/cgi-bin/emotion_like.cgi&callback=_preloadCallback&code_version=1&format=jsonp&ver=&need_share=0&need_score=0&aisortendtime=0&g_tk=" + m_nGtk.ToString();
            string strCgiHost = "http://taotao.qzone.qq.com/cgi-bin/emotion_cgi_feeds_v6";
            // Built from the signed-in login ID, used both as uin and as hostUin.
            m_strLinkUrlPost = "http://api.qzone.qq.com/cgi-bin/emotion?cgi_host=" + strCgiHost + "&uin=" + s.strLoginID + "&hostUin=" + s.strLoginID;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override System.Text.Encoding GetBlogEncoding()
        {
            return Encoding.GetEncoding(ENCODING_NAME_GB2312);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetUrlTip(string strOrign)
        {
            // Appends the given id and the fixed 311 path segment to the user space address.
            return "http://user.qzone.qq.com/" + strOrign + "/311";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTip(string strOrign)
        {
            return "任务名: " + strOrign;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTitle(string strSpaceId)
        {
            // strSpaceId names the space, it is not page content; without the cookie entry
            // the default name is returned and no request is made.
            if (!m_dicSite2Cookie.Keys.Contains(SITENAME_TUID))
            {
                return "qzone_QQ空间";
            }

            SiteLoginCookieInfo s = m_dicSite2Cookie[SITENAME_TUID];
            // Sets m_nGtk as a side effect; when it is 0 the page is not fetched.
            m_nGtk = s.nGtk;
            if (m_nGtk == 0)
            {
                return "qzone_QQ空间";
            }

            string strNavigateUrl = "http://user.qzone.qq.com/" + strSpaceId + "/311";
            string szContent = GetPageDefaultUTF8(strNavigateUrl);
            HtmlAgilityPack.HtmlDocument htmlDoc;
            htmlDoc = new HtmlAgilityPack.HtmlDocument();
            htmlDoc.OptionAddDebuggingAttributes = false;
            htmlDoc.OptionAutoCloseOnEnd = true;
            htmlDoc.OptionFixNestedTags = true;
            htmlDoc.OptionReadEncoding = true;
            htmlDoc.LoadHtml(szContent);

            string strPluginlogTitle = "";
            HtmlNodeCollection titleNode = htmlDoc.DocumentNode.SelectNodes("//title");
            if (!object.Equals(titleNode, null))
            {
                string szSeparator = "";
                // The text of every title node is joined with no separator.
                strPluginlogTitle = string.Join(szSeparator, titleNode.Select(o => o.InnerText).ToArray()).Trim();
            }


            // Example: "X - 主页QQ空间" loses " - 主页" to give "XQQ空间", and the cut at QQ空间 below
            // leaves "X".
            if (strPluginlogTitle.Contains(" - 主页"))
            {
                strPluginlogTitle = strPluginlogTitle.Replace(" - 主页", "");
            }

            if (strPluginlogTitle.Contains("QQ空间"))
            {
                int lastIndex2 = strPluginlogTitle.IndexOf("QQ空间");
                strPluginlogTitle = strPluginlogTitle.Substring(0, lastIndex2);
            }

            strPluginlogTitle = strPluginlogTitle.Replace("_空间平台", "");

            // Tags and entities are removed after the first cut, and the cut is repeated because
            // this removal can leave new text before the marker.
            strPluginlogTitle = System.Text.RegularExpressions.Regex.Replace(strPluginlogTitle, "<[^>]+>", "");
            strPluginlogTitle = System.Text.RegularExpressions.Regex.Replace(strPluginlogTitle, "&[^;]+;", "");
            strPluginlogTitle = strPluginlogTitle.TrimStart();
            strPluginlogTitle = strPluginlogTitle.TrimEnd();

            if (strPluginlogTitle.Contains("QQ空间"))
            {
                int lastIndex2 = strPluginlogTitle.IndexOf("QQ空间");
                strPluginlogTitle = strPluginlogTitle.Substring(0, lastIndex2);
            }

            strPluginlogTitle = strPluginlogTitle.TrimStart();
            strPluginlogTitle = strPluginlogTitle.TrimEnd();

            // The suffix is always appended, so an empty title yields "_extensionFile".
            strPluginlogTitle += "_extensionFile";
            return strPluginlogTitle;
        }
    }
}
