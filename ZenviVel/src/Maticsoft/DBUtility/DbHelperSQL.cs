/*
 * Static helpers that run SQL Server commands against the connection string from the
 * SqlServerConnectionString app setting. Each call opens its own connection through PrepareCommand
 * and disposes it when the using blocks end. GetMaxID and Exists are built on GetSingle.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
namespace Maticsoft.DBUtility
{
	/// <summary>
	/// 数据访问基础类(基于SQL Server)
	/// 连接字符串: app.config 的 appSettings 键 SqlServerConnectionString
	/// </summary>
	public abstract class DbHelperSQL
	{
		//数据库连接字符串
		public static string connectionString = ConfigurationManager.AppSettings["SqlServerConnectionString"];
		public DbHelperSQL()
		{}

		/// <summary>
		/// 得到最大ID(最大值加1, 空表为1)
		/// </summary>
		public static int GetMaxID(string FieldName, string TableName)
		{
			// The expression max()+1 gives the next key, e.g. 41 becomes 42. On an empty table max
			// is NULL, so the sum is NULL, GetSingle returns null and the result is 1.
			object obj = GetSingle("select max(" + FieldName + ")+1 from " + TableName);
			if (obj == null)
			{
				return 1;
			}
			return int.Parse(obj.ToString());
		}
		/// <summary>
		/// 是否存在
		/// </summary>
		public static bool Exists(string strSql, params SqlParameter[] cmdParms)
		{
			object obj = GetSingle(strSql, cmdParms);
			// Intended for a count query: any nonzero first value means true, and no row or NULL
			// means false.
			return obj != null && int.Parse(obj.ToString()) != 0;
		}
		/// <summary>
		/// 执行SQL语句，返回影响的记录数
		/// </summary>
		public static int ExecuteSql(string SQLString, params SqlParameter[] cmdParms)
		{
			using (SqlConnection connection = new SqlConnection(connectionString))
			using (SqlCommand cmd = PrepareCommand(connection, SQLString, cmdParms))
			{
				return cmd.ExecuteNonQuery();
			}
		}
		/// <summary>
		/// 执行查询语句，返回第一行第一列(空值为null)
		/// </summary>
		public static object GetSingle(string SQLString, params SqlParameter[] cmdParms)
		{
			using (SqlConnection connection = new SqlConnection(connectionString))
			using (SqlCommand cmd = PrepareCommand(connection, SQLString, cmdParms))
			{
				object obj = cmd.ExecuteScalar();
				// DBNull is folded into null, so callers only need to test one case.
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
		public static DataSet Query(string SQLString, params SqlParameter[] cmdParms)
		{
			using (SqlConnection connection = new SqlConnection(connectionString))
			using (SqlCommand cmd = PrepareCommand(connection, SQLString, cmdParms))
			using (SqlDataAdapter da = new SqlDataAdapter(cmd))
			{
				DataSet ds = new DataSet();
				// The filled table is named "ds", and callers read it as Tables[0].
				da.Fill(ds, "ds");
				return ds;
			}
		}

		private static SqlCommand PrepareCommand(SqlConnection conn, string cmdText, SqlParameter[] cmdParms)
		{
			conn.Open();
			SqlCommand cmd = new SqlCommand(cmdText, conn);
			if (cmdParms != null)
			{
				foreach (SqlParameter parameter in cmdParms)
				{
					// The caller's own parameter objects are changed, so a null model property
					// reaches the database as NULL.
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
