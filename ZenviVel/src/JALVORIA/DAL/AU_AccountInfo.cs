/*
 * Reads and writes rows of the AU_AccountInfo SQLite table, which holds a blog API URL, login user
 * name, password, blog URL, blog name and custom blog name per account ID. Each method builds its
 * SQL in a StringBuilder and passes it to DbHelperSQLite, mostly with a connection string from the
 * caller, though Exists and DeleteList call the helper without one. The class keeps no state
 * between calls, so callers may use its methods in any order.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SQLite;
using Maticsoft.DBUtility;
using JALVORIA.Model;
namespace JALVORIA.DAL
{
	/// <summary>
	/// 数据访问类:AU_AccountInfo
	/// </summary>
	public class AU_AccountInfo
	{
		public AU_AccountInfo()
		{}
		#region  BasicMethod
		/// <summary>
		/// 得到最大ID
		/// </summary>
		public int GetMaxId(string strConString)
		{
			// The column name and table name are passed to the helper, which computes the value
			// from them.
			return DbHelperSQLite.GetMaxID(strConString,"AU_AccountInfoID", "AU_AccountInfo"); 
		}
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int AU_AccountInfoID)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select count(1) from AU_AccountInfo");
			strSql.Append(" where AU_AccountInfoID=@AU_AccountInfoID ");
			SQLiteParameter[] parameters = {
					new SQLiteParameter("@AU_AccountInfoID", DbType.Int32,4)			};
			parameters[0].Value = AU_AccountInfoID;

			// The query counts rows with the given ID, and the helper turns that count into the
			// boolean.
			return DbHelperSQLite.Exists(strSql.ToString(),parameters);
		}

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public void Add(string strConString, JALVORIA.Model.AU_AccountInfo model)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into AU_AccountInfo(");
			// The ID column is written from the model, so the caller must supply an ID that is not
			// already in use.
			strSql.Append("AU_AccountInfoID,AU_BlogApiUrl,AU_UserName,AU_Password,AU_BlogUrl,AU_BlogName,AU_CustomBlogName)");
			strSql.Append(" values (");
			strSql.Append("@AU_AccountInfoID,@AU_BlogApiUrl,@AU_UserName,@AU_Password,@AU_BlogUrl,@AU_BlogName,@AU_CustomBlogName)");
			SQLiteParameter[] parameters = {
					new SQLiteParameter("@AU_AccountInfoID", DbType.Int32,4),
					new SQLiteParameter("@AU_BlogApiUrl", DbType.String),
					new SQLiteParameter("@AU_UserName", DbType.String),
					new SQLiteParameter("@AU_Password", DbType.String),
					new SQLiteParameter("@AU_BlogUrl", DbType.String),
					new SQLiteParameter("@AU_BlogName", DbType.String),
					new SQLiteParameter("@AU_CustomBlogName", DbType.String)};
			parameters[0].Value = model.AU_AccountInfoID;
			parameters[1].Value = model.AU_BlogApiUrl;
			parameters[2].Value = model.AU_UserName;
			parameters[3].Value = model.AU_Password;
			parameters[4].Value = model.AU_BlogUrl;
			parameters[5].Value = model.AU_BlogName;
			parameters[6].Value = model.AU_CustomBlogName;

			DbHelperSQLite.ExecuteSql(strConString,strSql.ToString(),parameters);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public bool Update(string strConString, JALVORIA.Model.AU_AccountInfo model)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update AU_AccountInfo set ");
			strSql.Append("AU_BlogApiUrl=@AU_BlogApiUrl,");
			strSql.Append("AU_UserName=@AU_UserName,");
			strSql.Append("AU_Password=@AU_Password,");
			strSql.Append("AU_BlogUrl=@AU_BlogUrl,");
			strSql.Append("AU_BlogName=@AU_BlogName,");
			strSql.Append("AU_CustomBlogName=@AU_CustomBlogName");
			strSql.Append(" where AU_AccountInfoID=@AU_AccountInfoID ");
			SQLiteParameter[] parameters = {
					new SQLiteParameter("@AU_BlogApiUrl", DbType.String),
					new SQLiteParameter("@AU_UserName", DbType.String),
					new SQLiteParameter("@AU_Password", DbType.String),
					new SQLiteParameter("@AU_BlogUrl", DbType.String),
					new SQLiteParameter("@AU_BlogName", DbType.String),
					new SQLiteParameter("@AU_CustomBlogName", DbType.String),
					new SQLiteParameter("@AU_AccountInfoID", DbType.Int32,4)};
			parameters[0].Value = model.AU_BlogApiUrl;
			parameters[1].Value = model.AU_UserName;
			parameters[2].Value = model.AU_Password;
			parameters[3].Value = model.AU_BlogUrl;
			parameters[4].Value = model.AU_BlogName;
			parameters[5].Value = model.AU_CustomBlogName;
			parameters[6].Value = model.AU_AccountInfoID;

			// Reports success only when at least one row changed, so an ID with no matching row
			// gives zero rows and false.
			int rows=DbHelperSQLite.ExecuteSql(strConString,strSql.ToString(),parameters);
			if (rows > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public bool Delete(string strConString, int AU_AccountInfoID)
		{
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from AU_AccountInfo ");
			strSql.Append(" where AU_AccountInfoID=@AU_AccountInfoID ");
			SQLiteParameter[] parameters = {
					new SQLiteParameter("@AU_AccountInfoID", DbType.Int32,4)			};
			parameters[0].Value = AU_AccountInfoID;

			// Deleting an ID that is not present affects zero rows and returns false rather than
			// throwing.
			int rows=DbHelperSQLite.ExecuteSql(strConString,strSql.ToString(),parameters);
			if (rows > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// 批量删除数据
		/// </summary>
		public bool DeleteList(string AU_AccountInfoIDlist )
		{
			// Every comma-separated piece must parse as an int. "3, 7" passes, while "3,,7" fails
			// on its empty piece, and a null list becomes "", which yields one empty piece and
			// returns false before any SQL runs.
			foreach (string strId in (AU_AccountInfoIDlist ?? "").Split(','))
			{
				int id;
				if (!int.TryParse(strId.Trim(), out id))
				{
					return false;
				}
			}
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from AU_AccountInfo ");
			// The caller's original, untrimmed string is placed inside the IN list as it was
			// given.
			strSql.Append(" where AU_AccountInfoID in ("+AU_AccountInfoIDlist + ")  ");
			int rows=DbHelperSQLite.ExecuteSql(strSql.ToString());
			if (rows > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public JALVORIA.Model.AU_AccountInfo GetModel(string strConString, int AU_AccountInfoID)
		{
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select AU_AccountInfoID,AU_BlogApiUrl,AU_UserName,AU_Password,AU_BlogUrl,AU_BlogName,AU_CustomBlogName from AU_AccountInfo ");
			strSql.Append(" where AU_AccountInfoID=@AU_AccountInfoID ");
			SQLiteParameter[] parameters = {
					new SQLiteParameter("@AU_AccountInfoID", DbType.Int32,4)			};
			parameters[0].Value = AU_AccountInfoID;

			JALVORIA.Model.AU_AccountInfo model=new JALVORIA.Model.AU_AccountInfo();
			DataSet ds=DbHelperSQLite.Query(strConString,strSql.ToString(),parameters);
			// Only the first returned row is read. When no row matches, the method returns null
			// instead of the empty model created above.
			if(ds.Tables[0].Rows.Count>0)
			{
				// The ID is parsed only when its text is non-empty, so otherwise it keeps the
				// model's default.
				if(ds.Tables[0].Rows[0]["AU_AccountInfoID"].ToString()!="")
				{
					model.AU_AccountInfoID=int.Parse(ds.Tables[0].Rows[0]["AU_AccountInfoID"].ToString());
				}
				// ToString on a database null gives an empty string, so null text columns come
				// back as "" rather than null.
				model.AU_BlogApiUrl=ds.Tables[0].Rows[0]["AU_BlogApiUrl"].ToString();
				model.AU_UserName=ds.Tables[0].Rows[0]["AU_UserName"].ToString();
				model.AU_Password=ds.Tables[0].Rows[0]["AU_Password"].ToString();
				model.AU_BlogUrl=ds.Tables[0].Rows[0]["AU_BlogUrl"].ToString();
				model.AU_BlogName=ds.Tables[0].Rows[0]["AU_BlogName"].ToString();
				model.AU_CustomBlogName=ds.Tables[0].Rows[0]["AU_CustomBlogName"].ToString();
				return model;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public DataSet GetSimpleList(string strConString, string strWhere)
		{
			StringBuilder strSql=new StringBuilder();
			// Returns only the ID, blog URL, blog name and user name, with the latter three under
			// aliased column headings.
			strSql.Append("select "+ "\r\nAU_AccountInfoID\r\n,AU_BlogUrl 博客地址\r\n,AU_BlogName 博客名称\r\n,AU_UserName 登录用户名\r\n");
			strSql.Append(" FROM AU_AccountInfo ");
			// strWhere must not be null, since Trim would throw. An empty or blank filter returns
			// all rows, and any other text is appended after " where " as it stands.
			if(strWhere.Trim()!="")
			{
				strSql.Append(" where "+strWhere);
			}
			return DbHelperSQLite.Query(strConString,strSql.ToString());
		}
		/// <summary>
		/// 获得数据列表
		/// </summary>
		public DataSet GetList(string strConString, string strWhere)
		{
			StringBuilder strSql=new StringBuilder();
			// Unlike GetModel, this list leaves out AU_CustomBlogName and gives the other columns
			// aliased headings.
			strSql.Append("select AU_AccountInfoID\r\n,AU_BlogApiUrl 博客ID\r\n,AU_UserName 用户名\r\n,AU_Password 密码\r\n,AU_BlogUrl 博客地址\r\n,AU_BlogName 博客名称\r\n");
			strSql.Append(" FROM AU_AccountInfo ");
			if(strWhere.Trim()!="")
			{
				strSql.Append(" where "+strWhere);
			}
			return DbHelperSQLite.Query(strConString,strSql.ToString());
		}

		#endregion  BasicMethod
	}
}
