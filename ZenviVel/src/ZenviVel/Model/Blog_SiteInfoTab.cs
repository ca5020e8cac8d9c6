/*
 * Serializable holder for one Blog_SiteInfoTab row, filled and read by the matching data access
 * class. Nullable members carry SQL NULL columns.
 */
using System;
namespace ZenviVel.Model
{
	/// <summary>
	/// Blog_SiteInfoTab:实体类(用户的站点)
	/// </summary>
	[Serializable]
	public partial class Blog_SiteInfoTab
	{
		public Blog_SiteInfoTab()
		{}
		public int Blog_SiteInfoTabID { get; set; }
		/// <summary>
		/// Holds null when the column is NULL. Add and Update send a null value as NULL through
		/// DbHelperSQL.
		/// </summary>
		public int? Blog_UserInfoTabID { get; set; }
		public string Blog_SiteUrl { get; set; }
		public string Blog_Site { get; set; }
		public int? Blog_INT_RESERVED1 { get; set; }
		public int? Blog_INT_RESERVED2 { get; set; }
		public string Blog_STR_RESERVED1 { get; set; }
		public string Blog_STR_RESERVED2 { get; set; }
		public decimal? Blog_DECIMAL_RESERVED1 { get; set; }
		public decimal? Blog_DECIMAL_RESERVED2 { get; set; }
		public DateTime? Blog_DATETIME_RESERVED1 { get; set; }
		public DateTime? Blog_DATETIME_RESERVED2 { get; set; }
	}
}
