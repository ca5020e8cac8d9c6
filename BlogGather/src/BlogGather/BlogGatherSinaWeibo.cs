/*
 * Pages through one account's post feed with a saved site cookie, records post links in the
 * layer-node table, and later turns each fetched post page into stored HTML and a short title.
 * GatherInitFirstUrls calls GetTitle first, because that sets the user id which both the feed URLs
 * built by AddNextLists and the link filter depend on. Each downloaded feed chunk comes back
 * through SaveUrlToDB, which queues the next chunk and the matching post links. Each post page
 * then goes through SaveFinalPageContent, which cuts the embedded page fragment out of its script
 * wrapper and hands the post and profile parts to UpdateLayerNodeToSaveFinalPageContentWeibo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HtmlAgilityPack;
using System.ComponentModel;
using System.Threading;
using System.Net;
using FormDelegate;
using JALVORIA;
using JALVORIA.Model;
using System.Data;
using Fizzler.Systems.HtmlAgilityPack;
using System.Text.RegularExpressions;
using BlogGather;
using System.IO;


namespace BlogGather
{
    public class BlogGatherSinaWeibo : BlogGatherBase
    {
        /// <summary>
        /// Counts links in a row that AddLayerNodeToSaveUrlToDB did not save while
        /// m_bHaveAdsCommemt is set; reaching 15 makes SaveUrlToDB move the feed position forward
        /// and restart.
        /// </summary>
        private int m_nAdsCommentRunCount;
        private int m_nReserved1;
        /// <summary>
        /// Position in the feed, three requests per page; AddNextLists reads it to build the next
        /// request URL and then increments it.
        /// </summary>
        private int m_nScrollDownCount;
        private string m_strGroupRefer;
        /// <summary>
        /// Stays empty until GetTitle finds the uid marker on the profile page; it is spliced into
        /// the feed URLs and into the post-link filter.
        /// </summary>
        private string m_strMyUserId;
        private string m_strLoginName;
        private int m_nReserved2;

        protected override void CheckLastAdsComment()
        {

        }

        protected override string GetSiteEngName()
        {
            return "sina_weibo";
        }

        protected override string GetMainContentCss()
        {
            return "div.WB_text.W_f14";
        }


        /// <summary>
        /// Leaves the login name empty, whereas the other constructor sets a fixed one unless
        /// userType is "example".
        /// </summary>
        public BlogGatherSinaWeibo()
        {
            Console.WriteLine("BlogGatherSinaWeibo()");

            m_strGroupRefer = "";
            m_strMyUserId = "";
            m_strLoginName = "";
        }


        public BlogGatherSinaWeibo(string strWholeDbName, string strSiteName, string strNetService, TaskDelegate logInfoDelegate, TaskDelegate tdReport,
            BackgroundWorker backgroundWorker, string strAdsComment)
            : base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {

            Console.WriteLine("BlogGatherSinaWeibo()");

            m_strGroupRefer = "";
            m_strMyUserId = "";
            m_strLoginName = "sample_user01";

            if (strNetService == "example")
            {
                m_strLoginName = "";
            }

        }

        protected override string GetReferer()
        {
            return "";
        }

        //检查链接
        protected override bool CheckAdsComment(string strUrl, string strUrlRule)
        {
            // The result is true on every path, whether or not the URL contains m_strAdsComment.
            bool bResult = true;

            if (strUrl.Contains(m_strAdsComment))
            {
                bResult = true;
            }

            return bResult;
        }

        //保存且添加到数据库
        protected override bool SaveUrlToDB(string strFatherUrl, string strContent, string strDate, DoWorkEventArgs ee)
        {
            bool bRestart = false;
            int nCount, nRemainder, nWholeCount;
            // After 15 links in a row were not saved, the feed position is moved on from the
            // stored article count so paging continues past posts already held. Example: 47 stored
            // articles gives remainder 2 and 45/15 = 3 full chunks; if the position is below 3 it
            // jumps to 3, otherwise it just steps by one.
            if (m_nAdsCommentRunCount >= 15)
            {

                nCount = GetCurrentArticlesCount(m_strWholeDbName);
                nRemainder = nCount % 15;
                nWholeCount = (nCount - nRemainder) / 15;
                if (nWholeCount > m_nScrollDownCount)
                {
                    m_nScrollDownCount = nWholeCount;
                }
                else
                {
                    m_nScrollDownCount++;
                }

                bRestart = true;
                m_nAdsCommentRunCount = 0;
            }
            // The next feed chunk is queued on every call, so each processed chunk leads to the
            // following one.
            AddNextLists();
            if (bRestart)
            {
                // On a restart this chunk's links are skipped and false is returned.
                return false;
            }

            // The feed response carries escaped HTML, so it is unescaped before parsing.
            strContent = Regex.Unescape(strContent);
            string strUrlFilterRule = GetUrlFilterRule();
            HtmlDocument doc = GetHtmlDocument(strContent);
            string sURL = GetUrlLeftPart(strFatherUrl);
            DocumentWithLinks links = HtmlToText.GetLinks(doc);
            bool bQueueFinished = true;
            List<string> listNormalizedLinks = new List<string>();
            foreach (string link in links.Links.Union(links.References))
            {
                if (!string.IsNullOrEmpty(link))
                {

                    string strLink = GetNormalizedLink(sURL, link);
                    if (!string.IsNullOrEmpty(strLink))
                    {
                        MatchCollection mscLink = Regex.Matches(strLink, strUrlFilterRule, RegexOptions.Singleline);
                        if (mscLink.Count > 0)
                        {
                            string strTitle = "";
                            // The title is looked up first by any key that contains the normalized
                            // link, then by an exact match on the raw link, trimmed.
                            foreach (string strKey in links.m_dicLink2Text.Keys)
                            {
                                if (strKey.Contains(strLink))
                                {
                                    strTitle = links.m_dicLink2Text[strKey];
                                    break;
                                }
                            }
                            if (strTitle == "")
                            {
                                if (links.m_dicLink2Text.Keys.Contains(link))
                                {
                                    strTitle = links.m_dicLink2Text[link].TrimEnd().TrimStart();
                                }
                            }
                            // listNormalizedLinks stops the same link being handled twice within
                            // one chunk, since Links and References can both hold it.
                            if (!listNormalizedLinks.Contains(strLink))
                            {
                                listNormalizedLinks.Add(strLink);
                                bool bSave = AddLayerNodeToSaveUrlToDB(m_strWholeDbName, strLink, ref strTitle);
                                // bQueueFinished stays true only when no link in this chunk was
                                // new to m_queueCheckUrls.
                                if (!m_queueCheckUrls.Contains(strLink))
                                {
                                    bQueueFinished = false;
                                    m_queueCheckUrls.Enqueue(strLink);
                                }


                                // Post pages are queued for download with no cookie when saved, or
                                // whenever m_bHaveAdsCommemt is off; otherwise the unsaved streak
                                // grows toward the restart threshold.
                                if (bSave || (!m_bHaveAdsCommemt))
                                {
                                    m_wd.AddUrlQueue(strLink, GetReferer(), "");
                                }
                                else
                                {
                                    m_nAdsCommentRunCount++;
                                    PrintLog("add_title(" + strTitle + "):NoAdsComment");
                                }

                            }
                        }
                    }
                }
            }
            // Past 200 entries the oldest 100 are dropped, which keeps the duplicate check bounded
            // but lets very old links count as new again.
            if (m_queueCheckUrls.Count > 200)
            {
                for (int i = 0; i < 100; i++)
                {
                    m_queueCheckUrls.Dequeue();
                }
            }
            return bQueueFinished;

        }



        protected override string GetUrlFilterRule()
        {
            // Accepts only links made of the site root, the user id, a slash and exactly nine more
            // characters to the end; with an id of 123, "…/123/AbCdEfGhI" matches but a
            // ten-character tail does not.
            return @"^http://weibo.com/" + m_strMyUserId + @"/[\s\S]{9}$";
        }

        private string AddNextLists()
        {



            // The lookup does not check for the key; GatherInitFirstUrls checks for the cookie
            // before the first call.
            SiteLoginCookieInfo cookieInfo = m_dicSite2Cookie["sina_weibo"];
            // Each page number is fetched in three steps chosen by the position modulo 3: the page
            // request itself, then two follow-up requests with pagebar 0 and 1. Example: position
            // 4 gives 4 % 3 = 1 and page 4 / 3 + 1 = 2 with pagebar 0; position 5 gives page 2
            // with pagebar 1; position 6 starts page 3.
            if (m_nScrollDownCount % 3 == 0)
            {
                int nPageNo = m_nScrollDownCount / 3 + 1;
                // In the first step page is one less than pre_page, so position 0 asks for page 0
                // with pre_page 1.
                string strUrl = "http://weibo.com/p/aj/v6/mblog/mbloglist?domain=100505&profile_ftype=1&is_ori=1&pre_page=" + nPageNo + "&page=" + (nPageNo - 1) + "&id=1005050000000001&script_uri=/" + m_strMyUserId + "&feed_type=0";
                m_wd.AddUrlQueue(strUrl, GetReferer(), cookieInfo.strCookie);
            }
            else if (m_nScrollDownCount % 3 == 1)
            {
                int nPageNo = m_nScrollDownCount / 3 + 1;
                string strUrl = "http://weibo.com/p/aj/v6/mblog/mbloglist?domain=100505&profile_ftype=1&is_ori=1&pre_page=" + nPageNo + "&page=" + nPageNo + "&pagebar=0&id=1005050000000001&script_uri=/" + m_strMyUserId + "&feed_type=0";
                m_wd.AddUrlQueue(strUrl, GetReferer(), cookieInfo.strCookie);
            }
            else
            {
                int nPageNo = m_nScrollDownCount / 3 + 1;
                string strUrl = "http://weibo.com/p/aj/v6/mblog/mbloglist?domain=100505&profile_ftype=1&is_ori=1&pre_page=" + nPageNo + "&page=" + nPageNo + "&pagebar=1&id=1005050000000001&script_uri=/" + m_strMyUserId + "&feed_type=0";
                m_wd.AddUrlQueue(strUrl, GetReferer(), cookieInfo.strCookie);
            }

            m_nScrollDownCount++;
            return "";
        }

        protected override void GatherInitFirstUrls(int nPageIndex)
        {

            // Without a stored cookie for the site nothing is queued.
            if (!m_dicSite2Cookie.Keys.Contains("sina_weibo"))
            {
                return;
            }


            // Called for its side effect of setting m_strMyUserId, which AddNextLists needs.
            GetTitle(m_strTaskName);
            AddNextLists();


            DataSet dsC = m_bllAU_LayerNode.GetList(m_strWholeDbName, "");
            // When the table already holds more than one row, the group referer is left unset.
            if (dsC.Tables[0].Rows.Count > 1)
            {
                return;
            }


            SiteLoginCookieInfo cookieInfo = m_dicSite2Cookie["sina_weibo"];

            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            Int64 unixtime = (Int64)ts.TotalMilliseconds;
            string strMilliseconds = "_" + unixtime.ToString();

            string strUrl = "http://weibo.com/mygroups?gid=77864671014086&wvr=5&leftnav=1&refer=headav_messagecenter&mod=groups";

            m_strGroupRefer = "http://d.weibo.com/1087030002_2995_1003_0#_0" + strUrl + @"";
        }

        /// <summary>
        /// Sends a UTF-8 POST with cookies parsed from a "name=value; name=value" string and
        /// returns the whole response body as text.
        /// </summary>
        public string PostHttp(string strUrl, string strPostData, string strContentType, string strCookie, string strReferrer)
        {
            CookieContainer cookieContainer = new CookieContainer();//设置Cookie实例对象 
            cookieContainer.PerDomainCapacity = 50;
            string[] innerCoolies = strCookie.Split(';');

            // Repeated pairs are added once; pieces without '=' are skipped, and only the text
            // between the first and second '=' becomes the value, with "@#" removed.
            foreach (string strOneCookie in innerCoolies.Distinct())
            {
                string[] OnePartOneCookie = strOneCookie.Split('=');
                if (OnePartOneCookie.Length > 1)
                {
                    string strValue = OnePartOneCookie.Length > 1 ? OnePartOneCookie[1].Trim().Replace("@#", "") : "";
                    Cookie _Cookie = new Cookie(OnePartOneCookie[0].Trim(), strValue);
                    // One of three fixed host names is the cookie domain when the URL contains it;
                    // otherwise the URL's own host is.
                    if (strUrl.Contains("sogou.com"))
                    {
                        _Cookie.Domain = "sogou.com";
                    }
                    else if (strUrl.Contains("zhihu.com"))
                    {
                        _Cookie.Domain = "zhihu.com";
                    }
                    else if (strUrl.Contains("mydrivers.com"))
                    {
                        _Cookie.Domain = "mydrivers.com";
                    }
                    else
                    {
                        _Cookie.Domain = new Uri(strUrl).Host;
                    }
                    cookieContainer.Add(_Cookie);
                }
            }
            HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(strUrl);
            httpReq.ContentType = strContentType;
            httpReq.Method = "POST";
            // 20 second timeout; Expect100Continue is off so the body goes out with the headers
            // instead of waiting for a 100 reply.
            httpReq.Timeout = 20000;
            httpReq.CookieContainer = cookieContainer;
            httpReq.Referer = "http://d.weibo.com/231662" + strReferrer + "#_loginLayer_1358590399895";
            httpReq.Accept = "*/*";
            httpReq.UserAgent = "Mozilla/5.0 (Windows NT 5.1) AppleWebKit/537.1 (KHTML, like Gecko) Chrome/21.0.1180.89 Safari/537.1";
            httpReq.ServicePoint.Expect100Continue = false;

            byte[] post = Encoding.UTF8.GetBytes(strPostData);
            httpReq.ContentLength = post.Length;
            httpReq.GetRequestStream().Write(post, 0, post.Length);
            HttpWebResponse response = (HttpWebResponse)httpReq.GetResponse();
            StreamReader sr = new StreamReader(response.GetResponseStream());
            string finalResult = sr.ReadToEnd();
            response.Close();
            sr.Close();
            httpReq.Abort();
            response.Close();
            return finalResult;


        }




        //保存具体网页正文
        protected override string SaveFinalPageContent(string strCateCss, string strDateCss, string strMainContentCss,
            string strCurrentPageUrl, string strContent, ref string title, ref string contentpage)
        {
            string strResult = "";
            string strMainContent = "";
            string strRes1 = "";

            try
            {
                // Literal "\t" escape pairs are removed before unescaping so they don't turn into
                // tab characters.
                strRes1 = strContent.Replace("\\t", "");

                strRes1 = Regex.Unescape(strRes1);

                string strFindBegin = "<script>STK && STK.pageletM && STK.pageletM.view({\"pid\":\"pl_content_hisMicroblog\",\"js\":[\"home:style\\/js\\/module\\/page_new\\/profile.js?version=3diwivu\"],\"css\":[\"home:style\\/css\\/module\\/page_new\\/profile.css?version=3diwivu\"],\"html\":\"";
                int nFindFirst = strRes1.IndexOf(strFindBegin);
                // The marker must be found past index 0; if any step below fails, strContent keeps
                // the full page and is parsed as is.
                if (nFindFirst > 0)
                {
                    string strRes2= strRes1.Substring(nFindFirst, strRes1.Length - nFindFirst);
                    int nFindEnd = strRes2.IndexOf("<\\/script>");
                    if (nFindEnd > 0)
                    {
                        // nFindEnd is measured from the marker, so this keeps everything up to
                        // three characters before the escaped closing script tag, which cuts off
                        // the end of the JSON wrapper.
                        strRes2 = strRes1.Substring(nFindFirst,nFindEnd - 3);
                        strRes2 = strRes2.Replace(strFindBegin,"");
                        string strFindPageBox = "<div class=\\\"WB_cardwrap S_bg2\\\" >";
                        int nFindPageBox = strRes2.IndexOf(strFindPageBox);
                        // Only the text after the card-wrapper div opening is kept as the content
                        // to parse.
                        if (nFindPageBox > 0)
                        {
                            strContent = strRes2.Substring(nFindPageBox + strFindPageBox.Length, strRes2.Length - nFindPageBox - strFindPageBox.Length);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }


            HtmlDocument HDoc = GetHtmlDocument(strContent);

            if (HDoc == null)
            {
                return "doc == null or strContent == null";
            }




            var nodesSelected = HDoc.DocumentNode.QuerySelectorAll(strMainContentCss);


            // Only the first node matching the post-text selector is used.
            if (nodesSelected.Count() > 0)
            {
                strMainContent = nodesSelected.ToArray()[0].OuterHtml;

                strMainContent = StripJs(strMainContent);
                strMainContent = ProcessCodeEmbeded(strMainContent);
                //需要特殊处理-----
                strMainContent = strMainContent.Replace("node-type=\"feed_list_options\"", "nodata=\"\"");
                strMainContent = strMainContent.Replace("node-type=\"feed_list_face_options\"", "nodata=\"\"");
            }

            string strUserInfoCtrl = "";
            nodesSelected = HDoc.DocumentNode.QuerySelectorAll("div.WB_innerwrap");


            // The first WB_innerwrap block is reduced to text and passed on as the title source
            // and header of the stored content.
            if (nodesSelected.Count() > 0)
            {
                strUserInfoCtrl = nodesSelected.ToArray()[0].OuterHtml;

                strUserInfoCtrl = StripJs(strUserInfoCtrl);
                strUserInfoCtrl = ProcessCodeEmbeded(strUserInfoCtrl);

                strUserInfoCtrl = StripHTML2(strUserInfoCtrl);
            }

            DateTime dtNow = DateTime.Now;
            // The node id is that of the row saved for the page address.
            string strNodeId = Convert.ToString(Maticsoft.DBUtility.DbHelperSQLite.GetSingle(m_strWholeDbName, "select AU_LayerNodeID from AU_LayerNode where AU_UrlAddress=@url", new System.Data.SQLite.SQLiteParameter("@url", strCurrentPageUrl)));
            strResult = UpdateLayerNodeToSaveFinalPageContentWeibo(strNodeId, strMainContent,
                strUserInfoCtrl, dtNow);

            return strResult;

        }


        /// <summary>
        /// Finds the node row by id, stores the profile text and post HTML together, marks the node
        /// visited, and sets a title from the profile text. A node id that is not a number becomes
        /// -1 and matches no row, and then the text comes back unchanged and untrimmed.
        /// </summary>
        protected string UpdateLayerNodeToSaveFinalPageContentWeibo(string strNodeId, string strMainContent,
            string contentpage, DateTime dtNow)
        {
            int nNodeId;
            if (!int.TryParse(strNodeId, out nNodeId))
            {
                nNodeId = -1;
            }

            DataSet dsTemp = m_bllAU_LayerNode.GetList(m_strWholeDbName, "AU_LayerNodeID = " + nNodeId.ToString() + " ");
            // Image links on two hosts are rewritten to a third host before saving.
            strMainContent = strMainContent.Replace(@"http://imgsrc.baidu.com", @"http://wan.ifeng.com");
            strMainContent = strMainContent.Replace(@"http://image101.360doc.com", @"http://wan.ifeng.com");
            if (dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
            {
                int nId = Convert.ToInt32(dsTemp.Tables[0].Rows[0]["AU_LayerNodeID"].ToString(), 10);
              
                AU_LayerNode node = m_bllAU_LayerNode.GetModel(m_strWholeDbName, nId);

                node.AU_IsVisit = 1;
                // A fixed visitor-counter phrase and the fetch time go into the reserve fields.
                node.AU_ReserveNStr1 = "/你是这篇文章的第  个访问者！/";
                node.AU_ReserveDateTime1 = dtNow;

                string strFinalContent = "<div class=\"weiboContent\">" + contentpage +
                            @"</div>
                            <div class=""weiboInfo"">"
                            + strMainContent;

                node.AU_UrlContent = strFinalContent;
                // Numeric entities are removed in three passes; the last also catches forms
                // without "&" or ";", so "&#8203;abc" and "#8203abc" both end up as "abc".
                contentpage = Regex.Replace(contentpage, "&#\\d+;", "");
                contentpage = Regex.Replace(contentpage, "#x\\d+;", "");

                contentpage = Regex.Replace(contentpage, "x?#\\d+;?", "");
                contentpage = RemoveFileNameInvalidChar.RemoveFileNameInvalidChars(RemoveFileNameInvalidChar.RemovePathInvalidChars(contentpage));

                // Titles are capped at 35 characters, after removing characters invalid in paths
                // and file names.
                if (contentpage.Length>35)
                {
                    contentpage = contentpage.Substring(0,35);
                }
                node.AU_UrlTitle = contentpage;

                m_bllAU_LayerNode.Update(m_strWholeDbName, node);

                // Waits 10 ms after each update.
                Thread.Sleep(10);
            }

            return contentpage;
        }



        protected override Encoding GetBlogEncoding()
        {
            return Encoding.UTF8;
        }

        public override string GetUrlTip(string url)
        {
            // Profile page URL for an account, with is_all=1 as in GetTitle's request.
            return @"http://weibo.com/" + url + "?is_all=1";
        }

        public override string GetTip(string url)
        {
            return "http://weibo.com/" + url;
        }







        /// <summary>
        /// Treats strAccount as an account path: it fetches that profile
        /// page with the stored cookie and returns the page title cut down to the account name.
        /// Without a cookie it returns a fixed error string instead.
        /// </summary>
        public override string GetTitle(string strAccount)
        {
            if (!m_dicSite2Cookie.Keys.Contains("sina_weibo"))
            {
                return @"should have cookies[site_id:5]";
            }
            SiteLoginCookieInfo cookieInfo = m_dicSite2Cookie["sina_weibo"];
            if (string.IsNullOrEmpty(cookieInfo.strCookie))
            {
                return @"should have cookies[site_id:5]";
            }
            string strUrl = @"http://weibo.com/" + strAccount + "?is_all=1";
            string strHtml = GetPageDefaultUTF8(strUrl);

            string strFindUid = "$CONFIG['uid']='";
            int nIndexFind = strHtml.IndexOf(strFindUid);
            // The marker must appear past index 0; only then does the account path become the user
            // id used elsewhere.
            if (nIndexFind > 0)
            {
                m_strMyUserId = strAccount;
            }

            HtmlDocument titleDoc = new HtmlDocument();
            titleDoc.OptionAddDebuggingAttributes = false;
            titleDoc.OptionAutoCloseOnEnd = true;
            titleDoc.OptionFixNestedTags = true;
            titleDoc.OptionReadEncoding = true;
            titleDoc.LoadHtml(strHtml);

            string strTitle = "";
            HtmlNodeCollection titleNodes = titleDoc.DocumentNode.SelectNodes("//title");
            if (titleNodes != null)
            {
                strTitle = string.Join(" ", titleNodes.Select(node => node.InnerText).ToArray()).Trim();
            }

            // Example: a page title "X的微博_微博" becomes "X_微博" after the first replace and then "X"
            // after the cut at "_微博".
            if (strTitle.Contains("的微博"))
            {
                strTitle = strTitle.Replace("的微博", "");
            }
            if (strTitle.Contains("_微博"))
            {
                int nIndexEnd = strTitle.IndexOf("_微博");
                strTitle = strTitle.Substring(0, nIndexEnd);
            }
            strTitle = strTitle.Replace("\r\n", "");
            strTitle = Regex.Replace(strTitle, "&#\\d+;", "");
            strTitle = Regex.Replace(strTitle, "#x\\d+;", "");
            strTitle = strTitle.TrimStart();
            strTitle = strTitle.TrimEnd();
            // Anything from the first '|' on is dropped, and the rest is trimmed again.
            if (strTitle.Contains("|"))
            {
                int nIndexSplit = strTitle.IndexOf("|");
                strTitle = strTitle.Substring(0, nIndexSplit);
            }
            strTitle = strTitle.TrimStart();
            strTitle = strTitle.TrimEnd();
            // A title containing "404" is taken as a missing page and the account path is returned
            // instead, which also catches a real name containing those digits.
            if (strTitle.Contains("404"))
            {
                strTitle = strAccount;
            }

            return strTitle;

        }
    }
}
