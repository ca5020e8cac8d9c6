/*
 * Serializable holder for one blog account; the form edits its API URL, user name and password and
 * uses them to call the blog service.
 */
using System;
namespace JALVORIA.Model
{
	/// <summary>
	/// AU_AccountInfo:实体类(博客帐号)
	/// </summary>
	[Serializable]
	public partial class AU_AccountInfo
	{
		public AU_AccountInfo()
		{}
		public int AU_AccountInfoID { get; set; }
		public string AU_BlogApiUrl { get; set; }
		public string AU_UserName { get; set; }
		public string AU_Password { get; set; }
		public string AU_BlogUrl { get; set; }
		public string AU_BlogName { get; set; }
		public string AU_CustomBlogName { get; set; }
	}
}
