/*
 * Reads and writes AU_LayerNode rows in a SQLite database whose connection string each call
 * receives, so one instance can serve any project file. Add and Update share GetParameters, which
 * binds all sixteen columns by name. GetModel maps one row back into the nullable model through
 * GetInt and GetDate. GetList and GetListTop1 return raw DataSets built from the same column list.
 * Every call goes through DbHelperSQLite, which opens and disposes a connection per statement.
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
	/// 数据访问类:AU_LayerNode
	/// </summary>
	public class AU_LayerNode
	{
		/// <summary>
		/// Column list shared by the insert and both selects. Adding a column means changing this
		/// string, the array in GetParameters, GetModel and the model class together.
		/// </summary>
		private const string strFields = "AU_LayerNodeID,AU_ParentLayerNodeID,AU_UrlLayer,AU_UrlAddress,AU_UrlTitle,AU_UrlContent,AU_IsVisit,AU_IsContainsPic,AU_RemoveSameOffset1,AU_RemoveSameOffset2,AU_LastUpdateDate,AU_TaskName,AU_ReserveInt7,AU_ReserveInt8,AU_ReserveNStr1,AU_ReserveDateTime1";
		public AU_LayerNode()
		{}
		#region  BasicMethod
		/// <summary>
		/// 得到最大ID
		/// </summary>
		public int GetMaxId(string strConString)
		{
			// Returns max(AU_LayerNodeID)+1, or 1 when the table has no rows.
			return DbHelperSQLite.GetMaxID(strConString,"AU_LayerNodeID", "AU_LayerNode"); 
		}

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public void Add(string strConString, JALVORIA.Model.AU_LayerNode model)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into AU_LayerNode(" + strFields + ")");
			// Prefixing "@" and replacing each comma with ",@" turns the column list into the
			// value list, e.g. "@AU_LayerNodeID,@AU_ParentLayerNodeID,...". The caller must set
			// AU_LayerNodeID itself, since the key is inserted explicitly.
			strSql.Append(" values (@" + strFields.Replace(",", ",@") + ")");
			DbHelperSQLite.ExecuteSql(strConString,strSql.ToString(),GetParameters(model));
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public bool Update(string strConString, JALVORIA.Model.AU_LayerNode model)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update AU_LayerNode set ");
			strSql.Append("AU_ParentLayerNodeID=@AU_ParentLayerNodeID,AU_UrlLayer=@AU_UrlLayer,AU_UrlAddress=@AU_UrlAddress,AU_UrlTitle=@AU_UrlTitle,AU_UrlContent=@AU_UrlContent,");
			strSql.Append("AU_IsVisit=@AU_IsVisit,AU_IsContainsPic=@AU_IsContainsPic,AU_RemoveSameOffset1=@AU_RemoveSameOffset1,AU_RemoveSameOffset2=@AU_RemoveSameOffset2,");
			strSql.Append("AU_LastUpdateDate=@AU_LastUpdateDate,AU_TaskName=@AU_TaskName,AU_ReserveInt7=@AU_ReserveInt7,AU_ReserveInt8=@AU_ReserveInt8,");
			strSql.Append("AU_ReserveNStr1=@AU_ReserveNStr1,AU_ReserveDateTime1=@AU_ReserveDateTime1");
			strSql.Append(" where AU_LayerNodeID=@AU_LayerNodeID ");
			// An ID with no row updates nothing, so the method returns false. Any matched row
			// gives true.
			int rows=DbHelperSQLite.ExecuteSql(strConString,strSql.ToString(),GetParameters(model));
			if (rows > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		private SQLiteParameter[] GetParameters(JALVORIA.Model.AU_LayerNode model)
		{
			SQLiteParameter[] parameters = {
					new SQLiteParameter("@AU_LayerNodeID", DbType.Int32,4),
					new SQLiteParameter("@AU_ParentLayerNodeID", DbType.Int32,4),
					new SQLiteParameter("@AU_UrlLayer", DbType.Int32,4),
					new SQLiteParameter("@AU_UrlAddress", DbType.String),
					new SQLiteParameter("@AU_UrlTitle", DbType.String),
					new SQLiteParameter("@AU_UrlContent", DbType.String),
					new SQLiteParameter("@AU_IsVisit", DbType.Int32,4),
					new SQLiteParameter("@AU_IsContainsPic", DbType.Int32,4),
					new SQLiteParameter("@AU_RemoveSameOffset1", DbType.Int32,4),
					new SQLiteParameter("@AU_RemoveSameOffset2", DbType.Int32,4),
					new SQLiteParameter("@AU_LastUpdateDate", DbType.DateTime),
					new SQLiteParameter("@AU_TaskName", DbType.String),
					new SQLiteParameter("@AU_ReserveInt7", DbType.Int32,4),
					new SQLiteParameter("@AU_ReserveInt8", DbType.Int32,4),
					new SQLiteParameter("@AU_ReserveNStr1", DbType.String),
					new SQLiteParameter("@AU_ReserveDateTime1", DbType.DateTime)};
			parameters[0].Value = model.AU_LayerNodeID;
			parameters[1].Value = model.AU_ParentLayerNodeID;
			parameters[2].Value = model.AU_UrlLayer;
			parameters[3].Value = model.AU_UrlAddress;
			parameters[4].Value = model.AU_UrlTitle;
			parameters[5].Value = model.AU_UrlContent;
			parameters[6].Value = model.AU_IsVisit;
			parameters[7].Value = model.AU_IsContainsPic;
			parameters[8].Value = model.AU_RemoveSameOffset1;
			parameters[9].Value = model.AU_RemoveSameOffset2;
			parameters[10].Value = model.AU_LastUpdateDate;
			parameters[11].Value = model.AU_TaskName;
			parameters[12].Value = model.AU_ReserveInt7;
			parameters[13].Value = model.AU_ReserveInt8;
			parameters[14].Value = model.AU_ReserveNStr1;
			parameters[15].Value = model.AU_ReserveDateTime1;
			return parameters;
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public JALVORIA.Model.AU_LayerNode GetModel(string strConString, int AU_LayerNodeID)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select " + strFields + " from AU_LayerNode ");
			strSql.Append(" where AU_LayerNodeID=@AU_LayerNodeID ");
			SQLiteParameter[] parameters = {
					new SQLiteParameter("@AU_LayerNodeID", DbType.Int32,4)			};
			parameters[0].Value = AU_LayerNodeID;

			// No matching row returns null instead of an empty model.
			DataSet ds=DbHelperSQLite.Query(strConString,strSql.ToString(),parameters);
			if(ds.Tables[0].Rows.Count==0)
			{
				return null;
			}
			DataRow row=ds.Tables[0].Rows[0];
			JALVORIA.Model.AU_LayerNode model=new JALVORIA.Model.AU_LayerNode();
			// The key is parsed directly and must be non-empty. The other numeric and date columns
			// go through GetInt or GetDate, which allow NULL.
			model.AU_LayerNodeID=int.Parse(row["AU_LayerNodeID"].ToString());
			model.AU_ParentLayerNodeID=GetInt(row["AU_ParentLayerNodeID"]);
			model.AU_UrlLayer=GetInt(row["AU_UrlLayer"]);
			// NULL text becomes "" because DBNull.ToString() is empty, so string properties read
			// back as "" and not null.
			model.AU_UrlAddress=row["AU_UrlAddress"].ToString();
			model.AU_UrlTitle=row["AU_UrlTitle"].ToString();
			model.AU_UrlContent=row["AU_UrlContent"].ToString();
			model.AU_IsVisit=GetInt(row["AU_IsVisit"]);
			model.AU_IsContainsPic=GetInt(row["AU_IsContainsPic"]);
			model.AU_RemoveSameOffset1=GetInt(row["AU_RemoveSameOffset1"]);
			model.AU_RemoveSameOffset2=GetInt(row["AU_RemoveSameOffset2"]);
			model.AU_LastUpdateDate=GetDate(row["AU_LastUpdateDate"]);
			model.AU_TaskName=row["AU_TaskName"].ToString();
			model.AU_ReserveInt7=GetInt(row["AU_ReserveInt7"]);
			model.AU_ReserveInt8=GetInt(row["AU_ReserveInt8"]);
			model.AU_ReserveNStr1=row["AU_ReserveNStr1"].ToString();
			model.AU_ReserveDateTime1=GetDate(row["AU_ReserveDateTime1"]);
			return model;
		}
		/// <summary>
		/// DBNull gives "" and maps to null; anything else is parsed, e.g. a stored 3 gives 3.
		/// Non-numeric text throws from int.Parse.
		/// </summary>
		private int? GetInt(object obj)
		{
			return obj.ToString()!="" ? int.Parse(obj.ToString()) : (int?)null;
		}
		/// <summary>
		/// Dates follow the same rule: NULL maps to null, and any other value goes through
		/// Convert.ToDateTime.
		/// </summary>
		private DateTime? GetDate(object obj)
		{
			return obj.ToString()!="" ? Convert.ToDateTime(obj) : (DateTime?)null;
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public DataSet GetList(string strConString, string strWhere)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select " + strFields);
			strSql.Append(" FROM AU_LayerNode ");
			// strWhere is appended as raw SQL after "where" and must not be null. A blank string
			// returns every row.
			if(strWhere.Trim()!="")
			{
				strSql.Append(" where "+strWhere);
			}
			return DbHelperSQLite.Query(strConString,strSql.ToString());
		}
		/// <summary>
		/// 获得第一条数据
		/// </summary>
		public DataSet GetListTop1(string strConString, string strWhere)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select " + strFields);
			strSql.Append(" FROM AU_LayerNode ");
			if(strWhere.Trim()!="")
			{
				strSql.Append(" where "+strWhere);
			}
			// "limit 1" is SQLite syntax. With no order by, the single row is whichever SQLite
			// returns first for the filter.
			strSql.Append(" limit 1");
			return DbHelperSQLite.Query(strConString,strSql.ToString());
		}

		#endregion  BasicMethod
	}
}
