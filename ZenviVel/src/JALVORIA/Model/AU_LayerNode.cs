/*
 * Serializable holder for one AU_LayerNode row. Every column except the key is nullable, so NULL
 * values read by the data access class come back as null.
 */
using System;
namespace JALVORIA.Model
{
	/// <summary>
	/// AU_LayerNode:实体类(采集项目数据库的链接节点)
	/// </summary>
	[Serializable]
	public partial class AU_LayerNode
	{
		public AU_LayerNode()
		{}
		public int AU_LayerNodeID { get; set; }
		/// <summary>
		/// CreateProject writes the root node with parent 0 and layer 1.
		/// </summary>
		public int? AU_ParentLayerNodeID { get; set; }
		public int? AU_UrlLayer { get; set; }
		public string AU_UrlAddress { get; set; }
		public string AU_UrlTitle { get; set; }
		public string AU_UrlContent { get; set; }
		public int? AU_IsVisit { get; set; }
		public int? AU_IsContainsPic { get; set; }
		public int? AU_RemoveSameOffset1 { get; set; }
		public int? AU_RemoveSameOffset2 { get; set; }
		public DateTime? AU_LastUpdateDate { get; set; }
		public string AU_TaskName { get; set; }
		public int? AU_ReserveInt7 { get; set; }
		public int? AU_ReserveInt8 { get; set; }
		public string AU_ReserveNStr1 { get; set; }
		public DateTime? AU_ReserveDateTime1 { get; set; }
	}
}
