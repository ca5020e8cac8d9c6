/*
 * Reads and writes rows of the Blog_UserInfoTab SQL Server table through the static DbHelperSQL
 * helper, with one method per statement: a max-ID lookup, an existence check, an insert, an
 * update, a delete, a single-row load and two list queries. The single-row methods build fixed SQL
 * text and pass values as named parameters, while both list methods append caller-supplied where
 * and order text directly to the statement. Insert and update bind the same thirteen data columns
 * from a model object in the same order, and the single-row load maps a returned DataRow back onto
 * a new model. The class keeps no state, so its methods can be called in any order.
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
		/// 数据访问类:Blog_UserInfoTab
		/// </summary>
		public class Blog_UserInfoTab
		{
			public Blog_UserInfoTab()
			{}
			#region  BasicMethod

			/// <summary>
			/// 得到最大ID
			/// </summary>
			public int GetMaxId()
			{
		// Passes the key column name first and the table name second to the helper.
		return DbHelperSQL.GetMaxID("Blog_UserInfoTabID", "Blog_UserInfoTab"); 
			}

			/// <summary>
			/// 是否存在该记录
			/// </summary>
			public bool Exists(int Blog_UserInfoTabID)
			{
				StringBuilder strSql=new StringBuilder();
				// count(1) over the key gives the number of rows with this ID, and that count is
				// what the helper's Exists call receives.
				strSql.Append("select count(1) from Blog_UserInfoTab");
				strSql.Append(" where Blog_UserInfoTabID=@Blog_UserInfoTabID ");
				// Size 4 is the byte width of a SQL int, matching the key column's type.
				SqlParameter[] parameters = {
					new SqlParameter("@Blog_UserInfoTabID", SqlDbType.Int,4)			};
				parameters[0].Value = Blog_UserInfoTabID;

				return DbHelperSQL.Exists(strSql.ToString(),parameters);
			}


			/// <summary>
			/// 增加一条数据
			/// </summary>
			public int Add(ZenviVel.Model.Blog_UserInfoTab model)
			{
				StringBuilder strSql=new StringBuilder();
				strSql.Append("insert into Blog_UserInfoTab(");
				strSql.Append("Blog_UserName,Blog_UserPassword,Blog_bIsVip,Blog_RegDate,Blog_BecomeVipDate,Blog_INT_RESERVED1,Blog_INT_RESERVED2,Blog_STR_RESERVED1,Blog_STR_RESERVED2,Blog_DECIMAL_RESERVED1,Blog_DECIMAL_RESERVED2,Blog_DATETIME_RESERVED1,Blog_DATETIME_RESERVED2)");
				strSql.Append(" values (");
				strSql.Append("@Blog_UserName,@Blog_UserPassword,@Blog_bIsVip,@Blog_RegDate,@Blog_BecomeVipDate,@Blog_INT_RESERVED1,@Blog_INT_RESERVED2,@Blog_STR_RESERVED1,@Blog_STR_RESERVED2,@Blog_DECIMAL_RESERVED1,@Blog_DECIMAL_RESERVED2,@Blog_DATETIME_RESERVED1,@Blog_DATETIME_RESERVED2)");
				// Runs in the same batch as the insert, so the single value that comes back is the
				// session's last identity value, the new row's key.
				strSql.Append(";select @@IDENTITY");
				// Parameter order follows the column list above, because the assignments below
				// fill values by array index; adding a column means changing the column list, the
				// values list, this array and the indexes together.
				SqlParameter[] parameters = {
					new SqlParameter("@Blog_UserName", SqlDbType.VarChar,100),
					new SqlParameter("@Blog_UserPassword", SqlDbType.VarChar,160),
					new SqlParameter("@Blog_bIsVip", SqlDbType.Bit,1),
					new SqlParameter("@Blog_RegDate", SqlDbType.DateTime),
					new SqlParameter("@Blog_BecomeVipDate", SqlDbType.DateTime),
					new SqlParameter("@Blog_INT_RESERVED1", SqlDbType.Int,4),
					new SqlParameter("@Blog_INT_RESERVED2", SqlDbType.Int,4),
					new SqlParameter("@Blog_STR_RESERVED1", SqlDbType.VarChar,300),
					new SqlParameter("@Blog_STR_RESERVED2", SqlDbType.VarChar,300),
					new SqlParameter("@Blog_DECIMAL_RESERVED1", SqlDbType.Decimal,9),
					new SqlParameter("@Blog_DECIMAL_RESERVED2", SqlDbType.Decimal,9),
					new SqlParameter("@Blog_DATETIME_RESERVED1", SqlDbType.DateTime),
					new SqlParameter("@Blog_DATETIME_RESERVED2", SqlDbType.DateTime)};
				// Slots 0 to 12 take the model's properties in column order.
				parameters[0].Value = model.Blog_UserName;
				parameters[1].Value = model.Blog_UserPassword;
				parameters[2].Value = model.Blog_bIsVip;
				parameters[3].Value = model.Blog_RegDate;
				parameters[4].Value = model.Blog_BecomeVipDate;
				parameters[5].Value = model.Blog_INT_RESERVED1;
				parameters[6].Value = model.Blog_INT_RESERVED2;
				parameters[7].Value = model.Blog_STR_RESERVED1;
				parameters[8].Value = model.Blog_STR_RESERVED2;
				parameters[9].Value = model.Blog_DECIMAL_RESERVED1;
				parameters[10].Value = model.Blog_DECIMAL_RESERVED2;
				parameters[11].Value = model.Blog_DATETIME_RESERVED1;
				parameters[12].Value = model.Blog_DATETIME_RESERVED2;

				// GetSingle hands back the first column of the first row of the batch's result,
				// which here is the identity value.
				object obj = DbHelperSQL.GetSingle(strSql.ToString(),parameters);
				// With no value returned, Add returns 1. Otherwise the value is converted, so an
				// identity of 42, which arrives as a numeric, gives 42.
				if (obj == null)
				{
					return 1;
				}
				else
				{
					return Convert.ToInt32(obj);
				}
			}
			/// <summary>
			/// 更新一条数据
			/// </summary>
			public void Update(ZenviVel.Model.Blog_UserInfoTab model)
			{
				StringBuilder strSql=new StringBuilder();
				strSql.Append("update Blog_UserInfoTab set ");
				strSql.Append("Blog_UserName=@Blog_UserName,");
				strSql.Append("Blog_UserPassword=@Blog_UserPassword,");
				strSql.Append("Blog_bIsVip=@Blog_bIsVip,");
				strSql.Append("Blog_RegDate=@Blog_RegDate,");
				strSql.Append("Blog_BecomeVipDate=@Blog_BecomeVipDate,");
				strSql.Append("Blog_INT_RESERVED1=@Blog_INT_RESERVED1,");
				strSql.Append("Blog_INT_RESERVED2=@Blog_INT_RESERVED2,");
				strSql.Append("Blog_STR_RESERVED1=@Blog_STR_RESERVED1,");
				strSql.Append("Blog_STR_RESERVED2=@Blog_STR_RESERVED2,");
				strSql.Append("Blog_DECIMAL_RESERVED1=@Blog_DECIMAL_RESERVED1,");
				strSql.Append("Blog_DECIMAL_RESERVED2=@Blog_DECIMAL_RESERVED2,");
				strSql.Append("Blog_DATETIME_RESERVED1=@Blog_DATETIME_RESERVED1,");
				strSql.Append("Blog_DATETIME_RESERVED2=@Blog_DATETIME_RESERVED2");
				// The key parameter comes last in the array, at index 13, after the thirteen data
				// parameters.
				strSql.Append(" where Blog_UserInfoTabID=@Blog_UserInfoTabID ");
				SqlParameter[] parameters = {
					new SqlParameter("@Blog_UserName", SqlDbType.VarChar,100),
					new SqlParameter("@Blog_UserPassword", SqlDbType.VarChar,160),
					new SqlParameter("@Blog_bIsVip", SqlDbType.Bit,1),
					new SqlParameter("@Blog_RegDate", SqlDbType.DateTime),
					new SqlParameter("@Blog_BecomeVipDate", SqlDbType.DateTime),
					new SqlParameter("@Blog_INT_RESERVED1", SqlDbType.Int,4),
					new SqlParameter("@Blog_INT_RESERVED2", SqlDbType.Int,4),
					new SqlParameter("@Blog_STR_RESERVED1", SqlDbType.VarChar,300),
					new SqlParameter("@Blog_STR_RESERVED2", SqlDbType.VarChar,300),
					new SqlParameter("@Blog_DECIMAL_RESERVED1", SqlDbType.Decimal,9),
					new SqlParameter("@Blog_DECIMAL_RESERVED2", SqlDbType.Decimal,9),
					new SqlParameter("@Blog_DATETIME_RESERVED1", SqlDbType.DateTime),
					new SqlParameter("@Blog_DATETIME_RESERVED2", SqlDbType.DateTime),
					new SqlParameter("@Blog_UserInfoTabID", SqlDbType.Int,4)};
				parameters[0].Value = model.Blog_UserName;
				parameters[1].Value = model.Blog_UserPassword;
				parameters[2].Value = model.Blog_bIsVip;
				parameters[3].Value = model.Blog_RegDate;
				parameters[4].Value = model.Blog_BecomeVipDate;
				parameters[5].Value = model.Blog_INT_RESERVED1;
				parameters[6].Value = model.Blog_INT_RESERVED2;
				parameters[7].Value = model.Blog_STR_RESERVED1;
				parameters[8].Value = model.Blog_STR_RESERVED2;
				parameters[9].Value = model.Blog_DECIMAL_RESERVED1;
				parameters[10].Value = model.Blog_DECIMAL_RESERVED2;
				parameters[11].Value = model.Blog_DATETIME_RESERVED1;
				parameters[12].Value = model.Blog_DATETIME_RESERVED2;
				parameters[13].Value = model.Blog_UserInfoTabID;

				// Update returns nothing, so callers cannot tell from it whether any row matched
				// the ID.
				DbHelperSQL.ExecuteSql(strSql.ToString(),parameters);
			}

			/// <summary>
			/// 删除一条数据
			/// </summary>
			public void Delete(int Blog_UserInfoTabID)
			{
				
				StringBuilder strSql=new StringBuilder();
				strSql.Append("delete from Blog_UserInfoTab ");
				strSql.Append(" where Blog_UserInfoTabID=@Blog_UserInfoTabID ");
				SqlParameter[] parameters = {
					new SqlParameter("@Blog_UserInfoTabID", SqlDbType.Int,4)			};
				parameters[0].Value = Blog_UserInfoTabID;

				// As with Update, a missing ID changes no rows and raises nothing from this
				// method.
				DbHelperSQL.ExecuteSql(strSql.ToString(),parameters);
			}
			/// <summary>
			/// 得到一个对象实体
			/// </summary>
			public ZenviVel.Model.Blog_UserInfoTab GetModel(int Blog_UserInfoTabID)
			{
				
				StringBuilder strSql=new StringBuilder();
				// The key filter plus top 1 means at most one row comes back.
				strSql.Append("select  top 1 Blog_UserInfoTabID,Blog_UserName,Blog_UserPassword,Blog_bIsVip,Blog_RegDate,Blog_BecomeVipDate,Blog_INT_RESERVED1,Blog_INT_RESERVED2,Blog_STR_RESERVED1,Blog_STR_RESERVED2,Blog_DECIMAL_RESERVED1,Blog_DECIMAL_RESERVED2,Blog_DATETIME_RESERVED1,Blog_DATETIME_RESERVED2 from Blog_UserInfoTab ");
				strSql.Append(" where Blog_UserInfoTabID=@Blog_UserInfoTabID ");
				SqlParameter[] parameters = {
					new SqlParameter("@Blog_UserInfoTabID", SqlDbType.Int,4)			};
				parameters[0].Value = Blog_UserInfoTabID;

				// The model is created before the query but is returned only when a row is found.
				ZenviVel.Model.Blog_UserInfoTab model=new ZenviVel.Model.Blog_UserInfoTab();
				DataSet ds=DbHelperSQL.Query(strSql.ToString(),parameters);
				if(ds.Tables[0].Rows.Count>0)
				{
					// DBNull.ToString() gives an empty string, so each empty check skips a NULL
					// column and leaves that property at the model's default.
					if(ds.Tables[0].Rows[0]["Blog_UserInfoTabID"].ToString()!="")
					{
						model.Blog_UserInfoTabID=int.Parse(ds.Tables[0].Rows[0]["Blog_UserInfoTabID"].ToString());
					}
					// String columns are copied without a check, so a NULL name or password
					// becomes an empty string, not null.
					model.Blog_UserName=ds.Tables[0].Rows[0]["Blog_UserName"].ToString();
					model.Blog_UserPassword=ds.Tables[0].Rows[0]["Blog_UserPassword"].ToString();
					if(ds.Tables[0].Rows[0]["Blog_bIsVip"].ToString()!="")
					{
						// Accepts either "1" or a boolean's text, "True", lowered to "true". Any
						// other non-empty value sets false.
						if((ds.Tables[0].Rows[0]["Blog_bIsVip"].ToString()=="1")||(ds.Tables[0].Rows[0]["Blog_bIsVip"].ToString().ToLower()=="true"))
						{
						model.Blog_bIsVip=true;
						}
						else
						{
							model.Blog_bIsVip=false;
						}
					}
					if(ds.Tables[0].Rows[0]["Blog_RegDate"].ToString()!="")
					{
						// The value makes a round trip through text, so DateTime.Parse reads the
						// current culture's format, the same format ToString wrote.
						model.Blog_RegDate=DateTime.Parse(ds.Tables[0].Rows[0]["Blog_RegDate"].ToString());
					}
					if(ds.Tables[0].Rows[0]["Blog_BecomeVipDate"].ToString()!="")
					{
						model.Blog_BecomeVipDate=DateTime.Parse(ds.Tables[0].Rows[0]["Blog_BecomeVipDate"].ToString());
					}
					if(ds.Tables[0].Rows[0]["Blog_INT_RESERVED1"].ToString()!="")
					{
						// int.Parse throws if the text is not a whole number in int range, and
						// that exception reaches the caller.
						model.Blog_INT_RESERVED1=int.Parse(ds.Tables[0].Rows[0]["Blog_INT_RESERVED1"].ToString());
					}
					if(ds.Tables[0].Rows[0]["Blog_INT_RESERVED2"].ToString()!="")
					{
						model.Blog_INT_RESERVED2=int.Parse(ds.Tables[0].Rows[0]["Blog_INT_RESERVED2"].ToString());
					}
					// Like the name and password, the reserved strings turn NULL into an empty
					// string.
					model.Blog_STR_RESERVED1=ds.Tables[0].Rows[0]["Blog_STR_RESERVED1"].ToString();
					model.Blog_STR_RESERVED2=ds.Tables[0].Rows[0]["Blog_STR_RESERVED2"].ToString();
					if(ds.Tables[0].Rows[0]["Blog_DECIMAL_RESERVED1"].ToString()!="")
					{
						// Decimal values also make a round trip through current-culture text
						// before decimal.Parse reads them.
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
					// No matching row gives null, not an empty model, so callers must check for
					// null before using the result.
					return null;
				}
			}

			/// <summary>
			/// 获得数据列表
			/// </summary>
			public DataSet GetList(string strWhere)
			{
				StringBuilder strSql=new StringBuilder();
				strSql.Append("select Blog_UserInfoTabID,Blog_UserName,Blog_UserPassword,Blog_bIsVip,Blog_RegDate,Blog_BecomeVipDate,Blog_INT_RESERVED1,Blog_INT_RESERVED2,Blog_STR_RESERVED1,Blog_STR_RESERVED2,Blog_DECIMAL_RESERVED1,Blog_DECIMAL_RESERVED2,Blog_DATETIME_RESERVED1,Blog_DATETIME_RESERVED2 ");
				strSql.Append(" FROM Blog_UserInfoTab ");
				// An empty or all-whitespace filter returns every row. A null strWhere throws at
				// Trim. Any other text goes after the where keyword exactly as given, so it must
				// be a complete SQL condition without the keyword.
				if(strWhere.Trim()!="")
				{
					strSql.Append(" where "+strWhere);
				}
				// Uses the parameterless Query overload, so any values must already be written
				// into strWhere as SQL text.
				return DbHelperSQL.Query(strSql.ToString());
			}

			/// <summary>
			/// 获得前几行数据
			/// </summary>
			public DataSet GetList(int Top,string strWhere,string filedOrder)
			{
				StringBuilder strSql=new StringBuilder();
				strSql.Append("select ");
				// Top must be positive to add a limit. Zero or a negative value returns all
				// matching rows. For example, Top 10 produces "select  top 10
				// Blog_UserInfoTabID,...".
				if(Top>0)
				{
					strSql.Append(" top "+Top.ToString());
				}
				strSql.Append(" Blog_UserInfoTabID,Blog_UserName,Blog_UserPassword,Blog_bIsVip,Blog_RegDate,Blog_BecomeVipDate,Blog_INT_RESERVED1,Blog_INT_RESERVED2,Blog_STR_RESERVED1,Blog_STR_RESERVED2,Blog_DECIMAL_RESERVED1,Blog_DECIMAL_RESERVED2,Blog_DATETIME_RESERVED1,Blog_DATETIME_RESERVED2 ");
				strSql.Append(" FROM Blog_UserInfoTab ");
				// Filter handling matches the one-argument GetList: blank means no where clause.
				if(strWhere.Trim()!="")
				{
					strSql.Append(" where "+strWhere);
				}
				// The order by clause is always appended, so filedOrder must hold at least one
				// column or expression. An empty value leaves a bare "order by" and the query
				// fails in SQL.
				strSql.Append(" order by " + filedOrder);
				return DbHelperSQL.Query(strSql.ToString());
			}

			#endregion  BasicMethod
		} 
}
