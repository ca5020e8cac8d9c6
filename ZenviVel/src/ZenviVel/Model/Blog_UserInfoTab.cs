/*
 * Serializable holder for one user row, with the same reserved int, string, decimal and date
 * columns as the site row.
 */
using System;
namespace ZenviVel.Model
{
	/// <summary>
	/// Blog_UserInfoTab:实体类(用户)
	/// </summary>
	[Serializable]
	public partial class Blog_UserInfoTab
	{
		public Blog_UserInfoTab()
		{}
		public int Blog_UserInfoTabID { get; set; }
		public string Blog_UserName { get; set; }
		public string Blog_UserPassword { get; set; }
		/// <summary>
		/// Declared as a plain bool, unlike the nullable members, so it always holds true or false.
		/// </summary>
		public bool Blog_bIsVip { get; set; }
		public DateTime? Blog_RegDate { get; set; }
		public DateTime? Blog_BecomeVipDate { get; set; }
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
