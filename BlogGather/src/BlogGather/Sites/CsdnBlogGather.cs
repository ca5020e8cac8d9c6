/*
 * CSDN-specific gatherer for BlogGatherBase. It supplies CSS selectors and builds every address
 * under blog.csdn.net/ followed by the blog name in m_strTaskName. GatherInitFirstUrls queues only
 * listing page 1 into m_wd. When SaveUrlToDB later gets a JSON region containing "loadYardList",
 * it reads the last page number and AddListPageUrls queues the rest. SaveUrlToDB also turns each
 * post entry of the JSON into a post URL and queues it or logs it as already collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FormDelegate;
using GarmeVan.Logic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using System.ComponentModel;
using HtmlAgilityPack;
using Newtonsoft.Json.Linq;


namespace BlogGather.Sites
{
    class CsdnBlogGather : BlogGatherBase
    { 
        protected override string GetUrlCss() {
            return "nav.nav_page a";
        }
        /// <summary>
        /// Empty, so this class leaves m_bHaveAdsCommemt unchanged.
        /// </summary>
        protected override void CheckLastAdsComment() {
            
        }
        protected override string GetReferer() {
            return "http://blog.csdn.net/"+m_strTaskName +"/";
        }
        protected override bool CheckAdsComment(string PageString, string withinClass) {
            // With Singleline the lazy group can span lines, and only the first match is used,
            // running from the details block to the ad_cen id attribute.
            string adsSelector = "id=\"article_details\" class=\"details(.*?)id=\"ad_cen\"";
            MatchCollection mc = Regex.Matches(PageString, adsSelector, RegexOptions.Singleline);
            string strdivs = "";
            if (mc.Count > 0)
            {
                strdivs = mc[0].Groups[0].Value;
                // Drops the last character of the match, which is the closing quote of the ad_cen
                // attribute.
                strdivs = strdivs.Substring(0, strdivs.Length - 1);
                strdivs = this.GetPageDefaultGB2312(strdivs); 
            }
            bool result = false;
            // Contains throws if m_strAdsComment is null, so the ad comment must be set before
            // posts are checked.
            if (strdivs.Contains(m_strAdsComment))
            {
                result = true;
            }
            return result;
        }
        protected override string GetSiteEngName() {
            return "CSDN.NET";
        }
        public CsdnBlogGather()
        {

        }
        public CsdnBlogGather(string strWholeDbName,
                                         string strSiteName,
                                         string strNetService,
                                         TaskDelegate logInfoDelegate,
                                         TaskDelegate tdReport,
                                         BackgroundWorker backgroundWorker,
                                         string strAdsComment)
            : base(strWholeDbName,strSiteName,strNetService,logInfoDelegate,tdReport,backgroundWorker,strAdsComment) {
                 
        }
 
        protected override string GetCategoryCss() {
            return "span.link_categories a";
        }
        protected override string GetDateCss() {
            return "span.link_postdate";
        }
        protected override string GetMainContentCss() {
            return "span.link_view";
        }
        protected override string GetUrlFilterRule() {
            // The lazy group stops at the first slash after the blog name.
            return "article_details_"+m_strTaskName+"(.*?)/";
        }
        protected override bool SaveUrlToDB(string jsonRegionString, string strJsonArray, string strSubmit,DoWorkEventArgs e) {
            // Property values are taken in document order. Index 1 must hold the post array, and
            // index 4 the last page number.
            JObject o = JObject.Parse(strJsonArray);
            IEnumerable<JProperty> pvalue = o.Properties();
            string[] jsonTable = pvalue.Select(pp => pp.Value.ToString()).ToArray();
            if (jsonRegionString.Contains("loadYardList"))
            {
                // int.Parse throws on a non-numeric value, and fewer than five properties throws
                // an index error.
                AddListPageUrls(int.Parse(jsonTable[4]));
            }
            JArray jsonObject = (JArray)JsonConvert.DeserializeObject(jsonTable[1]);
            foreach (JToken val in jsonObject)
            {
                string NeedCollectUrl = "http://blog.csdn.net/" + m_strTaskName + "/" + val["id"].ToString();
                string strTitle = val["title"].ToString();
                // When the title is empty or equals this fixed label, title2 is used instead after
                // its HTML is stripped.
                if (string.IsNullOrEmpty(strTitle) || strTitle == "删除收藏")
                {
                    strTitle = val["title2"].ToString();
                    strTitle=this.StripHTML2(strTitle);
                }
                if (strTitle.Length>35)
                {
                    strTitle = strTitle.Substring(0, 35);
                }
                // The title is passed by ref and may be changed. A post is queued when this
                // returns true or no ad comment has been seen; otherwise it is only logged.
                bool bNeedToAdd = AddLayerNodeToSaveUrlToDB(m_strWholeDbName, NeedCollectUrl, ref strTitle);
                if (bNeedToAdd||(!m_bHaveAdsCommemt)){
                    this.m_wd.AddUrlQueue(NeedCollectUrl,this.GetReferer(),"");
                    this.PrintLog("已将 《" + strTitle + "》 添加入队列，正在采集这篇博文...");
                }
                else{
                    this.PrintLog("已发现 《" + strTitle + "》 这篇博文，该博文已被收录，不再重复采集这篇文章...");
                }
                
            }
            // Returns false in every case.
            return false;
        }
        protected override void GatherInitFirstUrls(int i)
        {
            // The argument i is not used. The blog's home page is fetched through GetTitle before
            // page 1 is queued.
            GetTitle(this.m_strTaskName);
            string url = "http://blog.csdn.net/"+this.m_strTaskName +"/"+"article/list/"+ "{0}";
            string urlreal = string.Format(url, 1);
            this.m_wd.AddUrlQueue(urlreal, GetReferer(), "");
        }
        protected void AddListPageUrls(int nLastPage)
        {
            string url = "http://blog.csdn.net/"+this.m_strTaskName +"/"+"article/list/"+ "{0}";
            // Page 1 is already queued by GatherInitFirstUrls, so this counts down to 2. For
            // example, nLastPage = 4 queues pages 4, 3 and 2, and any value of 1 or less queues
            // nothing.
            for (int i = nLastPage; i > 1; i--)
            {
                string urlreal = string.Format(url, i);
                this.m_wd.AddUrlQueue(urlreal, GetReferer(), "");
            }
        }

        protected override Encoding GetBlogEncoding() {
            return Encoding.UTF8;
        }

        public override string GetUrlTip(string key) {
            return "http://blog.csdn.net/" + key + "/";
        }

        public override string GetTip(string key) {
            return "您正在获取 http://blog.csdn.net/ 的相关信息...\r\n" + key;
        }

        public override string GetTitle(string key) {
            string strUrl = "http://blog.csdn.net/"  + key + "/";
            string pageContent = GetPageDefaultUTF8(strUrl);
            HtmlAgilityPack.HtmlDocument hap = new HtmlAgilityPack.HtmlDocument {
                OptionAddDebuggingAttributes = false,
                OptionAutoCloseOnEnd = true,
                OptionFixNestedTags = true,
                OptionReadEncoding = true
            };
            hap.LoadHtml(pageContent);
            string strTitle = "";
            HtmlNodeCollection allTitleNode = hap.DocumentNode.SelectNodes("//title");
            if (!object.Equals(allTitleNode, null))
            {
                strTitle = string.Join("",
                                       (allTitleNode.Select(o => o.InnerText)).ToArray()).Trim();
            }
            int nTitleIndex = strTitle.IndexOf("-_-");
            // The title is cut only when the marker appears after position 0.
            if (nTitleIndex>0)
            {
                strTitle = strTitle.Substring(0, nTitleIndex);
            }
            // Unlike BlogGatherSite.GetTitle, no invalid file-name characters are removed here.
            strTitle = Regex.Replace(strTitle, ConstantValues.ReEmpty, "");
            strTitle = Regex.Replace(strTitle, ConstantValues.ReBrEmpty, "");
            strTitle = strTitle.TrimEnd();
            return strTitle;
        }
    }
}
