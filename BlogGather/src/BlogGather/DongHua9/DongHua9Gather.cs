/*
 * Crawls one forum thread task and turns each collected post into a local HTML file.
 * GatherInitFirstUrls queues the first listing page. SaveUrlToDB takes a JSON array of XML records
 * from a script tip in each listing page and queues every record's URL. For each queued page,
 * SaveFinalPageContent extracts the title and main content, then DownloadPic processes the images
 * and produces the final file. GetPageWithCookie is a separate fetcher: it rebuilds
 * m_cookieContainer from a cookie string and follows one redirect by rewriting the URL itself.
 * CheckLastAdsComment must run before listing pages are processed, because SaveUrlToDB reads the
 * m_bHaveAdsCommemt flag it sets.
 */
using System;
using System.Text;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Threading;
using AU_HTML2TXT.BLL;
using HtmlAgilityPack;
using Fizzler.Systems.HtmlAgilityPack;
using System.ComponentModel;
using BlogGather;
using System.Xml;
using System.Linq;
using Newtonsoft.Json.Linq;

using Newtonsoft.Json;
using System.Web.Security;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace BlogGather.DongHua9
{
    /// <summary>
    /// Site-specific subclass of BlogGatherBase that supplies URL prefixes, filter rules, selectors
    /// and page handling for one forum.
    /// </summary>
    class DongHua9Gather : BlogGatherBase
    {
        /// <summary>
        /// Cookies for GetPageWithCookie; each constructor gives the instance its own container,
        /// and GetPageWithCookie replaces it whenever a non-empty cookie string arrives while
        /// cookies are already held.
        /// </summary>
        CookieContainer m_cookieContainer = new CookieContainer();
        string m_strHOME = "http://bbs.dongman9.com/";

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override String GetUrlCss()
        {
            // Common prefix of every thread URL; the task name and page parts are appended by the
            // callers.
            string strUrlCss = "http://bbs.dongman9.com/thread-";

            return strUrlCss;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CheckLastAdsComment()
        {

            string strPageUrl = "http://bbs.dongman9.com/thread-"+m_strTaskName;
            // Any body containing a closing html tag counts as a full page; otherwise the flag and
            // the stored ads comment are left unchanged.
            string strPageContent = GetPageDefaultUTF8(strPageUrl);
            if (strPageContent.Contains("</html>"))
            {
                m_bHaveAdsCommemt = true;
                UpdateAdsComment();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool CheckAdsComment(string strPageURL, string strPageContent)
        {
            // The last '/'-separated segment of strPageURL becomes the page id, for example
            // "123.htm?2" becomes "123" and the check URL ends in "thread-<task>-123.htm".
            string[] arrUrlSplit = strPageURL.Split('/');
            string strUrlDec = arrUrlSplit[arrUrlSplit.Length-1];
       
            if (strUrlDec.Contains(".htm?2"))
            {
                strUrlDec = strUrlDec.Replace(".htm?2", "");
            }
            else
            {
                strUrlDec = strUrlDec.Replace(".htm?1", "");
            }
            string strCheckUrl = "http://bbs.dongman9.com/thread-" + m_strTaskName + "-" + strUrlDec + ".htm";
            string strCheckContent = GetPageDefaultUTF8(strCheckUrl);
            bool bResult = false;
            // Returns true only when the fetched check page contains the stored ads comment text.
            if (strCheckContent.Contains(m_strAdsComment))
            {
                bResult = true;
            }
            return bResult;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override String GetSiteEngName()
        {
            return "dongman9";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DongHua9Gather():base()
        {
            m_cookieContainer = new System.Net.CookieContainer();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DongHua9Gather(string strWholeDbName, string strSiteName, string strNetService,
FormDelegate.TaskDelegate logInfoDelegate, FormDelegate.TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment)
            : base(strWholeDbName, strSiteName, strNetService,
logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {
            m_cookieContainer = new System.Net.CookieContainer();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DownloadPic(string strReferenceUrl, string strPageContents, string strTitle, DoWorkEventArgs e, BackgroundWorker worker,string strCate,bool bProduceFlag)
        {
            // Computed before any image is handled, so every DownLoadPicInternal call and the
            // final file share the same main page path.
            string strMainPageFile = GetHtmlSavedPathBlogUserTitle(strTitle,strCate);

            System.Net.WebClient myWebClient = new System.Net.WebClient();

            var doc = new HtmlAgilityPack.HtmlDocument();
            doc = GetHtmlDocument(strPageContents);
            var arrImgLinks1=  HtmlToText.GetSrcLinks(doc);
            var imgNodes =doc.DocumentNode.QuerySelectorAll("img");
            if(imgNodes.Count()>0)
            {

                // Passed by ref so DownLoadPicInternal can advance the image counter across calls;
                // numbering starts at 1 for each page.
                int iArrayNum = 1;
                for (int i = 0; i < imgNodes.Count(); i++)
                {
                    // Cancellation is checked before each image; returning here skips
                    // ProduceFinalHtmlFile, so a cancelled page produces no final file.
                    if (IsTaskCancel(e, worker))
                    {
                        return;
                    }
                    // Images without a src attribute are skipped.
                    if (imgNodes.ToArray()[i].Attributes.Contains("src"))
                    {
                        string strImgSrc = imgNodes.ToArray()[i].Attributes["src"].Value;

                        try
                        {
                            // The extension decides the handling: "pic/a.gif" is skipped, and
                            // "pic/a" has none, so it is treated as ".jpg".
                            string strExtension = System.IO.Path.GetExtension(strImgSrc);
                            if (strExtension == ".gif" || strExtension == ".swf")
                            {
                                continue;
                            }
                            if (strExtension == "")
                            {
                                strExtension = ".jpg";
                            }
                           // Each call returns the content used by the next call, so changes made
                           // for earlier images carry forward.
                           strPageContents = DownLoadPicInternal(myWebClient, strPageContents, strTitle, strImgSrc, strImgSrc, strExtension, strMainPageFile, ref iArrayNum);
                        }
                        catch (Exception)
                        {
                        }
                    }

                }
                   
                // Runs only when the page has img nodes; every remaining src="http left in the
                // content, such as skipped gifs or images whose download failed, no longer forms a
                // src attribute.
                strPageContents = strPageContents.Replace("src=\"http", "==\"http");       
            }
 
            // Runs even when the content has no images, so every page that is not cancelled gets a
            // final file.
            ProduceFinalHtmlFile(strReferenceUrl, strMainPageFile, strPageContents, strTitle, strCate, bProduceFlag);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override String GetCategoryCss()
        {
            // No category selector is used for this site.
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override String GetDateCss()
        {
            // No date selector is used for this site.
            string strDateCss = "";
            return strDateCss;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override String GetUrlFilterRule()
        {
            string strCategoryFilterRule = "";
            // Accepts paths such as "/thread-12-3.htm": two digit groups joined by hyphens.
            strCategoryFilterRule = "/thread-(?:\\d+)-(?:\\d+).htm";

            return strCategoryFilterRule;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void AddPageUrls(int iMaxPageNum)
        {
            string strFirstUrlPattern = "http://bbs.dongman9.com/thread-" +
                m_strTaskName + BlogGatherBase.m_strWeixinCode + "-{0}-1.htm";
            // Counts down to page 2 because GatherInitFirstUrls already queues page 1; for 10 it
            // queues pages 10 through 2 (nine URLs), and for 1 or less it queues nothing.
            for (int i = iMaxPageNum; i > 1; i--)
            {
                string url2 = string.Format(strFirstUrlPattern, i);
                m_wd.AddUrlQueue(url2, GetReferer(), "");
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void GatherInitFirstUrls(int iMaxPageNum)
        {
                        string strFirstUrlPattern = "http://bbs.dongman9.com/thread-" +
            m_strTaskName + BlogGatherBase.m_strWeixinCode + "-{0}-1.htm";
 

            // Only page 1 is queued whatever iMaxPageNum is; more pages come only through
            // AddPageUrls from SaveUrlToDB.
            int i = 1;
            string url3 = string.Format(strFirstUrlPattern, i);
            m_wd.AddUrlQueue(url3, GetReferer(), "");
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetPageWithCookie(string URL, Encoding encode, string strReferer, string strCookie)
        {

            // A non-empty cookie string always rebuilds the container from scratch; calls with an
            // empty string reuse whatever cookies are already held.
            if (m_cookieContainer.Count  > 0 && !string.IsNullOrEmpty(strCookie))
            {
                m_cookieContainer = new CookieContainer();
            }
            if (m_cookieContainer.Count == 0 && !string.IsNullOrEmpty(strCookie))
            {
                m_cookieContainer.PerDomainCapacity = 50;
                string[] parArr1 = strCookie.Split(';');
                System.Linq.Enumerable.Distinct(parArr1);
                foreach (string strItem in parArr1)
                {
                    // Items without '=' are skipped, and only the text between the first and
                    // second '=' is kept as the value, so "a=b=c" becomes cookie a with value b;
                    // double quotes are removed.
                    string[] parArr2 = strItem.Split('=');
                    if (parArr2.Length>1)
                    {

                        string strCookieValue = parArr2.Length > 1 ? parArr2[1].Trim().Replace("\"", "") : "";

                        Cookie objCookie = new System.Net.Cookie(parArr2[0].Trim(),
                            strCookieValue);


                        // Every parsed cookie is bound to the forum host, whatever page is
                        // requested.
                        objCookie.Domain = "bbs.dongman9.com";

                        m_cookieContainer.Add(objCookie);
                    }
                }

            }
            string myData = null;

            Stream instream = null;
            {
                System.Net.WebResponse resp = null;
                try
                {
                    var req = (System.Net.HttpWebRequest)WebRequest.Create(URL);
                    //头部
                    req.UserAgent = "Mozilla/4.0 (compatible; MSIE 9.0; Windows NT 6.1; Trident/6.0; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0; .NET4.0C; .NET4.0E; InfoPath.3; AskTbSPC2/5.11.6.22216)";
                    req.Accept = "*/*";
                    req.KeepAlive = true;
                    // Redirects are not followed automatically, so the Location header can be read
                    // and turned into a different URL below.
                    req.AllowAutoRedirect = false;
                    req.Referer = strReferer;
                    req.Method = "GET";
                    req.CookieContainer = m_cookieContainer;
                    resp = req.GetResponse();

                    // Only one redirect is handled; a Location header on the second response is
                    // ignored and that response body is read.
                    string strVal=resp.Headers["Location"];
                    if(strVal!=null)
                    {
                        strVal =resp.Headers["Location"].ToString();

                        // The first response is closed before the second request so its connection
                        // is released.
                        resp.Close();

                        string[] nwStrs = strVal.Split('/');
                        string strNewURLSuffix = nwStrs[nwStrs.Length - 1];

                        if (URL.Contains(".htm?2"))
                        {
                            URL = URL.Replace(".htm?2", "");
                        }
                        // Example: URL ".../thread-5.htm?2" with Location ".../abc" becomes
                        // ".../thread-5-0-abc".
                        URL = URL + "-0" + "-" + strNewURLSuffix;

                        req = (System.Net.HttpWebRequest)WebRequest.Create(URL);
                        req.UserAgent = "Mozilla/4.0 (compatible; MSIE 9.0; Windows NT 6.1; Trident/6.0; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0; .NET4.0C; .NET4.0E; InfoPath.3; AskTbSPC2/5.11.6.22216)";
                        req.Accept = "*/*";
                        req.KeepAlive = true;
                        req.AllowAutoRedirect = false;
                        req.Referer = strReferer;
                        req.Method = "GET";
                        req.CookieContainer = m_cookieContainer;
                        resp = req.GetResponse();
                    }

                    instream = resp.GetResponseStream();

                    StreamReader sr = new StreamReader(instream, encode);
                    myData = sr.ReadToEnd();
                    sr.Close();


                }
                catch (Exception)
                {
                    // Any request or read failure returns an empty string instead of throwing, so
                    // callers cannot tell an error from an empty page.
                    myData = "";
                }
                finally
                {
                    // Both the stream and the response are closed on every path, including after
                    // an exception.
                    if (instream != null) instream.Close();
                    if (resp != null) resp.Close();
                }

            }

            return myData;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool SaveUrlToDB(string strPageURL, string strPageContent, string strDate, DoWorkEventArgs e)
        {
            // Waits two seconds before parsing each listing page to space out requests.
            Thread.Sleep(2000);
           var  metaTags = HtmlToText.GetUrlTips(strPageContent);          
              foreach(var metaTag in metaTags)
              {
                  if (metaTag.Contains("dynamic"))
                  {            
                      // Removing ": new Array" leaves text that JObject.Parse can read as a JSON
                      // object.
                      string strData = HtmlToText.GetJSTips(metaTag).Replace(": new Array", "");

                      Newtonsoft.Json.Linq.JObject objObject = Newtonsoft.Json.Linq.JObject.Parse(strData);
                      // The property whose string value is longest is taken as the record list;
                      // with lengths 10, 40 and 40 index 1 wins, because ties keep the earlier
                      // one.
                      var arrProperties = objObject.Properties().Select(p => p.Value.ToString()).ToArray();    
                      int i1 = 0;
                      int max = 0;
                      for (int i = 0; i < arrProperties.Length; i++)
                      {
                          string str = arrProperties[i];
                          if (str.Length > max)
                          {
                              max = str.Length;
                              i1 = i;
                          }
                      }
                      // A listing URL ending in this suffix also queues pages 2 to 10 through
                      // AddPageUrls.
                      if (strPageURL.EndsWith("850996"))
                      {

                          AddPageUrls(10);
                      }
                      var arr1 = (Newtonsoft.Json.Linq.JArray)JsonConvert.DeserializeObject(arrProperties[i1]);

                    foreach (var item in arr1)
                    {
                        
                        string strRecord = item.ToString();
                        // The outer quote characters of each JSON string item are trimmed and
                        // doubled backslashes removed before the text is loaded as XML.
                        strRecord = strRecord.Substring(1, strRecord.Length - 2).Replace("\\\\", "");
                        XmlDocument doc = new XmlDocument();
                        // With no resolver, the XML loader does not fetch external entities or
                        // DTDs.
                        doc.XmlResolver = null;
                        string strContent = "";
                        string stritemTitle = "";
                        doc.LoadXml(strRecord);
                        XmlNodeList titles = doc.GetElementsByTagName("title");
                        // If several title elements exist, the last one wins; the same holds for
                        // url elements below.
                        foreach (XmlNode itemTitle in titles)
	                    {
		                     stritemTitle =itemTitle.InnerText ;
	                    }
                        XmlNodeList ulrs = doc.GetElementsByTagName("url");
                    foreach (XmlNode itemUlr in ulrs)
	                {
		            // Record URLs are relative and are joined to m_strHOME; a record with no url
		            // element leaves strContent empty.
		            strContent = m_strHOME + itemUlr.InnerText ;
	                }     
                 
                    // Titles are capped at 35 characters before being stored.
                    if (stritemTitle.Length > 35)
                    {
                        stritemTitle = stritemTitle.Substring(0, 35);
                    }
                    // The title goes by ref, so the stored helper may change it before it is
                    // logged.
                    bool bAdded = AddLayerNodeToSaveUrlToDB(m_strWholeDbName, strContent, ref stritemTitle);

                    // Until CheckLastAdsComment sets the flag, every link is queued, new or not;
                    // after that only newly added links are.
                    if (bAdded || (!m_bHaveAdsCommemt))
                    {
                        m_wd.AddUrlQueue(strContent, GetReferer(), "");
                        PrintLog("获取到新链接[" +
                          stritemTitle + "]:");
                    }
                    else
                    {
                        PrintLog(("非新链接[") +
                       stritemTitle + "]:");
                    }
	               
                    }

                  }
                  // The break is unconditional, so only the first tip is ever examined; if it
                  // lacks "dynamic", the page queues nothing.
                  break;
              }
                      
       
            // Always returns false, whatever was queued.
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string SaveFinalPageContent(string strCateCss,
            string strDateCss, string strContentCss,
            string strCurrentPageUrl,
            string strPageContents, ref string strCategory, ref string pageContent)
        {

            string strResult = "";
            string strContent = "";
            var doc = GetHtmlDocument(strPageContents);
            if (doc == null)
            {
                // The failure text is returned as the result instead of throwing.
                return "失败:doc == null";
            }
            
            // title
            string strTitle1 = "";
            // The title comes from h1 elements under the post_title div; several matches are
            // joined with a space.
            var blogTitles = doc.DocumentNode.SelectNodes("//div[@id=\"post_title\"]/h1");
            if (!object.Equals(blogTitles, null))
            {
                string SIGNAL = " ";
                var arrayTitle = blogTitles.Select(item => item.InnerText);
                strTitle1 = String.Join(SIGNAL, arrayTitle.ToArray()).Trim();
          
            }
            // Bracketed tags and ellipses are removed, so "[Sub]Name【HD】…" becomes "Name".
            strTitle1 = Regex.Replace(strTitle1, @"\[.*?\]", "");
            strTitle1 = Regex.Replace(strTitle1, @"【.*?】", "");

            strTitle1 = Regex.Replace(strTitle1, @"…", "");
            strTitle1 = RemoveFileNameInvalidChar.RemoveFileNameInvalidChars(RemoveFileNameInvalidChar.RemovePathInvalidChars(strTitle1));
            if (strTitle1 == "")
            {
                // A 32-character GUID with the dashes removed keeps the file name non-empty.
                strTitle1 = System.Guid.NewGuid().ToString().Replace("-", "");
            }


            // The cap is 35 characters, so a GUID fallback is never truncated.
            if (strTitle1.Length > 35)
            {
                strTitle1 = strTitle1.Substring(0, 35);

            }
           
            // content

            var contentNodes = doc.DocumentNode.QuerySelectorAll(strContentCss);
            // Only the first node matching the content selector is used; with none, empty content
            // is still passed on to be saved.
            if (contentNodes.Count() > 0)
            {
                strContent = contentNodes.ToArray()[0].OuterHtml;

                string strMainContentBegin = GetMainContentBegin();
                string strMainContentEnd = GetMainContentEnd();
                if (strMainContentBegin != "" && strMainContentEnd != "")
                {
                    // The greedy (.*) with Singleline spans from the first begin marker to the
                    // last end marker, and Groups[0] keeps both markers; without a match the
                    // content is unchanged.
                    string strMainContentPattern = strMainContentBegin + "(.*)" + strMainContentEnd;

                    var objMatch = Regex.Match(strContent, strMainContentPattern, RegexOptions.Singleline);

                    string strResultTemp = objMatch.Groups[0].ToString();
                    if (strResultTemp != "")
                    {
                        strContent = strResultTemp;
                    }
                }

                // The entities are decoded in ProcessCodeEmbeded before the scripts are stripped,
                // so escaped script markup is stripped as well.
                strContent = ProcessCodeEmbeded(strContent);
                strContent = StripJs(strContent);

             
            }
            string strCategory1 = GetCategoryContent(doc, strCateCss);
            strCategory = strCategory1;
          
            DateTime strDate1 = GetDateContent(doc, strDateCss);
            // The processed content is returned through the ref parameter as well as being saved.
            pageContent = strContent;

            strResult = UpdateLayerNodeToSaveFinalPageContent(strCurrentPageUrl, strContent, strCategory1, strDate1, strTitle1);

            // Waits two seconds after each saved page to space out requests.
            Thread.Sleep(2000);
            return strResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Encoding GetBlogEncoding()
        {
            return System.Text.Encoding.UTF8;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetUrlTip(string strTaskName)
        {
            // Only joins the thread prefix to the argument; nothing is fetched.
            return "http://bbs.dongman9.com/thread-" + strTaskName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTip(string strCurrentUrl)
        {
            // Same prefix join as GetUrlTip, applied to the current URL.
            var strCategory = "http://bbs.dongman9.com/thread-" + strCurrentUrl;
            return strCategory;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string ProcessCodeEmbeded(string strPageContent)
        {
            // Only &lt; and &gt; are decoded, so escaped tags become real markup; other entities
            // are left as they are.
            string str1 = strPageContent.Replace("&lt;", "<");
            str1 = str1.Replace("&gt;", ">");
            return str1;

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTitle(string strTaskName)
        {
            string strUrl = "http://bbs.dongman9.com/thread-"+strTaskName;
            string strPageContent = GetPageDefaultUTF8(strUrl);
            var doc = new HtmlAgilityPack.HtmlDocument()
            {
                OptionAddDebuggingAttributes = false,
                OptionAutoCloseOnEnd = true,
                OptionFixNestedTags = true,
                OptionReadEncoding = true
            };
            doc.LoadHtml(strPageContent);
            string strResult = "";

            var strCategoryNodes = doc.DocumentNode.QuerySelectorAll("title");

            if (strCategoryNodes.Count() > 0)
            {
                // The first title element's inner HTML is used; with no title element the result
                // stays empty.
                strResult = strCategoryNodes.ToArray()[0].InnerHtml;        
            }
            // The title is cut at the first full-width question mark, else at '?', else at '!',
            // else at a full-width exclamation mark, so "Name？more" becomes "Name"; a mark at
            // position 0 does not cut.
            int index = strResult.IndexOf("？");

            if (index > 0)
            {
                strResult = strResult.Substring(0, index);

            }
            else
            {
                index = strResult.IndexOf("?");
                if (index > 0)
                {
                    strResult = strResult.Substring(0, index);

                }
                else
                {
                    index = strResult.IndexOf("!");
                    if (index > 0)
                    {
                        strResult = strResult.Substring(0, index);

                    }
                    else
                    {
                        index = strResult.IndexOf("！");
                        if (index > 0)
                        {
                            strResult = strResult.Substring(0, index);
                        }
                    }
                }
            }
            // The title is then cut at the first opening lenticular bracket, unless it is the
            // first character.
            index = strResult.IndexOf("【");

            if (index > 0)
            {
                strResult = strResult.Substring(0, index);
            }
            // Everything from the first hyphen onward is dropped, so "Name-forum" becomes "Name".
            strResult = Regex.Replace(strResult, @"-.*$", "");
            strResult = Regex.Replace(strResult, @"\[.*?\]", "");
            strResult = Regex.Replace(strResult, @"【.*?】", "");
            strResult = RemoveFileNameInvalidChar.RemoveFileNameInvalidChars(RemoveFileNameInvalidChar.RemovePathInvalidChars(strResult));
            // Only trailing whitespace is trimmed; the result may be empty.
            strResult = strResult.TrimEnd();
            return strResult;
        }

    }
}
