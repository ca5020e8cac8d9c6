/*
 * Gathers posts from one blog site for a task whose name is held in m_strTaskName.
 * GatherInitFirstUrls must run first: it fetches the task page once through GetListCode and once
 * through GetPageSuffix. It stores the suffix in m_strPageSuffix and queues numbered list-page
 * URLs on m_wd. The other overrides supply CSS selectors, the URL filter, GB2312 encoding, and the
 * title and category text for each post. CheckAdsComment rebuilds a post URL with the stored
 * suffix and reports whether m_strAdsComment appears in that page.
 */
using System;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using BlogEngine.CommonHelper;

using System.Text;
using System.Collections.Generic;

using System.Linq;
using Fizzler.Systems.HtmlAgilityPack;
using System.ComponentModel;
using FormDelegate;

namespace BlogGatherSites
{
    class TaskListGather : BlogGather.BlogGatherBase
    {
        /// <summary>
        /// Empty until GatherInitFirstUrls sets it, so a CheckAdsComment call before that builds
        /// its URL with no suffix.
        /// </summary>
        string m_strPageSuffix;
        protected override string GetUrlCss()
        {
            return 
            "嵩巳弳瀶炤忀犜" +
            "縌" +
            "歨婆彻尌妐崨邱呲府妅嶣"
            ;
        }

        /// <summary>
        /// Left empty, so this site does no last-ads-comment check.
        /// </summary>
        protected override void CheckLastAdsComment() { }

        protected override string GetSiteEngName()
        {
            return "@姥彭弑灀昈兙↑";
        }


        public TaskListGather() :
            base()
        {
            // Both constructors do the same setup, so either entry point leaves the suffix empty
            // until the first gathering run.
            BlogEngine.CommonHelper.Common.AddInternetExplorerEmulate();
            m_strPageSuffix = "";

        }

        public TaskListGather(string strWholeDbName, string strSiteName, string strNetService, FormDelegate.TaskDelegate logInfoDelegate, FormDelegate.TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment) :
            base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {
            BlogEngine.CommonHelper.Common.AddInternetExplorerEmulate();
            m_strPageSuffix = "";
        }

        protected override bool CheckAdsComment(string strTaskID, string strLinkTitleUrl)
        {

            // Only the last path segment is used; for "x/y/123.html" it is "123.html", which
            // becomes "123" after the ".html" strip below.
            string[] list = strLinkTitleUrl.Split(new Char[] { '/' });
            string ServerPublicUrl = list[list.Length - 1];

            // When the fixed marker is present, only the marker is removed and any ".html" stays
            // in the segment.
            if (ServerPublicUrl.Contains("丰乳肥臀"))
            {
                ServerPublicUrl = ServerPublicUrl.Replace("丰乳肥臀", "");

            }
            else
            {
                ServerPublicUrl = ServerPublicUrl.Replace(".html", "");
            }

            // The post URL is rebuilt from the task name, the trimmed segment and the page suffix,
            // so a suffix that GetPageSuffix did not find leaves the URL unsuffixed.
            string strLinkTitleUrlForRE = "掬丰乵乺久但" + m_strTaskName + "/" + ServerPublicUrl + "更乤上世勇娩定" + m_strPageSuffix;


            string str = GetPageDefaultGB2312(strLinkTitleUrlForRE);
            bool bolIsComment = false;
            // The post counts as commented when the fetched page text contains the ads comment
            // anywhere, with no position or element check.
            if (str.Contains(m_strAdsComment))
                bolIsComment = true;

            return bolIsComment;
        }
        protected override string GetCategoryContent(HtmlDocument doc, string strCategoryCss)
        {
            // This default is returned when the selector matches nothing, the start marker is
            // missing, or the cut text trims to empty.
            string strResult = "冩説執眱签灿嗸朙";

            var cateResult = doc.DocumentNode.QuerySelectorAll(strCategoryCss); //category
            if (cateResult.Count() > 0)
            {
                // Only the first matching element is read, even if the selector matches several.
                string strCategoryXx = cateResult.ToArray()[0].InnerText;
                int startIndex = 0;
                startIndex = strCategoryXx.IndexOf("笲");
                if (startIndex >= 0)
                {
                    
                    // Keeps the text from the start marker up to the end marker (or to the end
                    // when there is none), then drops the start marker and surrounding whitespace.
                    strCategoryXx = strCategoryXx.Remove(0, startIndex);
                    int endIndex = strCategoryXx.IndexOf("汩");
                    if (endIndex >= 0) strCategoryXx = strCategoryXx.Remove(endIndex, strCategoryXx.Length - endIndex);
                    strCategoryXx = strCategoryXx.Replace("笲", "");
                    strCategoryXx = strCategoryXx.TrimStart().TrimEnd();
                }

                // startIndex is checked again here because a missing marker leaves the full, uncut
                // InnerText in strCategoryXx.
                if (strCategoryXx != "" && startIndex >= 0) strResult = strCategoryXx;
            }
            return strResult;
        }

        protected override string GetCategoryCss()
        {
            return  
            "" +
            "歨婆彻尌妐";
        }

        protected override string GetDateCss()
        {
            return  
            "歨婆彻尌妐" +
            "崨邱歯崪忀犜";
        }

        protected override string GetUrlFilterRule()
        {
            // The task name is placed inside the filter rule, so each task filters its own post
            // links.
            string s= 
                "歨婆彻尌妐崨邱呲府" +
                m_strTaskName + 
                "弟歨婆彻尌妐崨邱呲殺" ;
            return s;
        }

        /// <summary>
        /// Fetches the task page as GB2312 and returns a code cut from the first regex match, or ""
        /// when nothing matches.
        /// </summary>
        private string GetListCode(string taskName)
        {
            string str = "";
            string list = "掬丰乵乺久但" + taskName + "刽壿";

            string varDefaultGB = GetPageDefaultGB2312(list);

            string article = 
                "彫爫嶣" +
                "弳瀶" +
                "怋挪" +
                "\\俩" +
                "|偭婣" +
                "|??" +
                "偛爪娈";
            // Singleline lets the pattern match across line breaks in the page source.
            MatchCollection aString = Regex.Matches(varDefaultGB, article, RegexOptions.Singleline);

            if (aString.Count > 0)
            {
                str = aString[0].Groups[0].Value;

                // If the start marker is absent, the whole first match is returned untrimmed.
                int startIndex = str.IndexOf("岂乳喀");
                if (startIndex>=0)
                {
                    str = str.Remove(0, startIndex);
                    str = str.Replace("岂乳喀", "");
                    int endIndex = str.IndexOf("潷炬");
                    if (endIndex >= 0) str = str.Remove(endIndex, str.Length - endIndex);
                    str = str.TrimStart().TrimEnd();
                }
            }


            return str;
        }


        /// <summary>
        /// Queues list pages counting down from 500 to nStartPage inclusive; for nStartPage = 498 it
        /// queues pages 500, 499 and 498, and an nStartPage above 500 queues none.
        /// </summary>
        protected override void GatherInitFirstUrls(int nStartPage)
        {
            string strListCode = GetListCode(m_strTaskName);
            // The suffix must be stored here, before any CheckAdsComment call, because that method
            // reads the field rather than fetching the suffix again.
            m_strPageSuffix = GetPageSuffix(m_strTaskName);
            string _listitem =

                "掬丰乵乺久但" +
               m_strTaskName +
               "彧剖嗣喧歚崯柩嶑忞" +
              strListCode +
               "岜杸审云了乷伙" +
               "啝雭坵弈婍曏" +
               "嬣咷吿安彞";


            for (int i = 500; i >= nStartPage; i--)
            {
                // i is passed to string.Format as argument 0 of the template.
                string sLink = string.Format(_listitem, i);
                m_wd.AddUrlQueue(sLink, GetReferer(),"");
            }
        }

        protected override System.Text.Encoding GetBlogEncoding()
        {
            return System.Text.Encoding.GetEncoding("GB2312");
        } 
        /// <summary>
        /// Builds the same task-page URL form that GetListCode, GetPageSuffix and GetTitle request.
        /// </summary>
        public override string GetUrlTip(string strCode)
        {
            string sLink = 
               "掬丰乵乺久但" +
               strCode +
               "刽壿";

            return sLink; 
        }

        public override string GetTip(string strTitle)
        {
            string sLink =
               
               "崨邱歯崪忀犜↰" +
               strTitle;

            return sLink; 
        }
        /// <summary>
        /// Fetches the task page, joins the text of every h1, h2 and h3 with a fixed separator,
        /// then strips fixed markers to form the title.
        /// </summary>
        public override string GetTitle(string _url)
        {
            string _urlUse =
               "掬丰乵乺久但" +
               _url + 
               "刽壿";

            string strContent = GetPageDefaultGB2312(_urlUse);

            string str = "";


            HtmlDocument doc = new HtmlDocument()
            {
                OptionAddDebuggingAttributes = false,
                OptionAutoCloseOnEnd = true,
                OptionFixNestedTags = true,
                OptionReadEncoding = true
            };


            doc.LoadHtml(strContent);
            str = "";

            HtmlNodeCollection headingNodes;
            // SelectNodes returns null when no heading exists, which leaves the title empty.
            headingNodes = doc.DocumentNode.SelectNodes("//h1|//h2|//h3");

            if (!Object.Equals(headingNodes, null))
            {
                string strLink = "乤上";
                str = String.Join(strLink, headingNodes.Select(n => n.InnerText).ToArray()).Trim();
            }

            str = str.Replace("掖蜀", "");
            str=Regex.Replace(str, "娽疷掏丰.{0,10}※刽壿","");

            // Without Singleline, this removes everything from the first such character up to the
            // end of its line.
            str = Regex.Replace(str, "掖.*", "");

            str = str.TrimEnd();
            return str;
        }
        /// <summary>
        /// Reads the same task page as GetListCode but with its own pattern and start marker, and
        /// returns "" when no match is found.
        /// </summary>
        private string GetPageSuffix(string taskName)
        {
            string str = "";
            string list = "掬丰乵乺久但" + taskName + "刽壿";

            string varDefaultGB = GetPageDefaultGB2312(list);


            string article = "弳瀶炤" + "\\俩" + "|偭婣" + "|??" + "偛爪娈";
            MatchCollection aString = Regex.Matches(varDefaultGB, article, RegexOptions.Singleline);

            if (aString.Count > 0)
            {
                str = aString[0].Groups[0].Value;

                int startIndex = str.IndexOf("弳瀶炤");
                if (startIndex >= 0)
                {
                    str = str.Remove(0, startIndex);
                    str = str.Replace("弳瀶炤", "");
                    int endIndex = str.IndexOf("潷炬");
                    if (endIndex >= 0) str = str.Remove(endIndex, str.Length - endIndex);
                    str = str.TrimStart().TrimEnd();
                }
            }
            return str;
        }
    }
}
