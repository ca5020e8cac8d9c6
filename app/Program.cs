/*
 * The start: loads the GatherConfig data (site name -> selector of an article's body) into the
 * gatherers' dictionary, makes sure the accounts database has the schema and opens the main window. The settings file (app.config) is read by the
 * classes that use it: Config.setting, DbHelperSQLite and DbHelperSQL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Maticsoft.DBUtility;
using Net.Common;

namespace BlogGather
{
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            LoadGatherConfig(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GatherConfig.json"));
            DbHelperSQLite.ExecuteSql(DbHelperSQLite.connectionString, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema.sql")));
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }

        public static void LoadGatherConfig(string strPath)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (GatherConfigModel model in ModelFactory.Create<List<GatherConfigModel>>(File.ReadAllText(strPath)))
            {
                dic[model.strSiteName] = model.strMainContent;
            }
            BlogGatherBase.FillSiteName2MainContentDic(dic);
        }
    }
}
