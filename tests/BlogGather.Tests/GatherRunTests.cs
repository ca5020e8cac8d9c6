/*
 * Runs whole gathers through the shared site server and checks the project database and the
 * captured callbacks. The theory drives each non-login site's GatherBlog over a two-page blog and
 * checks what was saved, the report order, the stack depth and the stop. Other tests cover the
 * one-article gather, the export of an article folder with its picture and index pages, and the
 * two keys that throw from GatherBlog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using FormDelegate;
using Maticsoft.DBUtility;
using Net.Common;
using Xunit;

namespace BlogGather.Tests
{
    [Collection("Sites")]
    public class GatherRunTests : GatherRun
    {
        /// <summary>
        /// Each row gives the gatherer key, the task name seeded into node 1, the titles expected
        /// from page one and page two, and the category, date and body text expected on the
        /// page-one article.
        /// </summary>
        [Theory]
        [InlineData("cnblog", "tom", "Cnblogone", "Cnblogtwo", "42", "2015-03-01", "Cnblog body 1")]
        [InlineData("19lou", "tom", "十九楼一", "十九楼二", "旅游", "2015-05-01", "十九楼正文1")]
        [InlineData("tianya", "123", "Tianyaone", "Tianyatwo", "未分类", "2015-06-01", "Tianya body 1")]
        [InlineData("iteye", "tom", "Iteyeone", "Iteyetwo", "Java", "2015-07-01", "Iteye body 1")]
        [InlineData("aiweibo", "tom", "Aiweiboone", "Aiweibotwo", "Fun", "2015-08-01", "Aiweibo body 1")]
        [InlineData("xwenhao", "tom", "Xwenhaoone", "Xwenhaotwo", "Love", "2015-09-01", "Xwenhao body 1")]
        [InlineData("zhihu", "tom", "Zhihuone", "Zhihutwo", "Tech", "2015-10-01", "Zhihu body 1")]
        [InlineData("douban", "tom", "Doubanone", "Doubantwo", "Poem", "2015-11-01", "Douban body 1")]
        [InlineData("hupu", "tom", "Hupuone", "Huputwo", "NBA", "2015-12-01", "Hupu body 1")]
        [InlineData("padd", "tom", "Paddone", "Paddtwo", "Pad", "2016-01-01", "Padd body 1")]
        [InlineData("lofter", "tom", "Lofterone", "Loftertwo", "Photo", "2016-02-01", "Lofter body 1")]
        [InlineData("xici", "b1234", "西祠一", "西祠二", "情感", "2016-08-01", "西祠正文1")]
        [InlineData("ithome", "win", "Ithomeone", "Ithometwo", "Win", "2016-03-01", "Ithome body 1")]
        [InlineData("juzi", "tom", "Juzione", "Juzitwo", "Verse", "2016-04-01", "Juzi body 1")]
        [InlineData("jctime", "news", "Jctimeone", "Jctimetwo", "Jobs", "2016-05-01", "Jctime body 1")]
        [InlineData("chinaSj", "tom", "ChinaSjone", "ChinaSjtwo", "Kids", "2016-06-01", "ChinaSj body 1")]
        [InlineData("qiushibk", "tom", "Qiushibkone", "Qiushibktwo", "Joke", "2016-07-01", "Qiushibk body 1")]
        public void GatherBlogSavesPageOneAndStopsAtPageTwo(string strKey, string strTask, string strTitle1, string strTitle2, string strCate, string strDate, string strBody)
        {
            DoWorkEventArgs e = new DoWorkEventArgs(null);
            // GatherBlog runs on this thread to the end, so everything is in the database and the
            // lists when it returns.
            NewGather(strKey, strTask).GatherBlog(e);

            DataRow row = Article(strTitle1);
            // AU_IsVisit 1 marks the article page as fetched and saved.
            Assert.Equal(1, row["AU_IsVisit"]);
            Assert.Equal(strCate, row["AU_ReserveNStr1"]);
            // The expected date string is parsed the same way, for example "2015-03-01" becomes
            // midnight 1 March 2015, and compared with the stored DateTime.
            Assert.Equal(DateTime.Parse(strDate), row["AU_ReserveDateTime1"]);
            Assert.Contains(strBody, (string)row["AU_UrlContent"]);
            Assert.Equal(1, Article(strTitle2)["AU_IsVisit"]);
            // The reports arrive in save order: the page-two title first, then the page-one title.
            // This matches the "1) " and "2) " log lines.
            Assert.Equal(new[] { strTitle2, strTitle1 }, m_lstReport.Select(p => p.strTitle));
            Assert.Contains(m_lstLog, p => p.strLog == "1) " + strTitle2);
            // the pages are taken one after another, not one call deeper each: both articles are saved at the same stack depth
            Assert.Equal(m_lstLogDepth[m_lstLog.FindIndex(p => p.strLog == "1) " + strTitle2)], m_lstLogDepth[m_lstLog.FindIndex(p => p.strLog == "2) " + strTitle1)]);
            // At the end of the list, the gather sets Cancel on the args it was given.
            Assert.True(e.Cancel);
            // The last log entry carries nIsAdsComment 1.
            Assert.Equal(1, m_lstLog.Last().nIsAdsComment);
        }

        [Fact]
        public void GatherOneBlogSavesThatArticle()
        {
            // cnblog's category request names the project's task: the one-article gather reads it as the full gather does
            DoWorkEventArgs e = new DoWorkEventArgs(null) { Result = "http://www.cnblogs.com/tom/p/102.html" };
            // The one-article gather takes its address from e.Result rather than from the layer-1
            // node.
            NewGather("cnblog", "tom").GatherOneBlog(e);
            // Exactly one report is made, for article 102, and it holds page two's body.
            DelegatePara para = Assert.Single(m_lstReport);
            Assert.Equal("42", para.strCate);
            Assert.Contains("Cnblog body 2", para.strContent);
        }

        [Fact]
        public void ExportWritesArticleFolderWithPictureAndIndexPages()
        {
            BlogGatherBase bg = NewGather("cnblog", "tom");
            bg.DownloadPic("http://www.cnblogs.com/tom/p/101.html", "<p>Cnblog body 1</p><img src=\"/tom/pic.gif\">", "Cnblogone", new DoWorkEventArgs(null), new BackgroundWorker(), "Java");
            // The map goes from category to the article titles in it. Index pages are written at
            // three levels: article, category and project.
            bg.SetUpStaticWebSite(new Dictionary<string, List<string>> { { "Java", new List<string> { "Cnblogone" } } });

            string strArticle = Path.Combine(m_strDir, "proj", "Java", "Cnblogone");
            string strPic = Assert.Single(Directory.GetFiles(strArticle, "*.gif"));
            // The stored picture must equal the served file byte for byte, so no re-encoding is
            // accepted.
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sites", "www.cnblogs.com", "tom", "pic.gif")), File.ReadAllBytes(strPic));
            Assert.Contains(Path.GetFileName(strPic), File.ReadAllText(Path.Combine(strArticle, "_0_directory.html")));
            Assert.Contains("Cnblogone", File.ReadAllText(Path.Combine(m_strDir, "proj", "Java", "_0_total.html")));
            Assert.Contains("Java", File.ReadAllText(Path.Combine(m_strDir, "proj_sum_total.html")));
        }

        // "test" (any unknown key: BlogGatherTest) queues nothing, "extra" queues from its stored rules; both read a
        // hidden string on the way (test its encoding name, extra a settings column) and the stand-in throws it out of GatherBlog.
        [Theory]
        [InlineData("test")]
        [InlineData("extra")]
        public void GatherBlogOfTestOrExtraStopsOnHiddenString(string strKey)
        {
            BlogGatherBase bg = NewGather(strKey, "tom");
            // The message is checked only for its start. The report list stays empty because
            // nothing was saved before the throw.
            Assert.StartsWith("Hidden string", Assert.Throws<NotSupportedException>(() => bg.GatherBlog(new DoWorkEventArgs(null))).Message);
            Assert.Empty(m_lstReport);
        }
    }
}
