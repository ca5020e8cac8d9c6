/*
 * Checks that MainForm.CreateProject returns a "Data Source=" connection string for a new database
 * file holding one task row named after the user and no accounts. Also loads GatherConfig.json and
 * uses reflection on non-public members to confirm that each site key whose gatherer keeps the
 * base main-content lookup has its site name in the base class's site-name map.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace BlogGather.Tests
{
    // The start's own code: a new project database and the GatherConfig data.
    public class StartTests
    {
        [Fact]
        public void NewProjectHasSchemaAndTaskRow()
        {
            // A fresh 32-character hex name per run keeps runs from reusing an older database.
            string strPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
            string strConn = MainForm.CreateProject(strPath, "tom");
            try
            {
                Assert.Equal("Data Source=" + strPath, strConn);
                // An empty filter lets GetListTop1 return the first task row.
                DataRow row = new JALVORIA.BLL.AU_LayerNode().GetListTop1(strConn, "").Tables[0].Rows[0];
                Assert.Equal("tom", row["AU_TaskName"]);
                Assert.True((int)row["AU_LayerNodeID"] > 0);
                Assert.Equal(0, new JALVORIA.DAL.AU_AccountInfo().GetSimpleList(strConn, "").Tables[0].Rows.Count);
            }
            finally
            {
                // Runs even when an assertion fails, so no temp database is left behind.
                File.Delete(strPath);
            }
        }

        [Fact]
        public void GatherConfigHasEveryBaseContentSiteName()
        {
            // Must run before the map at m_dicSiteName2MainContent is read; the file is taken from
            // the test's output folder.
            Program.LoadGatherConfig(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GatherConfig.json"));
            MethodInfo siteName = typeof(BlogGatherBase).GetMethod("GetSiteEngName", BindingFlags.Instance | BindingFlags.NonPublic);
            int nChecked = 0;
            foreach (string strKey in MainForm.SiteKeys)
            {
                BlogGatherBase bg = new BlogGatherFactory().GetBlogGather(strKey);
                // An override of GetMainContentCss makes DeclaringType the subclass, and those
                // sites are skipped; only sites keeping the base version are checked.
                if (bg.GetType().GetMethod("GetMainContentCss", BindingFlags.Instance | BindingFlags.NonPublic).DeclaringType != typeof(BlogGatherBase))
                {
                    continue;
                }
                string strName;
                // Invoke wraps exceptions from the called method in TargetInvocationException, so
                // the filter looks at InnerException.
                try
                {
                    strName = (string)siteName.Invoke(bg, null);
                }
                catch (TargetInvocationException ex) when (ex.InnerException is NotSupportedException)
                {
                    continue; // its site name is a hidden string
                }
                // strKey is the failure message, naming the site whose name is missing.
                Assert.True(BlogGatherBase.m_dicSiteName2MainContent.ContainsKey(strName), strKey);
                nChecked++;
            }
            // Requiring more than 15 checks stops the test from passing when nearly every site is
            // skipped.
            Assert.True(nChecked > 15);
        }
    }
}
