/*
 * Shared setup for gather runs. A collection fixture starts one site server for all "Sites" tests
 * and routes every WebRequest through it as a proxy. It also loads the per-site main-content
 * rules. Each test instance then builds its own project database in a temp folder through
 * NewGather, captures the log and report callbacks in lists, and reads the saved articles back
 * through Article.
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
    /// <summary>
    /// xUnit creates one Site before the first test in the "Sites" collection and disposes it after
    /// the last, so the server and the global settings below are set once.
    /// </summary>
    [CollectionDefinition("Sites")]
    public class SitesCollection : ICollectionFixture<GatherRun.Site> { }

    // Gather runs as the window starts them, against the stand-in sites under sites/ served in-process by stubs/SiteServer.
    public abstract class GatherRun : IDisposable
    {
        public class Site : IDisposable
        {
            /// <summary>
            /// The server listens on loopback port 18121 and answers from the sites folder beside
            /// the test assembly, one subfolder per host name.
            /// </summary>
            private readonly SiteServer.Server m_server = new SiteServer.Server(18121, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sites"));

            public Site()
            {
                m_server.Start();
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:18121");
                Config.setting.strCnBlogsUrl = "http://www.cnblogs.com/";
                List<GatherConfigModel> lst = ModelFactory.Create<List<GatherConfigModel>>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GatherConfig.json")));
                // The JSON list becomes a map from site name to main-content rule, held statically
                // by BlogGatherBase for every gatherer made afterwards.
                BlogGatherBase.FillSiteName2MainContentDic(lst.ToDictionary(m => m.strSiteName, m => m.strMainContent));
            }

            public void Dispose()
            {
                m_server.Stop();
            }
        }

        /// <summary>
        /// A fresh folder for each test instance, created only when NewGather runs. Dispose removes
        /// it with everything under it.
        /// </summary>
        protected readonly string m_strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        protected readonly List<DelegatePara> m_lstLog = new List<DelegatePara>();
        // The stack depth at each log line, in step with m_lstLog.
        protected readonly List<int> m_lstLogDepth = new List<int>();
        protected readonly List<DelegatePara> m_lstReport = new List<DelegatePara>();
        protected readonly JALVORIA.BLL.AU_LayerNode m_bll = new JALVORIA.BLL.AU_LayerNode();
        protected string m_strConn;

        public void Dispose()
        {
            if (Directory.Exists(m_strDir))
            {
                Directory.Delete(m_strDir, true);
            }
        }

        // A new project database as the window makes it, and the gatherer for the key.
        protected BlogGatherBase NewGather(string strKey, string strTask)
        {
            Directory.CreateDirectory(m_strDir);
            // m_strConn is set only here, so Article and direct m_bll calls work only after
            // NewGather.
            m_strConn = "Data Source=" + Path.Combine(m_strDir, "proj.db");
            DbHelperSQLite.ExecuteSql(m_strConn, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema.sql")));
            // This seeds the single layer-1 node with id 1 and the task name. The gatherer starts
            // from this node and reads the task name as the blog or user to fetch.
            m_bll.Add(m_strConn, new JALVORIA.Model.AU_LayerNode { AU_LayerNodeID = 1, AU_UrlLayer = 1, AU_TaskName = strTask, AU_IsVisit = 0 });
            // Each log call stores the StackTrace frame count next to the entry, so a test can
            // compare how deep two log lines were made.
            TaskDelegate log = new TaskDelegate(p => { m_lstLog.Add(p); m_lstLogDepth.Add(new System.Diagnostics.StackTrace().FrameCount); });
            return new BlogGatherFactory().GetBlogGatherEx(m_strConn, strKey, "", log, new TaskDelegate(p => m_lstReport.Add(p)), new BackgroundWorker(), "");
        }

        protected DataRow Article(string strTitle)
        {
            // This reads the layer-2 rows and fails unless exactly one has the given title, so
            // both a missing article and a duplicate fail here.
            return Assert.Single(m_bll.GetList(m_strConn, " AU_UrlLayer=2").Tables[0].Rows.Cast<DataRow>(), r => (string)r["AU_UrlTitle"] == strTitle);
        }
    }
}
