/*
 * Adapts the shared blog gatherer to the ifeng blog site by supplying its marker text, selectors,
 * encoding, link pattern and seed pages to the BlogGatherBase overrides. Seeding queues numbered
 * pages of the site's JSON search endpoint for the task keyword. Category and date are read
 * through two id selectors.
 */
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using AU_HTML2TXT.BLL;
using FormDelegate;
using HtmlAgilityPack;
using System.Data;
using Fizzler.Systems.HtmlAgilityPack;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Web;
using System.Security.Cryptography;
using wojilu;

namespace BlogGather
{
    //凤凰BloG
    public partial class BlogGatherIfeng : BlogGatherBase
    {
        //http://search.ifeng.com/so/result.jsp?searchword=%E8%A8%80%E6%83%85%E5%B0%8F%E8%AF%B4&btnFlag=undefined&ch=undefined
        //http://search.ifeng.com/search/jsp/query_bolg.jsp?word=%E8%A8%80%E6%83%85%E5%B0%8F%E8%AF%B4&pageno=4
        //http://search.ifeng.com/search/jsp/query_bolg.jsp?word=%E8%A8%80%E6%83%85%E5%B0%8F%E8%AF%B4&pageno=2
        //http://search.ifeng.com/search/jsp/query_bolg.jsp?word={0}&pageno=
        protected override void CheckLastAdsComment()
        {
            string strTaskPageUrl = "http://blog.ifeng.com/" + m_strTaskName + @".html";
            
            string strDefinedContent = GetPageDefaultGB2312(strTaskPageUrl);
            // The flag is set and UpdateAdsComment is called only when the fetched page contains
            // the same marker text that GetUrlCss returns; otherwise the flag keeps its previous
            // value.
            if (strDefinedContent.Contains("存为待抓取站点"))
            {
                m_bHaveAdsCommemt = true;
                UpdateAdsComment();
            }
        }
      
        protected override string GetSiteEngName()
        {
            return @"BlogIfeng";//http://blog.ifeng.com/
        }
        public BlogGatherIfeng() : base()
        {
        }
        public BlogGatherIfeng(String strWholeDbName, String strSiteName, String strNetService, TaskDelegate logInfoDelegate, TaskDelegate tdReport, BackgroundWorker backgroundWorker, String strAdsComment)
            : base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport,backgroundWorker, strAdsComment)
        {
        }//时政文化 , 专业时评
        protected override string GetCategoryCss()
        {
            return "#artical_topic";////div class="class_about"  div class="pic_text_right"
        }
        protected override string GetDateCss()
        {
            return @"#artical_real_time";////div class="class_about"  div class="pic_text_right"
        }
      
        protected override string GetUrlFilterRule()
        {
            string strUrlFilterRule = @"blog.ifeng.com/article/";
            return strUrlFilterRule;
        }
        protected override void GatherInitFirstUrls(int nMinPage)
        {
            //http://search.ifeng.com/search/jsp/query_bolg.jsp?word=%E6%98%8E%E8%87%A3&pageno=72
            string strUrlRule = @"http://search.ifeng.com/so/searchall_json.jsp?searchword={0}&ch=undefined&pageno=";//1
            // {0} receives the keyword and {1} the page number, e.g. keyword k and page 3 give
            // ...searchword=k&ch=undefined&pageno=3; the keyword is inserted as is, with no URL
            // encoding.
            string strStartUrl = strUrlRule + "{1}";
 
            // Pages are queued in descending order from 500 down to nMinPage inclusive, so
            // 498 queues pages 500, 499 and 498, and any value above 500 queues nothing.
            for (int i = 500; i >= nMinPage; i--)
            {
               String strUrl = String.Format(strStartUrl, m_strTaskName, i);
               m_wd.AddUrlQueue(strUrl, GetReferer(), "");
            }
        }

        protected override Encoding GetBlogEncoding()
        {
            return Encoding.UTF8;
        }
        public override String GetUrlTip(String strTaskName)
        {
            String strTip = @"http://search.ifeng.com/so/searchall_json.jsp?searchword=" + strTaskName + "&ch=undefined&pageno=";//1
            return strTip;
        }
        public override String GetTip(String strResult)
        {
            String strTip = "来自凤凰BLOG正文：\n" + strResult;
            return strTip;
        }
    }
}
