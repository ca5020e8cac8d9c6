/*
 * Adapts the shared blog gatherer to a GB2312-encoded forum site by overriding the hooks of
 * BlogGatherBase. These supply numbered list page URLs, a regex limiting which URLs are followed,
 * one selector for both category and date, and the page encoding. The per-post advertising check
 * searches the fetched page text directly. The last-comment check fetches the account's index page
 * instead. GetTitle reads the page's title element and keeps what comes before the first
 * underscore.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using FormDelegate;
using HtmlAgilityPack;

using Fizzler.Systems.HtmlAgilityPack;
using Newtonsoft.Json.Linq;
using System.IO.Compression;
using BlogGather;
using System.Runtime.CompilerServices;
using AU_HTML2TXT.BLL;


namespace  BlogGather
{
//http://www.19lou.com
 
 public class BlogGather19Lou : BlogGatherBase
 {
 [MethodImpl(MethodImplOptions.NoInlining)]
protected override string GetUrlCss()
{

// Selects script elements whose type attribute is exactly text/javascript.
string strCSS = "script[type='text/javascript']";

return strCSS;
}

 [MethodImpl(MethodImplOptions.NoInlining)]
protected override bool CheckAdsComment( string strPage, string strURl ) //查询文章页面是否含有广告评论
{
bool bAdsComment = false;
	// The match is case-sensitive over the whole page, so the comment text counts wherever it
	// appears.
	if( strPage.Contains(m_strAdsComment) )
	{
	bAdsComment = true;
	}
	
	return bAdsComment;
}

 [MethodImpl(MethodImplOptions.NoInlining)]
protected override void CheckLastAdsComment() //查询上次的最后一条评论是否广告评论
{
string strUrl = "http://www.forum-data.example/data/" + m_strTaskName + "/index.htm";

// The page is decoded as GB2312, matching GetBlogEncoding. The flag is only ever set to true here.
string LastAdsCommentPageString = GetPageDefaultGB2312(strUrl);

	if( LastAdsCommentPageString.Contains("embedded aspx_bg_commented") )
	{
	m_bHaveAdsCommemt = true;
	UpdateAdsComment();
	}
}

 [MethodImpl(MethodImplOptions.NoInlining)]
protected override string GetSiteEngName()
{
return "19lou";
}

 [MethodImpl(MethodImplOptions.NoInlining)]
public BlogGather19Lou() : base()
    {
    }

 [MethodImpl(MethodImplOptions.NoInlining)]
public BlogGather19Lou(String strWholeDbName, String strSiteName, String strNetService, FormDelegate.TaskDelegate logInfoDelegate, FormDelegate.TaskDelegate tdReport, BackgroundWorker backgroundWorker,string strAdsComment) : base( strWholeDbName,  strSiteName,  strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment  )
{
}

 [MethodImpl(MethodImplOptions.NoInlining)]
protected override string GetCategoryCss()
{
return "div.newstitleAll";
}

 [MethodImpl(MethodImplOptions.NoInlining)]
protected override string GetDateCss()
{
return "div.newstitleAll";
}

 [MethodImpl(MethodImplOptions.NoInlining)]
protected override string GetUrlFilterRule()
{
// This matches the task's article pages, <task>/id/<number>/f (list pages are <task>/index_<page>.htm).
// The task name is inserted without regex escaping.
return "http://www.forum-data.example/data/(" + m_strTaskName + "/)id/[0-9]*/f";
}

 [MethodImpl(MethodImplOptions.NoInlining)]
protected override void GatherInitFirstUrls(int nStartPage)
{
string strPrefix = "http://www.forum-data.example/data/";

// {0} receives the page number, so page 7 gives <task>/index_7.htm. The task name becomes part of the
// format string, so a brace in it makes string.Format throw.
string strSuffix = "/index_{0}.htm";

string strFormat = strPrefix + m_strTaskName + strSuffix;

// Pages run from 500 down to nStartPage, so a start above 500 queues nothing.
for (int nPage = 500; nPage >= nStartPage; nPage--) 
{
string strPageUrl = string.Format(strFormat, nPage);

m_wd.AddUrlQueue(strPageUrl, GetReferer(), "");
}
}

 [MethodImpl(MethodImplOptions.NoInlining)]
protected override Encoding GetBlogEncoding()
{
    return Encoding.GetEncoding("gb2312");
}

 [MethodImpl(MethodImplOptions.NoInlining)]
public override string GetUrlTip(string strName)
{
return "http://www.forum-data.example/data/" + strName + "/index.htm";
}

 [MethodImpl(MethodImplOptions.NoInlining)]
public override string GetTip(string strPost)
{
return "http://www.forum-data.example/comment/" + strPost;
}

 [MethodImpl(MethodImplOptions.NoInlining)]
public override string GetTitle(string strName)
{
string strUrl = "http://www.forum-data.example/data/" + strName + "/index.htm";

// The page is fetched and decoded as GB2312 before parsing.
string strPage = GetPageDefaultGB2312(strUrl);

HtmlAgilityPack.HtmlDocument htmlDoc = new  HtmlAgilityPack.HtmlDocument();
htmlDoc.OptionAddDebuggingAttributes = false;
htmlDoc.OptionAutoCloseOnEnd = true;
htmlDoc.OptionFixNestedTags = true;
htmlDoc.OptionReadEncoding = true;
htmlDoc.LoadHtml(strPage);

string PAGETITLE = "";

IEnumerable<HtmlNode> titleNodes = htmlDoc.DocumentNode.QuerySelectorAll("title");

// Fizzler returns an empty sequence when nothing matches, leaving the title empty. Only the first
// title element is used.
if (titleNodes.Count() > 0)
    {
    PAGETITLE = titleNodes.ToArray()[0].InnerText;
    }

// Keeps the text before the first underscore, so "My trip_Board" gives "My trip". An underscore at
// index 0 gives an empty title.
int nIndex = PAGETITLE.IndexOf("_");
	if( nIndex >= 0)
  {
  PAGETITLE = PAGETITLE.Substring(0,nIndex);
  }

 PAGETITLE = Regex.Replace(PAGETITLE, @"<[^>]*>","" );

 PAGETITLE = Regex.Replace(PAGETITLE, @"<.*?>","" );

// Only trailing whitespace is removed, so leading spaces stay.
PAGETITLE = PAGETITLE.TrimEnd();

return PAGETITLE;
}
}
}
