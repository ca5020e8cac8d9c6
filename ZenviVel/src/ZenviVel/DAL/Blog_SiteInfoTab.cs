/*
 * Reads and writes Blog_SiteInfoTab rows on SQL Server through DbHelperSQL, using the connection
 * string that class reads from configuration. Add and Update list the eleven data columns and bind
 * them as typed parameters. Add lets the database assign the key and reads it back, while Update
 * and Delete address a row by Blog_SiteInfoTabID. GetModel turns the first matching row into the
 * nullable model. The two GetList overloads return raw DataSets filtered by a where clause the
 * caller supplies.
 */
namespace ZenviVel.DAL
{

	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Data.SQLite;
	using System.Text;
	using Maticsoft.DBUtility;//Please add references
		/// <summary>
		/// 数据访问类:Blog_SiteInfoTab
		/// </summary>
		public class Blog_SiteInfoTab
		{
			public Blog_SiteInfoTab()
			{}
			#region  BasicMethod

			/// <summary>
			/// 得到最大ID
			/// </summary>
			public int GetMaxId()
			{
		// Next key as max+1, or 1 when the table is empty. Add does not use it, because the key is
		// not in its column list and comes back from @@IDENTITY.
		return DbHelperSQL.GetMaxID("Blog_SiteInfoTabID", "Blog_SiteInfoTab"); 
			}

			/// <summary>
			/// 是否存在该记录
			/// </summary>
			public bool Exists(int Blog_SiteInfoTabID)
			{
				StringBuilder strSql=new StringBuilder();
				// The count is 0 when no row has this key. Exists maps any nonzero count to true.
				strSql.Append("select count(1) from Blog_SiteInfoTab");
				strSql.Append(" where Blog_SiteInfoTabID=@Blog_SiteInfoTabID ");
				SqlParameter[] parameters = {
					new SqlParameter("@Blog_SiteInfoTabID", SqlDbType.Int,4)			};
				parameters[0].Value = Blog_SiteInfoTabID;

				return DbHelperSQL.Exists(strSql.ToString(),parameters);
			}


			/// <summary>
			/// 增加一条数据
			/// </summary>
			public int Add(ZenviVel.Model.Blog_SiteInfoTab model)
			{
				StringBuilder strSql=new StringBuilder();
				strSql.Append("insert into Blog_SiteInfoTab(");
				strSql.Append("Blog_UserInfoTabID,Blog_SiteUrl,Blog_Site,Blog_INT_RESERVED1,Blog_INT_RESERVED2,Blog_STR_RESERVED1,Blog_STR_RESERVED2,Blog_DECIMAL_RESERVED1,Blog_DECIMAL_RESERVED2,Blog_DATETIME_RESERVED1,Blog_DATETIME_RESERVED2)");
				strSql.Append(" values (");
				strSql.Append("@Blog_UserInfoTabID,@Blog_SiteUrl,@Blog_Site,@Blog_INT_RESERVED1,@Blog_INT_RESERVED2,@Blog_STR_RESERVED1,@Blog_STR_RESERVED2,@Blog_DECIMAL_RESERVED1,@Blog_DECIMAL_RESERVED2,@Blog_DATETIME_RESERVED1,@Blog_DATETIME_RESERVED2)");
				// The second statement in the batch returns the identity just generated, so
				// GetSingle yields the new key.
				strSql.Append(";select @@IDENTITY");
				SqlParameter[] parameters = {
					new SqlParameter("@Blog_UserInfoTabID", SqlDbType.Int,4),
					new SqlParameter("@Blog_SiteUrl", SqlDbType.VarChar,500),
					new SqlParameter("@Blog_Site", SqlDbType.VarChar,64),
					new SqlParameter("@Blog_INT_RESERVED1", SqlDbType.Int,4),
					new SqlParameter("@Blog_INT_RESERVED2", SqlDbType.Int,4),
					new SqlParameter("@Blog_STR_RESERVED1", SqlDbType.VarChar,300),
					new SqlParameter("@Blog_STR_RESERVED2", SqlDbType.VarChar,300),
					new SqlParameter("@Blog_DECIMAL_RESERVED1", SqlDbType.Decimal,9),
					new SqlParameter("@Blog_DECIMAL_RESERVED2", SqlDbType.Decimal,9),
					new SqlParameter("@Blog_DATETIME_RESERVED1", SqlDbType.DateTime),
					new SqlParameter("@Blog_DATETIME_RESERVED2", SqlDbType.DateTime)};
				// Values are assigned by index and must follow the order of the array above.
				parameters[0].Value = model.Blog_UserInfoTabID;
				parameters[1].Value = model.Blog_SiteUrl;
				parameters[2].Value = model.Blog_Site;
				parameters[3].Value = model.Blog_INT_RESERVED1;
				parameters[4].Value = model.Blog_INT_RESERVED2;
				parameters[5].Value = model.Blog_STR_RESERVED1;
				parameters[6].Value = model.Blog_STR_RESERVED2;
				parameters[7].Value = model.Blog_DECIMAL_RESERVED1;
				parameters[8].Value = model.Blog_DECIMAL_RESERVED2;
				parameters[9].Value = model.Blog_DATETIME_RESERVED1;
				parameters[10].Value = model.Blog_DATETIME_RESERVED2;

				object obj = DbHelperSQL.GetSingle(strSql.ToString(),parameters);
				// Returns 0 when the batch gives no identity value. Otherwise it returns the new
				// key, converted from the numeric value that @@IDENTITY produces.
				if (obj == null)
				{
					return 0;
				}
				else
				{
					return Convert.ToInt32(obj);
				}
			}
			/// <summary>
			/// 更新一条数据
			/// </summary>
			public void Update(ZenviVel.Model.Blog_SiteInfoTab model)
			{
				StringBuilder strSql=new StringBuilder();
				strSql.Append("update Blog_SiteInfoTab set ");
				strSql.Append("Blog_UserInfoTabID=@Blog_UserInfoTabID,");
				strSql.Append("Blog_SiteUrl=@Blog_SiteUrl,");
				strSql.Append("Blog_Site=@Blog_Site,");
				strSql.Append("Blog_INT_RESERVED1=@Blog_INT_RESERVED1,");
				strSql.Append("Blog_INT_RESERVED2=@Blog_INT_RESERVED2,");
				strSql.Append("Blog_STR_RESERVED1=@Blog_STR_RESERVED1,");
				strSql.Append("Blog_STR_RESERVED2=@Blog_STR_RESERVED2,");
				strSql.Append("Blog_DECIMAL_RESERVED1=@Blog_DECIMAL_RESERVED1,");
				strSql.Append("Blog_DECIMAL_RESERVED2=@Blog_DECIMAL_RESERVED2,");
				strSql.Append("Blog_DATETIME_RESERVED1=@Blog_DATETIME_RESERVED1,");
				strSql.Append("Blog_DATETIME_RESERVED2=@Blog_DATETIME_RESERVED2");
				strSql.Append(" where Blog_SiteInfoTabID=@Blog_SiteInfoTabID ");
				SqlParameter[] parameters = {
					new SqlParameter("@Blog_UserInfoTabID", SqlDbType.Int,4),
					new SqlParameter("@Blog_SiteUrl", SqlDbType.VarChar,500),
					new SqlParameter("@Blog_Site", SqlDbType.VarChar,64),
					new SqlParameter("@Blog_INT_RESERVED1", SqlDbType.Int,4),
					new SqlParameter("@Blog_INT_RESERVED2", SqlDbType.Int,4),
					new SqlParameter("@Blog_STR_RESERVED1", SqlDbType.VarChar,300),
					new SqlParameter("@Blog_STR_RESERVED2", SqlDbType.VarChar,300),
					new SqlParameter("@Blog_DECIMAL_RESERVED1", SqlDbType.Decimal,9),
					new SqlParameter("@Blog_DECIMAL_RESERVED2", SqlDbType.Decimal,9),
					new SqlParameter("@Blog_DATETIME_RESERVED1", SqlDbType.DateTime),
					new SqlParameter("@Blog_DATETIME_RESERVED2", SqlDbType.DateTime),
					new SqlParameter("@Blog_SiteInfoTabID", SqlDbType.Int,4)};
				parameters[0].Value = model.Blog_UserInfoTabID;
				parameters[1].Value = model.Blog_SiteUrl;
				parameters[2].Value = model.Blog_Site;
				parameters[3].Value = model.Blog_INT_RESERVED1;
				parameters[4].Value = model.Blog_INT_RESERVED2;
				parameters[5].Value = model.Blog_STR_RESERVED1;
				parameters[6].Value = model.Blog_STR_RESERVED2;
				parameters[7].Value = model.Blog_DECIMAL_RESERVED1;
				parameters[8].Value = model.Blog_DECIMAL_RESERVED2;
				parameters[9].Value = model.Blog_DATETIME_RESERVED1;
				parameters[10].Value = model.Blog_DATETIME_RESERVED2;
				parameters[11].Value = model.Blog_SiteInfoTabID;

				// The affected-row count from ExecuteSql is not returned, so an ID with no row
				// leaves the table unchanged and gives no signal.
				DbHelperSQL.ExecuteSql(strSql.ToString(),parameters);
			}

			/// <summary>
			/// 删除一条数据
			/// </summary>
			public void Delete(int Blog_SiteInfoTabID)
			{
				
				StringBuilder strSql=new StringBuilder();
				strSql.Append("delete from Blog_SiteInfoTab ");
				strSql.Append(" where Blog_SiteInfoTabID=@Blog_SiteInfoTabID ");
				SqlParameter[] parameters = {
					new SqlParameter("@Blog_SiteInfoTabID", SqlDbType.Int,4)			};
				parameters[0].Value = Blog_SiteInfoTabID;

				// A key with no row affects nothing and raises no error.
				DbHelperSQL.ExecuteSql(strSql.ToString(),parameters);
			}
			/// <summary>
			/// 得到一个对象实体
			/// </summary>
			public ZenviVel.Model.Blog_SiteInfoTab GetModel(int Blog_SiteInfoTabID)
			{
				
				StringBuilder strSql=new StringBuilder();
				// "top 1" keeps only the first row the query finds.
				strSql.Append("select  top 1 Blog_SiteInfoTabID,Blog_UserInfoTabID,Blog_SiteUrl,Blog_Site,Blog_INT_RESERVED1,Blog_INT_RESERVED2,Blog_STR_RESERVED1,Blog_STR_RESERVED2,Blog_DECIMAL_RESERVED1,Blog_DECIMAL_RESERVED2,Blog_DATETIME_RESERVED1,Blog_DATETIME_RESERVED2 from Blog_SiteInfoTab ");
				strSql.Append(" where Blog_SiteInfoTabID=@Blog_SiteInfoTabID ");
				SqlParameter[] parameters = {
					new SqlParameter("@Blog_SiteInfoTabID", SqlDbType.Int,4)			};
				parameters[0].Value = Blog_SiteInfoTabID;

				// The model is created before the query but returned only when a row exists;
				// otherwise the result is null.
				ZenviVel.Model.Blog_SiteInfoTab model=new ZenviVel.Model.Blog_SiteInfoTab();
				DataSet ds=DbHelperSQL.Query(strSql.ToString(),parameters);
				if(ds.Tables[0].Rows.Count>0)
				{
					// Each nullable column is copied only when its text is non-empty, so a NULL
					// column leaves the property null.
					if(ds.Tables[0].Rows[0]["Blog_SiteInfoTabID"].ToString()!="")
					{
						model.Blog_SiteInfoTabID=int.Parse(ds.Tables[0].Rows[0]["Blog_SiteInfoTabID"].ToString());
					}
					if(ds.Tables[0].Rows[0]["Blog_UserInfoTabID"].ToString()!="")
					{
						model.Blog_UserInfoTabID=int.Parse(ds.Tables[0].Rows[0]["Blog_UserInfoTabID"].ToString());
					}
					// String columns are copied unconditionally, so NULL becomes "" rather than
					// null.
					model.Blog_SiteUrl=ds.Tables[0].Rows[0]["Blog_SiteUrl"].ToString();
					model.Blog_Site=ds.Tables[0].Rows[0]["Blog_Site"].ToString();
					if(ds.Tables[0].Rows[0]["Blog_INT_RESERVED1"].ToString()!="")
					{
						model.Blog_INT_RESERVED1=int.Parse(ds.Tables[0].Rows[0]["Blog_INT_RESERVED1"].ToString());
					}
					if(ds.Tables[0].Rows[0]["Blog_INT_RESERVED2"].ToString()!="")
					{
						model.Blog_INT_RESERVED2=int.Parse(ds.Tables[0].Rows[0]["Blog_INT_RESERVED2"].ToString());
					}
					model.Blog_STR_RESERVED1=ds.Tables[0].Rows[0]["Blog_STR_RESERVED1"].ToString();
					model.Blog_STR_RESERVED2=ds.Tables[0].Rows[0]["Blog_STR_RESERVED2"].ToString();
					if(ds.Tables[0].Rows[0]["Blog_DECIMAL_RESERVED1"].ToString()!="")
					{
						// Decimal and date values pass through their text form, which is formatted
						// and parsed with the current culture.
						model.Blog_DECIMAL_RESERVED1=decimal.Parse(ds.Tables[0].Rows[0]["Blog_DECIMAL_RESERVED1"].ToString());
					}
					if(ds.Tables[0].Rows[0]["Blog_DECIMAL_RESERVED2"].ToString()!="")
					{
						model.Blog_DECIMAL_RESERVED2=decimal.Parse(ds.Tables[0].Rows[0]["Blog_DECIMAL_RESERVED2"].ToString());
					}
					if(ds.Tables[0].Rows[0]["Blog_DATETIME_RESERVED1"].ToString()!="")
					{
						model.Blog_DATETIME_RESERVED1=DateTime.Parse(ds.Tables[0].Rows[0]["Blog_DATETIME_RESERVED1"].ToString());
					}
					if(ds.Tables[0].Rows[0]["Blog_DATETIME_RESERVED2"].ToString()!="")
					{
						model.Blog_DATETIME_RESERVED2=DateTime.Parse(ds.Tables[0].Rows[0]["Blog_DATETIME_RESERVED2"].ToString());
					}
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
			public DataSet GetList(string strWhere)
			{
				StringBuilder strSql=new StringBuilder();
				strSql.Append("select Blog_SiteInfoTabID,Blog_UserInfoTabID,Blog_SiteUrl,Blog_Site,Blog_INT_RESERVED1,Blog_INT_RESERVED2,Blog_STR_RESERVED1,Blog_STR_RESERVED2,Blog_DECIMAL_RESERVED1,Blog_DECIMAL_RESERVED2,Blog_DATETIME_RESERVED1,Blog_DATETIME_RESERVED2 ");
				strSql.Append(" FROM Blog_SiteInfoTab ");
				// strWhere is appended as raw SQL and must not be null. An empty or blank string
				// lists every row.
				if(strWhere.Trim()!="")
				{
					strSql.Append(" where "+strWhere);
				}
				return DbHelperSQL.Query(strSql.ToString());
			}

			/// <summary>
			/// 获得前几行数据
			/// </summary>
			public DataSet GetList(int Top,string strWhere,string filedOrder)
			{
				StringBuilder strSql=new StringBuilder();
				strSql.Append("select ");
				// A Top of 0 or less leaves out the top clause. For example, Top=5, strWhere=""
				// and filedOrder="Blog_SiteInfoTabID desc" give "select  top 5 ... FROM
				// Blog_SiteInfoTab  order by Blog_SiteInfoTabID desc".
				if(Top>0)
				{
					strSql.Append(" top "+Top.ToString());
				}
				strSql.Append(" Blog_SiteInfoTabID,Blog_UserInfoTabID,Blog_SiteUrl,Blog_Site,Blog_INT_RESERVED1,Blog_INT_RESERVED2,Blog_STR_RESERVED1,Blog_STR_RESERVED2,Blog_DECIMAL_RESERVED1,Blog_DECIMAL_RESERVED2,Blog_DATETIME_RESERVED1,Blog_DATETIME_RESERVED2 ");
				strSql.Append(" FROM Blog_SiteInfoTab ");
				if(strWhere.Trim()!="")
				{
					strSql.Append(" where "+strWhere);
				}
				// The order by clause is always appended, so filedOrder must name at least one
				// column.
				strSql.Append(" order by " + filedOrder);
				return DbHelperSQL.Query(strSql.ToString());
			}

			#endregion  BasicMethod
		} 
}
