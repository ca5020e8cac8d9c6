/*
 * Subclasses BlogGatherBase but gives it no page rules: the first-URL and ads-comment hooks do
 * nothing, and every selector, filter, tip and title hook returns an empty string. Only the site
 * name and page encoding return real values, each from Protection.StringDecoder.Decode. Both
 * constructors call Protection.RuntimeGuard.Initialize.
 */
using BlogGather;
using FormDelegate;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;

namespace BlogGather
{
	internal class BlogGatherTest : BlogGatherBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void CheckLastAdsComment()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetSiteEngName()
		{
			return Protection.StringDecoder.Decode(32312);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BlogGatherTest()
		{
			Protection.RuntimeGuard.Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BlogGatherTest(string strWholeDbName, string strSiteName, string strNetService, TaskDelegate logInfoDelegate, TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment) : base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
		{
			// This runs only after all seven arguments have been passed unchanged to the base
			// constructor.
			Protection.RuntimeGuard.Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetCategoryCss()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetDateCss()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetUrlFilterRule()
		{
			return "";
		}

		/// <summary>
		/// The empty body ignores pageNum, so no first URLs are added for any page.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void GatherInitFirstUrls(int pageNum)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Encoding GetBlogEncoding()
		{
			// Encoding.GetEncoding throws if the decoded name is not a known encoding, so such a
			// failure surfaces here.
			return Encoding.GetEncoding(Protection.StringDecoder.Decode(3648));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetUrlTip(string source)
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetTip(string source)
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetTitle(string source)
		{
			return "";
		}
	}
}
