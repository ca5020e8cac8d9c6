/*
 * Runs the data layer against a real SQLite file. Each test gets a fresh database built from
 * Schema.sql and deleted afterwards. The account DAL and the layer-node BLL are checked through
 * add, read, update, delete and list calls, with the connection string passed on every call except
 * DeleteList.
 */
using System;
using System.Data;
using System.IO;
using Maticsoft.DBUtility;
using Xunit;

namespace BlogGather.Tests
{
    public class DataLayerTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own randomly named
        /// database file in the temp folder, and tests never see each other's rows.
        /// </summary>
        private readonly string m_strDbFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
        private readonly string m_strConn;

        public DataLayerTests()
        {
            m_strConn = "Data Source=" + m_strDbFile;
            // Schema.sql is copied beside the test assembly, and the whole script goes through one
            // ExecuteSql call before any test body runs.
            DbHelperSQLite.ExecuteSql(m_strConn, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema.sql")));
        }

        public void Dispose()
        {
            File.Delete(m_strDbFile);
        }

        private JALVORIA.Model.AU_AccountInfo NewAccount(int nId)
        {
            // Only the id and the "u"/"blog" suffixes change with nId, so for example
            // NewAccount(2) is the row whose blog name is "blog2", which the list test looks for.
            return new JALVORIA.Model.AU_AccountInfo { AU_AccountInfoID = nId, AU_BlogApiUrl = "http://b.example/api", AU_UserName = "u" + nId, AU_Password = "p", AU_BlogUrl = "http://b.example/" + nId, AU_BlogName = "blog" + nId, AU_CustomBlogName = "" };
        }

        [Fact]
        public void AccountAddGetModelUpdate()
        {
            JALVORIA.DAL.AU_AccountInfo dal = new JALVORIA.DAL.AU_AccountInfo();
            dal.Add(m_strConn, NewAccount(1));
            JALVORIA.Model.AU_AccountInfo model = dal.GetModel(m_strConn, 1);
            Assert.Equal("u1", model.AU_UserName);
            model.AU_BlogName = "renamed";
            Assert.True(dal.Update(m_strConn, model));
            Assert.Equal("renamed", dal.GetModel(m_strConn, 1).AU_BlogName);
            // A missing id gives null rather than an exception.
            Assert.Null(dal.GetModel(m_strConn, 2));
        }

        [Fact]
        public void AccountDeleteAndSimpleList()
        {
            JALVORIA.DAL.AU_AccountInfo dal = new JALVORIA.DAL.AU_AccountInfo();
            dal.Add(m_strConn, NewAccount(1));
            dal.Add(m_strConn, NewAccount(2));
            DataTable dt = dal.GetSimpleList(m_strConn, "AU_AccountInfoID=2").Tables[0];
            // The filter string is passed in as a WHERE condition. The simple list returns the
            // blog name under the column alias 博客名称, so the single row for id 2 carries "blog2"
            // there.
            Assert.Equal("blog2", ((DataRow)Assert.Single(dt.Rows))["博客名称"]);
            Assert.True(dal.Delete(m_strConn, 1));
            // Deleting an id that is already gone returns false, so the bool reports whether a row
            // was removed.
            Assert.False(dal.Delete(m_strConn, 1));
            Assert.Single(dal.GetSimpleList(m_strConn, "").Tables[0].Rows);
        }

        [Fact]
        public void AccountDeleteListRefusesNonNumbers()
        {
            JALVORIA.DAL.AU_AccountInfo dal = new JALVORIA.DAL.AU_AccountInfo();
            dal.Add(m_strConn, NewAccount(1));
            // DeleteList takes no connection argument and reads the static
            // DbHelperSQLite.connectionString. That static field has to be set first, and it stays
            // set after this test.
            DbHelperSQLite.connectionString = m_strConn;
            // An id list that is not plain numbers is refused: the call returns false, and the
            // next line checks that row 1 is still there.
            Assert.False(dal.DeleteList("1) or (1=1"));
            Assert.NotNull(dal.GetModel(m_strConn, 1));
        }

        [Fact]
        public void LayerNodeAddTop1GetListUpdate()
        {
            JALVORIA.BLL.AU_LayerNode bll = new JALVORIA.BLL.AU_LayerNode();
            foreach (int nLayer in new[] { 1, 2 })
            {
                // GetMaxId is read before each Add, so it gives the next free id: 1 on the empty
                // table, then 2. The asserts below rely on these two ids.
                JALVORIA.Model.AU_LayerNode node = new JALVORIA.Model.AU_LayerNode { AU_LayerNodeID = bll.GetMaxId(m_strConn), AU_UrlLayer = nLayer, AU_TaskName = "task" + nLayer, AU_IsVisit = 0, AU_LastUpdateDate = new DateTime(2020, 1, 2) };
                bll.Add(m_strConn, node);
            }
            // With an empty condition, the top-1 query returns the first node added, id 1, whose
            // task is "task1".
            DataRow row = bll.GetListTop1(m_strConn, "").Tables[0].Rows[0];
            Assert.Equal(1, (int)row["AU_LayerNodeID"]);
            Assert.Equal("task1", row["AU_TaskName"]);
            // The condition is passed with a leading space, as the gatherers pass it. It must
            // match exactly one row, the layer-2 node.
            int nId = (int)((DataRow)Assert.Single(bll.GetList(m_strConn, " AU_UrlLayer=2").Tables[0].Rows))["AU_LayerNodeID"];
            Assert.Equal(2, nId);
            JALVORIA.Model.AU_LayerNode model = bll.GetModel(m_strConn, nId);
            model.AU_IsVisit = 1;
            model.AU_ReserveDateTime1 = new DateTime(2021, 3, 4);
            Assert.True(bll.Update(m_strConn, model));
            model = bll.GetModel(m_strConn, nId);
            Assert.Equal(1, model.AU_IsVisit);
            Assert.Equal(new DateTime(2021, 3, 4), model.AU_ReserveDateTime1);
            // Update writes AU_IsVisit and the reserve date but leaves the 2020-01-02 last-update
            // date as it was stored.
            Assert.Equal(new DateTime(2020, 1, 2), model.AU_LastUpdateDate);
        }
    }
}
