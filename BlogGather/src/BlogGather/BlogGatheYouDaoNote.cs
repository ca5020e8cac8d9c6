/*
 * Collects shared notes from the note service with the stored login session for the site key
 * returned by GetSiteEngName. GatherInitFirstUrls queues one JSON list request. SaveUrlToDB then
 * parses each JSON reply: a reply with at most one entry triggers page-list requests in steps of
 * fifteen, and a fuller reply queues a view URL for each note. Downloaded pages are saved through
 * SaveFinalPageContent, and DownLoadPicInternal stores their images under names built from
 * offsets. Every request path reads the cookie entry from m_dicSite2Cookie and quietly stops when
 * it is missing.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FormDelegate;
using HtmlAgilityPack;
using System.Web;
using System.Net;
using System.IO;
using AU_HTML2TXT.BLL;

using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;

namespace BlogGather
{
    public class BlogGatheYouDaoNote : BlogGatherBase
    { 
        /// <summary>
        /// Holds the referer of the most recently queued list request; the constructors start it
        /// empty, and GatherInitListUrl and GatherInitSecondUrls overwrite it.
        /// </summary>
        string m_strReferer ;

        int m_nArticleIdIndex=0 ;
        string szSiteEngName = "youdaonote";
        string m_strDefaultTime = DateTime.Now.ToString("yyyy-MM-dd");

        protected override void CheckLastAdsComment()
        {
            
        }
        protected override string GetSiteEngName()
        {
            return "youdaonote";
        }

        public BlogGatheYouDaoNote()
        {
            m_strReferer = "";
        }
        public BlogGatheYouDaoNote(string strWholeDbName, string strSiteName,
           string strNetService, FormDelegate.TaskDelegate logInfoDelegate,
            FormDelegate.TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment)
            : base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {
            m_strReferer = "";
        }


        /// <summary>
        /// Returns a fixed image address that SaveUrlToDB passes as the referer for every note view
        /// URL it queues.
        /// </summary>
        protected override string GetReferer()
        {
            string strGetReferer = "";
            strGetReferer = "http://note.youdao.com/img/loading_01.gif?";
            return strGetReferer;
        }
        /// <summary>
        /// Returns DateTime.MinValue when the string cannot be parsed, because the empty catch
        /// swallows the exception. A value containing " GMT" has that suffix removed and is parsed
        /// exactly in the invariant culture, then converted to local time; any other value goes
        /// through Convert.ToDateTime with the current culture.
        /// </summary>
        public DateTime GMT2Local(string dateString)
        {
            DateTime dt = DateTime.MinValue;
            try
            {
                string strPattern = "";
                if (dateString.IndexOf(" GMT") != -1)
                {
                    dateString = dateString.Replace(" GMT", "");
                    strPattern = "ddd, dd MMM yyyy HH':'mm':'ss";
                }
                if (dateString.ToUpper().IndexOf(" GMT") != -1)
                {
                    strPattern = "ddd, dd MMM yyyy HH':'mm':'ss Z";
                }
                if (strPattern != "")
                {
                    dt = DateTime.ParseExact(dateString, strPattern,
                        System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal);
                    dt = dt.ToLocalTime();
                }
                else
                {
                    dt = Convert.ToDateTime(dateString);
                }
            }
            catch
            {
            }
            return dt;
        }
        /// <summary>
        /// Returns an empty string when no cookie is stored for this site, which leaves the page
        /// without images. Otherwise every occurrence of imgSrc in the page is replaced with a
        /// local name made from the two getOffset values joined as text plus the extension. For
        /// example, offsets 12 and 7 with ".jpg" give "127.jpg".
        /// </summary>
        protected override string DownLoadPicInternal(System.Net.WebClient client, string htmlContent,
            string strTitle, string imgSrc, string imgUrl,
            string imgExtendName, string strImgDir, ref int nPicIndex)
        {
            WebDownload WebDL = new WebDownload();
            string strCookieAll = "";
            if (!m_dicSite2Cookie.Keys.Contains(this.szSiteEngName))
            {
                return "";
            }
            SiteLoginCookieInfo mylocalcookie = m_dicSite2Cookie[this.szSiteEngName];
            strCookieAll = mylocalcookie.strCookie;
            int[] one_two_direct = new int[2];
            one_two_direct = m_bf.getOffset(imgSrc);
            htmlContent = htmlContent.Replace(imgSrc, one_two_direct[0].ToString() +
                    one_two_direct[1].ToString() + imgExtendName);
            string strFullPath = Path.Combine(strImgDir, one_two_direct[0].ToString() +
                    one_two_direct[1].ToString() + imgExtendName);
            // A file that already exists keeps the rewritten page but is not downloaded again, and
            // nPicIndex is not advanced, so the log numbering counts only new downloads.
            if (File.Exists(strFullPath))
            {
                return htmlContent;
            }
            string strLog = "正在下载[" + strTitle + "]第 " + nPicIndex + " 张图片";
            this.PrintLog(strLog);
            // The URL is decoded before the request, and the session cookie is sent so that images
            // behind the login can be fetched.
            imgUrl = System.Web.HttpUtility.UrlDecode(imgUrl);
            WebDL.Headers.Add("Cookie", strCookieAll);
            WebDL.DownloadFile(imgUrl, strFullPath);
            string strLog2 = "已完成[" + strTitle + "]第 " + nPicIndex + " 张图片";
            this.PrintLog(strLog2);
            // Pauses 300 ms between image downloads.
            System.Threading.Thread.Sleep(300);
            nPicIndex++;
            return htmlContent;
        }
        /// <summary>
        /// 保存这个Url
        /// </summary>
        protected override bool SaveUrlToDB(string strURL, string szCurContent, string strDate, DoWorkEventArgs ie)
        {
            string szCookieVal = "";
            if (!m_dicSite2Cookie.Keys.Contains(this.szSiteEngName))
            {
                return false;
            }
            SiteLoginCookieInfo curCookieinfo = m_dicSite2Cookie[this.szSiteEngName];
            szCookieVal = curCookieinfo.strLoginID;

            // The reply is a JSON array whose first item is the total note count and whose second
            // item is the list of notes.
            JArray obj = JArray.Parse(szCurContent);
            int nCount = int.Parse(obj[0].ToString());
            JArray subobj = JArray.Parse(obj[1].ToString());
            // A list with at most one entry is treated as the reply to the initial list request.
            // Its count drives the paged requests, and m_nPageIndex is decremented so that this
            // reply does not count as a page.
            if (subobj.Count <= 1)
            {
                this.GatherInitSecondUrls(nCount);
                this.m_nPageIndex--;
            }
            else
            {
                for (int i = 0; i < subobj.Count; i++ )
                {
                    JObject subsubobj = JObject.Parse(subobj[i].ToString());
                    // Picks fields by position in the note object, so indexes 1 and 13 depend on
                    // the property order the service sends.
                    var values = subsubobj.Properties().Select(item => item.Value.ToString()).ToArray();
                    string strArticleURL = values[1];
                    // Removes the prefix from field 13 and URL-encodes the rest to form the note
                    // path in the view URL.
                    string strArticleIndex = HttpUtility.UrlEncode(values[13].Replace("indexedDB.has_share_or_public_",""));
                    string strEntryURL ="http://note.youdao.com/share/freeshare/view.html?method=getByPath&keyfrom=mobile&path=/00000000000000000000000000000000/"+
                     strArticleIndex+"&cstk="+curCookieinfo.strLoginID;
                    bool bContain;
                    bContain = this.AddLayerNodeToSaveUrlToDB(m_strWholeDbName, strEntryURL, ref strArticleURL);
                    // The note is queued when AddLayerNodeToSaveUrlToDB returns true or when
                    // m_bHaveAdsCommemt is false; otherwise it is only logged as already
                    // downloaded.
                    if (bContain | !m_bHaveAdsCommemt)
                    {
                        m_wd.AddUrlQueue(strEntryURL, GetReferer(), "");
                        PrintLog("[第 " + strArticleURL + " 条博文]已经加入下载队列.");
                    }
                    else
                    {
                        PrintLog("[第 " + strArticleURL + " 条博文]已经下载. ");
                    }
                }
            }
            // Every path returns false.
            return false;
        }

        /// <summary>
        /// Treats the string as whole seconds since 1970-01-01 UTC. For example, "86400" gives
        /// 1970-01-02 00:00 UTC. A non-numeric string makes Convert.ToInt64 throw.
        /// </summary>
        public  DateTime JsonToDateTime(string jsonDateTime)
        {
            long javaScriptTicks = Convert.ToInt64(jsonDateTime, 10);
            long initialTicks = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
            DateTime resultUtc = new DateTime((javaScriptTicks * TimeSpan.TicksPerSecond) + initialTicks, DateTimeKind.Utc);
            return resultUtc;
        }
        protected override bool CheckAdsComment(string strHtml, string szCurContent)
        {
            bool bHaveAdsCommemt = false;
            if (strHtml.Contains(m_strAdsComment))
            {
                bHaveAdsCommemt = true;
            }
            return bHaveAdsCommemt;
        }
 
        /// <summary>
        /// Returns false for an address that is not a note view address, and when it contains the
        /// "files_not_find.gif" marker; every other page counts as final.
        /// </summary>
        protected override bool IsFinalPage(string strPageUrl, string strFilterRule)
        {
            // The base hands over the page address, not its text: a note page is an address that
            // matches GetUrlFilterRule, as in the base; the list replies are not.
            bool nIsFinalPage = base.IsFinalPage(strPageUrl, strFilterRule);
            string strIndex = "files_not_find.gif";
            int index = strPageUrl.IndexOf(strIndex);
            if (index >= 0) nIsFinalPage = false;
            return nIsFinalPage;
        }

        /// <summary>
        /// Matches view URLs up to the next double quote, which is the form of the URLs SaveUrlToDB
        /// builds.
        /// </summary>
        protected override string GetUrlFilterRule()
        {
            return "(http://note.youdao.com/share/freeshare/view.html[^\"]+)";
        }

        /// <summary>
        /// Queues the first list request with start=0&amp;end=1 and the session cookie, and returns
        /// that URL. It returns an empty string and queues nothing when no cookie is stored.
        /// </summary>
        string GatherInitListUrl()
        {
            if (!m_dicSite2Cookie.Keys.Contains(this.szSiteEngName))
            {
                return "";
            }
            SiteLoginCookieInfo curCookieinfo = m_dicSite2Cookie[this.szSiteEngName];
            string strUserID = curCookieinfo.strLoginID;

            string szURL = "http://note.youdao.com/yws/json/collect/share/tag/default/?isRoot=1&orderBy=created&order=false&start=0&end=1&path=%2F&cstk="+strUserID;
            m_strReferer = string.Format(@"http://note.youdao.com/share/index.html?token=sampleuser&weibo=&wx=1&cstk={2}#!/",0,1, strUserID);
            this.m_wd.AddUrlQueue(szURL, m_strReferer, curCookieinfo.strCookie);
            return szURL;
        }

        /// <summary>
        /// Queues one list request for each block of fifteen notes. For example, nCount 40 gives i
        /// = 0, 15 and 30, so three requests. A count of zero or less queues none.
        /// </summary>
        protected string GatherInitSecondUrls(int nCount)
        {
            if (!m_dicSite2Cookie.Keys.Contains(this.szSiteEngName))
            {
                return "";
            }

            SiteLoginCookieInfo curCookieinfo = m_dicSite2Cookie[this.szSiteEngName];
            string strUserID = curCookieinfo.strLoginID;

            // Each block of fifteen goes into the list address as start={0}&end={1}.
            string szURL = "http://note.youdao.com/yws/json/collect/share/tag/default/?isRoot=1&orderBy=created&order=false&start={0}&end={1}&path=%2F&cstk={2}";
            for (int i = 0; i < nCount; i+=15)
            {
                m_strReferer = string.Format(@"http://note.youdao.com/share/index.html?token=sampleuser&weibo=&wx=1&cstk={2}#!/", i, i+15, strUserID);
                this.m_wd.AddUrlQueue(string.Format(szURL, i, i + 15, strUserID), m_strReferer, curCookieinfo.strCookie);
            }

            return szURL;
        }
        /// <summary>
        /// Ignores nPageIndex and starts with only the single list request; the paged requests come
        /// later from SaveUrlToDB.
        /// </summary>
        protected override void GatherInitFirstUrls(int nPageIndex)
        {
            GatherInitListUrl();
        }
        protected override Encoding GetBlogEncoding()
        {
            return Encoding.UTF8;
        }

        /// <summary>
        /// Always returns an empty tip.
        /// </summary>
        public override string GetUrlTip(string strURL)
        {
            string strUrlTip = "";
            return strUrlTip;
        }
        public override string GetTip(string strURL)
        {
            string strTip = "增加第 ";
            return strTip +strURL ;
        }

        /// <summary>
        /// 根据文件名获得文件
        /// </summary>
        /// <param name="szLocaFilePath"></param>
        /// <returns></returns>
        public override string GetTitle(string szLocaFilePath)
        {
            // Returns the path unchanged as the title.
            return szLocaFilePath;
        }

        protected override string SaveFinalPageContent(string strCateCss, string strDateCss, string strContentCss,
            string strCurrentPageUrl, string strSource, 
            ref string strCate,  ref string strContent)
        {
            // Waits two seconds after each page. The record then gets m_strDefaultTime and today's
            // date, and the method returns whatever UpdateLayerNodeToSaveFinalPageContent returns.
            System.Threading.Thread.Sleep(2000);
            return UpdateLayerNodeToSaveFinalPageContent(strCurrentPageUrl, strSource,
                 m_strDefaultTime, System.DateTime.Now.Date, "");
        }
    }
}
