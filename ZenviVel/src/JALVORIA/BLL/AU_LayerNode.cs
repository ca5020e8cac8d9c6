/*
 * Passes each call straight to one data-access AU_LayerNode object with the same connection string
 * and arguments, and returns whatever it returns.
 */
using System;
using System.Data;
namespace JALVORIA.BLL
{
	/// <summary>
	/// AU_LayerNode
	/// </summary>
	public partial class AU_LayerNode
	{
		/// <summary>
		/// Created once per business object and shared by all of its methods.
		/// </summary>
		private readonly JALVORIA.DAL.AU_LayerNode dal=new JALVORIA.DAL.AU_LayerNode();
		public AU_LayerNode()
		{}
		#region  BasicMethod
		/// <summary>
		/// 得到最大ID
		/// </summary>
		public int GetMaxId(string strConString)
		{
			// The caller chooses the database on every call, because no connection string is
			// stored here.
			return dal.GetMaxId(strConString);
		}
		/// <summary>
		/// 增加一条数据
		/// </summary>
		public void Add(string strConString, JALVORIA.Model.AU_LayerNode model)
		{
			dal.Add(strConString, model);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public bool Update(string strConString, JALVORIA.Model.AU_LayerNode model)
		{
			return dal.Update(strConString, model);
		}
		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public JALVORIA.Model.AU_LayerNode GetModel(string strConString, int AU_LayerNodeID)
		{
			return dal.GetModel(strConString, AU_LayerNodeID);
		}
		/// <summary>
		/// 获得数据列表
		/// </summary>
		public DataSet GetList(string strConString, string strWhere)
		{
			// The filter text reaches the data-access layer unchanged.
			return dal.GetList(strConString, strWhere);
		}
		/// <summary>
		/// 获得第一条数据
		/// </summary>
		public DataSet GetListTop1(string strConString, string strWhere)
		{
			return dal.GetListTop1(strConString, strWhere);
		}
		#endregion  BasicMethod
	}
}
