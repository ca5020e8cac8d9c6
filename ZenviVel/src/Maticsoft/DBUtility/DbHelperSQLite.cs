/*
 * Provides the same helpers as DbHelperSQL for System.Data.SQLite, but most methods take the
 * connection string per call so each project file can be addressed. The static connectionString
 * comes from the AccountsDbConnectionString setting. Exists and the one-argument ExecuteSql use
 * it, and the form also passes it explicitly for account data. PrepareCommand opens the connection
 * and turns null parameter values into DBNull before every command.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
namespace Maticsoft.DBUtility
{
	/// <summary>
	/// 数据访问基础类(基于SQLite)
	/// 不带连接字符串的方法使用帐号数据库: app.config 的 appSettings 键 AccountsDbConnectionString
	/// </summary>
	public abstract class DbHelperSQLite
	{
		//帐号数据库连接字符串
		public static string connectionString = ConfigurationManager.AppSettings["AccountsDbConnectionString"];
		public DbHelperSQLite()
		{}

		/// <summary>
		/// 得到最大ID(最大值加1, 空表为1)
		/// </summary>
		public static int GetMaxID(string strConString, string FieldName, string TableName)
		{
			// On an empty table NULL+1 yields null here, so the result is 1. Otherwise, e.g., a
			// max of 7 returns 8.
			object obj = GetSingle(strConString, "select max(" + FieldName + ")+1 from " + TableName);
			if (obj == null)
			{
				return 1;
			}
			return int.Parse(obj.ToString());
		}
		/// <summary>
		/// 是否存在(帐号数据库)
		/// </summary>
		public static bool Exists(string strSql, params SQLiteParameter[] cmdParms)
		{
			object obj = GetSingle(connectionString, strSql, cmdParms);
			return obj != null && int.Parse(obj.ToString()) != 0;
		}
		/// <summary>
		/// 执行SQL语句(帐号数据库)，返回影响的记录数
		/// </summary>
		public static int ExecuteSql(string SQLString)
		{
			// The params array arrives empty, not null, so PrepareCommand adds no parameters.
			return ExecuteSql(connectionString, SQLString);
		}
		/// <summary>
		/// 执行SQL语句，返回影响的记录数
		/// </summary>
		public static int ExecuteSql(string strConString, string SQLString, params SQLiteParameter[] cmdParms)
		{
			using (SQLiteConnection connection = new SQLiteConnection(strConString))
			using (SQLiteCommand cmd = PrepareCommand(connection, SQLString, cmdParms))
			{
				return cmd.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// 执行查询语句，返回第一行第一列(空值为null)
		/// </summary>
		public static object GetSingle(string strConString, string SQLString, params SQLiteParameter[] cmdParms)
		{
			using (SQLiteConnection connection = new SQLiteConnection(strConString))
			using (SQLiteCommand cmd = PrepareCommand(connection, SQLString, cmdParms))
			{
				object obj = cmd.ExecuteScalar();
				if ((Object.Equals(obj, null)) || (Object.Equals(obj, System.DBNull.Value)))
				{
					return null;
				}
				return obj;
			}
		}
		/// <summary>
		/// 执行查询语句，返回DataSet
		/// </summary>
		public static DataSet Query(string strConString, string SQLString, params SQLiteParameter[] cmdParms)
		{
			using (SQLiteConnection connection = new SQLiteConnection(strConString))
			using (SQLiteCommand cmd = PrepareCommand(connection, SQLString, cmdParms))
			using (SQLiteDataAdapter da = new SQLiteDataAdapter(cmd))
			{
				DataSet ds = new DataSet();
				// The connection was already opened by PrepareCommand. The using blocks close it
				// after the fill.
				da.Fill(ds, "ds");
				return ds;
			}
		}

		private static SQLiteCommand PrepareCommand(SQLiteConnection conn, string cmdText, SQLiteParameter[] cmdParms)
		{
			conn.Open();
			SQLiteCommand cmd = new SQLiteCommand(cmdText, conn);
			if (cmdParms != null)
			{
				foreach (SQLiteParameter parameter in cmdParms)
				{
					if (parameter.Value == null)
					{
						parameter.Value = DBNull.Value;
					}
					cmd.Parameters.Add(parameter);
				}
			}
			return cmd;
		}
	}
}
