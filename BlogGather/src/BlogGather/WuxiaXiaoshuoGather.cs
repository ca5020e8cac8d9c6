/*
 * Sets up the gatherer for the wuxiaxiaoshuo site by overriding hooks of BlogGatherBase. The
 * overrides supply the site key, a URL filter regex, UTF-8 encoding, prompt strings and a fixed
 * title. The queue is seeded with one fixed page whatever index is passed, and the advertising
 * check is empty, so this gatherer never sets an advertising flag.
 */
using System.Text;
using System.Windows.Forms;

using System.ComponentModel;
using System.Runtime.CompilerServices;
using FormDelegate;
using HtmlAgilityPack;
using Fizzler.Systems;

namespace BlogGather
{
	class WuxiaXiaoshuoGather : BlogGatherBase
	{
		#region * 更新相关

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void CheckLastAdsComment()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetSiteEngName()
		{
			return "wuxiaxiaoshuo";
		}

		#endregion

		#region * 构造函数

		[MethodImpl(MethodImplOptions.NoInlining)]
		public WuxiaXiaoshuoGather() 
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public WuxiaXiaoshuoGather(string strWholeDbName, string strSiteName, string strNetService, TaskDelegate logInfoDelegate, 
			TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment)
			: base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
		{
		}
		#endregion
		#region 采集

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetUrlFilterRule()
		{
			return "列表|目录|http://www.wuxiaxiaoshuo.com/(\\d+)_(\\d+)/";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void GatherInitFirstUrls(int index)
		{
			// The index argument is ignored, so every run starts from this single page.
			m_wd.AddUrlQueue(@"http://www.wuxiaxiaoshuo.com/11_11294/", GetReferer(), "");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override Encoding GetBlogEncoding()
		{
			Encoding encoding = Encoding.UTF8;
			return encoding;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetUrlTip(string webSite)
		{
			string tip = "先输入小说内容页 URL 地址，如：" + webSite + "/";
			return tip;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetTip(string taskName)
		{
			string tip = "注：";
			return tip + taskName;
		}
		#endregion

		#region 通用采集提取方式 -- 指定内容的 css，由程序自动分析

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetTitle(string source)
		{
			// Every source string gives the same title, so all tasks of this gatherer share one
			// name.
			return "武侠小说";
		}
		#endregion
	}
}
