/*
 * Runs gathers for sites that need a login. Each login row goes into the gatherer's cookie map
 * before GatherBlog runs over the served pages. The https sites are fetched through CONNECT to the
 * same server, whose certificate is accepted only inside Trusting, which restores the previous
 * callback afterwards. Tests check saved content, dates, reports and the title that 分析 reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Security;
using Xunit;

namespace BlogGather.Tests
{
    // Gather runs of the sites that need a login: the login row goes in through SetCookieDic under the key the gatherer reads.
    [Collection("Sites")]
    public class LoginGatherRunTests : GatherRun
    {
        /// <summary>
        /// This builds the project and gatherer, adds one login under the key that gatherer looks
        /// up (for example "qqzone" or "sina_weibo"), and runs GatherBlog to the end. It returns
        /// the args so callers can check Cancel.
        /// </summary>
        private DoWorkEventArgs Run(string strKey, string strTask, string strSite, SiteLoginCookieInfo login)
        {
            BlogGatherBase bg = NewGather(strKey, strTask);
            bg.SetCookieDic(new Dictionary<string, SiteLoginCookieInfo> { { strSite, login } });
            DoWorkEventArgs e = new DoWorkEventArgs(null);
            bg.GatherBlog(e);
            return e;
        }

        [Fact]
        public void QqFeedSavesBothDetailPages()
        {
            DoWorkEventArgs e = Run("qq", "10001", "qqzone", new SiteLoginCookieInfo { nGtk = 5381, strCookie = "uin=o10001", strLoginID = "10001" });

            Assert.Contains("Qq body 1", (string)Article("Qqone")["AU_UrlContent"]);
            Assert.Contains("Qq body 2", (string)Article("Qqtwo")["AU_UrlContent"]);
            // Unlike the other sites, qq reports in page order: Qqone first.
            Assert.Equal(new[] { "Qqone", "Qqtwo" }, m_lstReport.Select(p => p.strTitle));
            Assert.True(e.Cancel);
            Assert.Equal(1, m_lstLog.Last().nIsAdsComment);
        }

        /// <summary>
        /// One login is shared by the weiguan and analyse tests. It matches the login the qq feed
        /// test builds inline.
        /// </summary>
        private static readonly SiteLoginCookieInfo s_qqLogin = new SiteLoginCookieInfo { nGtk = 5381, strCookie = "uin=o10001", strLoginID = "10001" };

        // https: the stand-in answers under its own certificate, trusted here in test code alone
        private static T Trusting<T>(Func<T> run)
        {
            // ServerCertificateValidationCallback is process-wide. The old value is saved so the
            // finally block can put it back even when run throws, leaving other tests on the
            // normal check.
            RemoteCertificateValidationCallback old = ServicePointManager.ServerCertificateValidationCallback;
            ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, err) => true;
            try
            {
                return run();
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = old;
            }
        }

        [Fact]
        public void WeiguanSavesTwoPostsWithTheirReplies()
        {
            // The weiguan pages are https, reached with CONNECT and TLS to the same local server.
            Trusting(() => Run("weiguan", "10001", "qqshuoshuo", s_qqLogin));

            for (int i = 1; i <= 2; i++)
            {
                DataRow row = Article("Shuo " + i);
                // The poster name closes its div and the reply text follows directly, so the reply
                // is stored inside the post's content.
                Assert.Contains("Ann" + i + "</div>Reply " + i, (string)row["AU_UrlContent"]);
                // Post i is dated 1 August 2015 plus i−1 days, at 10:00.
                Assert.Equal(new DateTime(2015, 8, i, 10, 0, 0), row["AU_ReserveDateTime1"]);
                Assert.Contains(m_lstLog, p => p.strLog == "文章标题：Shuo " + i);
            }
            // two pictures on one line of the feed: each its own address
            Assert.Contains("src='http://p.example/a.jpg'/>", (string)Article("Shuo 1")["AU_UrlContent"]);
            Assert.Contains("src='http://p.example/b.png'/>", (string)Article("Shuo 1")["AU_UrlContent"]);
            Assert.Equal(2, m_lstReport.Count);
        }

        // 分析 as the window does it: the title is read from the task's own page (19lou's list page, weiguan's mood page)
        [Theory]
        [InlineData("19lou", "tom", "Tom trips")]
        [InlineData("weiguan", "10001", "Tom(QQ空间)")]
        public void AnalyseReadsTheTitleFromTheTasksPage(string strKey, string strTask, string strTitle)
        {
            // GetBlogGather makes a gatherer with no project database or callbacks. GetTitle needs
            // only the task and the cookies.
            BlogGatherBase bg = new BlogGatherFactory().GetBlogGather(strKey);
            // The map holds only "qqshuoshuo"; the 19lou row reads its title with this same map in
            // place.
            bg.SetCookieDic(new Dictionary<string, SiteLoginCookieInfo> { { "qqshuoshuo", s_qqLogin } });
            Assert.Equal(strTitle, Trusting(() => bg.GetTitle(strTask)));
        }

        [Fact]
        public void SinaWeiboSavesBothPostPages()
        {
            DoWorkEventArgs e = Run("sinaWeiBo", "1234", "sina_weibo", new SiteLoginCookieInfo { strCookie = "SUB=s1", strLoginID = "tom" });

            Assert.Contains("Weibo body 1", (string)Article("Weibo1")["AU_UrlContent"]);
            Assert.Contains("Weibo body 2", (string)Article("Weibo2")["AU_UrlContent"]);
            Assert.Equal(new[] { "Weibo2", "Weibo1" }, m_lstReport.Select(p => p.strTitle));
            Assert.True(e.Cancel);
        }

        [Fact]
        public void YoudaoNoteListSavesBothNotes()
        {
            // Only saved articles and report order are checked here; Cancel is not.
            Run("youdaoNote", "tom", "youdaonote", new SiteLoginCookieInfo { strCookie = "YNOTE_SESS=y1", strLoginID = "cs1" });

            Assert.Contains("Note body 1", (string)Article("Noteone")["AU_UrlContent"]);
            Assert.Contains("Note body 2", (string)Article("Notetwo")["AU_UrlContent"]);
            Assert.Equal(new[] { "Notetwo", "Noteone" }, m_lstReport.Select(p => p.strTitle));
        }

        [Fact]
        public void BaiduNewListSavesBothArticles()
        {
            DoWorkEventArgs e = Run("baiduNew", "tom", "explorer.baidu.com", new SiteLoginCookieInfo { strCookie = "BDUSS=b1", strLoginID = "tom" });

            // Baiduone's page names its post page (cid), Baidutwo's page holds the post itself
            DataRow row = Article("Baiduone");
            Assert.Contains("Baidu body 1", (string)row["AU_UrlContent"]);
            // The date is read from the post page and stored as midnight 1 September 2015.
            Assert.Equal(new DateTime(2015, 9, 1), row["AU_ReserveDateTime1"]);
            Assert.Contains("Baidu body 2", (string)Article("Baidutwo")["AU_UrlContent"]);
            Assert.Equal(new[] { "Baidutwo", "Baiduone" }, m_lstReport.Select(p => p.strTitle));
            Assert.True(e.Cancel);
        }
    }
}
