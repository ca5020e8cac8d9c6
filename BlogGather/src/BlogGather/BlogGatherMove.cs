/*
 * Adapts the shared blog gatherer to the tiexue blog site, named BlogMove, and overrides page
 * processing. Seeding queues the keyword search page and then every stored URL at layer 0 in the
 * task database. For each fetched page, SaveFinalPageContent first harvests links from the block
 * chosen by the URL rule. It normalizes and filters those links, records new ones in the database
 * and queues them. Then, if a #blog_main element exists, it saves that element's HTML along with
 * the category and date read through the given rules.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using AU_HTML2TXT.BLL;
using Fizzler.Systems.HtmlAgilityPack;
using FormDelegate;
using HtmlAgilityPack;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;
using wojilu;


namespace BlogGather
{
    class BlogGatherMove : BlogGatherBase
    {
        protected override string GetUrlCss()
        {
            string strUrlCss = @"";
            return strUrlCss;
        }
        protected override void CheckLastAdsComment()
        {
            String strTaskPageUrl = "http://blog.tiexue.net/" + m_strTaskName + @".html";
            GetPageDefaultGB2312(strTaskPageUrl);
            // The flag is set and UpdateAdsComment is called on every run, whatever the fetched
            // page contains.
            m_bHaveAdsCommemt = true;
            UpdateAdsComment();
         
        }
     
        protected override string GetSiteEngName()
        {
            return @"BlogMove";//blog.tiexue.net
        }
        public BlogGatherMove() : base()
        {
        }
        public BlogGatherMove(String strWholeDbName, String strSiteName, String strNetService, TaskDelegate logInfoDelegate, TaskDelegate tdReport, BackgroundWorker backgroundWorker, String strAdsComment)
            : base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport,backgroundWorker, strAdsComment)
        {
        }//时政文化 , 专业时评
        protected override string GetCategoryCss()
        {
            return @"#articleContent";//div class="tab-con"
        }
        protected override string GetDateCss()
        {
            return @"span.atc-info";//span class="atc-info"
        }
        protected override string GetUrlFilterRule()
        {
            // The task name is prepended to the pattern, escaped, so a link passes the filter in
            // SaveFinalPageContent only where the keyword text directly precedes this path;
            // because the pattern is matched as a regular expression, its dots match any
            // character.
            string strUrlFilterRule = Regex.Escape(m_strTaskName) + @"blog.sina.com.cn/s/blog_";
            return strUrlFilterRule;
        }
        protected override void GatherInitFirstUrls(int nPagesInterval)
        {

            string strUrlStart = @"http://blog.tiexue.net/index.php?key=";
            string strStartUrl = strUrlStart + m_strTaskName + @"/";
            m_wd.AddUrlQueue(strStartUrl, GetReferer(), "");
            // Every row of the task database whose LayerNode is 0 is queued after the search page,
            // in row order; an empty result adds nothing more.
            DataSet dsUrlSearch = m_bllAU_LayerNode.GetList(m_strWholeDbName, "LayerNode=0");
            if (dsUrlSearch.Tables.Count > 0 && dsUrlSearch.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dsUrlSearch.Tables[0].Rows.Count; i++)
                {
                    string strLinkSearch = dsUrlSearch.Tables[0].Rows[i]["Url"].ToString();
                    m_wd.AddUrlQueue(strLinkSearch, GetReferer(), "");
                }
            }
        }

        protected override Encoding GetBlogEncoding()
        {
            // GB2312 matches GetPageDefaultGB2312, which CheckLastAdsComment and GetTitle use to
            // fetch this site.
            return Encoding.GetEncoding("gb2312");
        }
        public override String GetUrlTip(String strTaskName)
        {
            String strUrlTip = "http://blog.tiexue.net/index.php?key=" + strTaskName + "/";
            return strUrlTip;
        }
        public override String GetTip(String strUrl)
        {
            String strTip = @"来自铁血军事（媒体移动论坛）正文：\n" + strUrl;
            return strTip;
        }
        public override String GetTitle(String strTaskName)
        {
            String strUrl = "http://blog.tiexue.net/index.php?key=" + strTaskName + "/";
            String strContent = GetPageDefaultGB2312(strUrl);
            
            HtmlDocument doc = new HtmlDocument();
            doc.OptionAddDebuggingAttributes = false;
            doc.OptionAutoCloseOnEnd = true;
            doc.OptionFixNestedTags = true;
            doc.OptionReadEncoding = true;
            doc.LoadHtml(strContent);
            String strFinal = "";
            var nodes = doc.DocumentNode.SelectNodes(@"//title");
            if (!object.Equals(nodes, null))
            {
                strFinal = string.Join(@"\", nodes.Select(n => n.InnerText).ToArray()).Trim();
            }
            // Cuts everything from the last underscore on, e.g. A_B_C becomes A_B; with no
            // underscore, or one only at position 0, the title is kept whole.
            int nIndexTitle = strFinal.LastIndexOf("_");
            if (nIndexTitle > 0)
            {
                strFinal = strFinal.Substring(0, nIndexTitle);
            }
            // Removes this literal text wherever it occurs, not only at the start.
            strFinal = strFinal.Replace("(null) - ", "");
            strFinal = System.Text.RegularExpressions.Regex.Replace(strFinal, @"<.*?>", "");  //Description,keyword
            strFinal = System.Text.RegularExpressions.Regex.Replace(strFinal, @"[!@<>,;\(\)——…=]*", "");
            strFinal = strFinal.TrimEnd();
            return strFinal;
        }
        
        //抓取单个Url网页，解析并返回最终的正文内容。
        protected override string SaveFinalPageContent(string strCategoryFormRule, string strDateFormRule, string strUrlFormRule, string strUrlFinal, string strPageContent, ref String strCategory, ref String strTopicForMatch)
        {
            // A null document ends processing with a fixed not-found message instead of an empty
            // string.
            HtmlDocument doc = GetHtmlDocument(strPageContent);
            if (doc == null)
            {
                return "帖子内容不存在！";
            }
            // Only the first element matching the URL rule is scanned for links; with no match the
            // harvest is skipped and body extraction below still runs.
            var nodesNextList = Fizzler.Systems.HtmlAgilityPack.HtmlNodeSelection.QuerySelectorAll(doc.DocumentNode, strUrlFormRule);  //ul class="pages"
            if (nodesNextList.Count() > 0)
            {
                String strTopicContent = nodesNextList.ToArray()[0].InnerHtml;
                HtmlDocument docNextList = GetHtmlDocument(strTopicContent);
                String strParentUrl = (new Uri(strUrlFinal)).GetLeftPart(UriPartial.Path);
                DocumentWithLinks linksOut = HtmlToText.GetLinks(docNextList);
                // Union merges links and references and drops duplicates, so each distinct href is
                // processed once.
                foreach (String strHrefNext in linksOut.Links.Union(linksOut.References))
                {
                    if (!string.IsNullOrEmpty(strHrefNext))
                    {
                        String strUrlNormal = GetNormalizedLink(strParentUrl, strHrefNext);
                        if (!string.IsNullOrEmpty(strUrlNormal))
                        {
                            // A link is kept only when the filter pattern matches somewhere in the
                            // normalized URL.
                            MatchCollection matchs = Regex.Matches(strUrlNormal, GetUrlFilterRule(), RegexOptions.Singleline);
                            if (matchs.Count > 0)
                            {
                                String strHrefTitle = "";
                                // The anchor text is looked up first under the normalized URL and
                                // then under the raw href; it stays empty if neither key is
                                // present.
                                if (linksOut.m_dicLink2Text.Keys.Contains(strUrlNormal))
                                {
                                    strHrefTitle = linksOut.m_dicLink2Text[strUrlNormal];
                                }
                                if (strHrefTitle == "" && linksOut.m_dicLink2Text.Keys.Contains(strHrefNext))
                                {
                                    strHrefTitle = linksOut.m_dicLink2Text[strHrefNext];
                                }
                                // AddLayerNodeToSaveUrlToDB can change the title through ref; the
                                // URL is queued and logged only when it returns true, so a false
                                // result leaves the link unqueued.
                                bool bAdd = AddLayerNodeToSaveUrlToDB(m_strWholeDbName, strUrlNormal, ref strHrefTitle);//策略抓取：添加下一层网页深度到数据库中
                                if (bAdd)
                                {
                                    m_wd.AddUrlQueue(strUrlNormal, GetReferer(), "");
                                    PrintLog(@"博客抓取：将地址【" + strHrefTitle + @"】保存进数据库。");
                                }
                            }
                        }
                    }
                }
            }
            //最终详细页
            var nodesFinalInfo = Fizzler.Systems.HtmlAgilityPack.HtmlNodeSelection.QuerySelectorAll(doc.DocumentNode, @"#blog_main");//blog_main
            {
                string strFinal = "";
                if (nodesFinalInfo.Count() > 0)
                {
                    // Only the first #blog_main element is used; its raw inner HTML is passed
                    // back through strTopicForMatch and saved after filtering.
                    String strInfoContent = nodesFinalInfo.ToArray()[0].InnerHtml;
                    strTopicForMatch = strInfoContent;
                    strInfoContent = Filter.FilterAll(strInfoContent);
                    // Category and date are read from the whole document through the rules passed
                    // in, not from the body block.
                    strCategory = GetCategoryContent(doc, strCategoryFormRule);
                    DateTime dDateContent = GetDateContent(doc, strDateFormRule);
                    strFinal=UpdateLayerNodeToSaveFinalPageContent(strUrlFinal, strInfoContent, strCategory, dDateContent, "");
                }
                // Returns the result of UpdateLayerNodeToSaveFinalPageContent, or an empty string
                // when the page has no #blog_main.
                return strFinal;
            }
 
        }
    }
}
