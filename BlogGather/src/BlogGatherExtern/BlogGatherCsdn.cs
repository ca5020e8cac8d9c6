/*
 * Adapts the shared blog gatherer to one UTF-8 blog site by overriding the hooks of
 * BlogGatherBase. It supplies the list page URLs, the CSS selectors for category, date and body,
 * the regex deciding which URLs are followed, and the page encoding. The advertising-comment
 * checks do not read the fetched post. Instead they query a local HTTP service keyed by task name
 * and, for one post, by the post id taken from the post URL. GetTitle fetches the account's list
 * page on its own and turns its title spans into text usable as a file name.
 */
using System;

using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Text;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using HtmlAgilityPack;
using FormDelegate;
using Fizzler.Systems.HtmlAgilityPack;
using Newtonsoft.Json.Linq;

using BlogGather;
using AU_HTML2TXT.BLL;
using System.Runtime.CompilerServices;



namespace BlogGatherExtern
{
internal class BlogGatherCsdn : BlogGatherBase
{
 [MethodImpl(MethodImplOptions.NoInlining)]
protected override string GetUrlCss()
{
return "";

}

 [MethodImpl(MethodImplOptions.NoInlining)]
protected override void CheckLastAdsComment()
{
// Only the task name is sent here, while CheckAdsComment also sends a post id.
string strUrl = "http://127.0.0.1/savequeue?taskname=" + m_strTaskName;

string strPage = GetPageDefaultUTF8(strUrl);

	// The flag is only ever set to true, never reset, and it is set before UpdateAdsComment is
	// called.
	if( strPage.Contains("embedded aspx_bg_commented") )
	{
	m_bHaveAdsCommemt = true;
	UpdateAdsComment();
	}
}

 [MethodImpl(MethodImplOptions.NoInlining)]
protected override bool CheckAdsComment(string strPage,string strUrl)
{
// The post id is the last path segment: a URL ending in 12345.aspx gives 12345, a last segment of
// index.htm becomes empty, and a URL ending in '/' also gives an empty id.
string[] arrParts = strUrl.Split('/');

string strPostId = arrParts[arrParts.Length - 1];

	if( strPostId.Contains(".aspx") )
	{

	strPostId = strPostId.Replace(".aspx", "");
	}
	else
	{
	strPostId = strPostId.Replace("index.htm", "");
	}

string strQueryUrl = "http://127.0.0.1/savequeue?taskname=" + m_strTaskName + "&post_id=" + strPostId + "&take_sum=true";

string strResult = GetPageDefaultUTF8(strQueryUrl);

bool bAdsComment = false;

	// The service reply counts as a hit only if it contains m_strAdsComment, compared
	// case-sensitively.
	if( strResult.Contains(m_strAdsComment) )
	{
	bAdsComment = true;
	}

return bAdsComment;



}

 [MethodImpl(MethodImplOptions.NoInlining)]
protected override string GetSiteEngName()
{
return "csdnblog";
}

 [MethodImpl(MethodImplOptions.NoInlining)]
public BlogGatherCsdn() : base()
    {
    }

 /// <summary>
 /// Every argument is passed unchanged to the base constructor, and the class adds no state of its
 /// own.
 /// </summary>
 [MethodImpl(MethodImplOptions.NoInlining)]
public BlogGatherCsdn(String strWholeDbName, String strSiteName, String strNetService, FormDelegate.TaskDelegate logInfoDelegate, FormDelegate.TaskDelegate tdReport, BackgroundWorker backgroundWorker,string strAdsComment) : base( strWholeDbName,  strSiteName,  strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment  )
{
}

 [MethodImpl(MethodImplOptions.NoInlining)]
protected override string GetCategoryCss()
{
// Category and date use the same selector, so both are read from the same element.
return ".pubtoptitle";
}

 [MethodImpl(MethodImplOptions.NoInlining)]
protected override string GetDateCss()
{
return ".pubtoptitle";
}

 [MethodImpl(MethodImplOptions.NoInlining)]
protected override string GetMainContentCss()
{
    return ".editactivediv";
}

 [MethodImpl(MethodImplOptions.NoInlining)]
protected override string GetUrlFilterRule()
{
// The task name goes into the pattern unescaped, so regex metacharacters in an account name change
// what matches. The trailing group may repeat zero or more times, so URLs with or without the
// index page name fit.
return "http://(rss|http|feed)\\.(bilog2?u?k?|btvplus.bokus.com).com/(u/)?" + m_strTaskName + ".*/(index.htm)*";
}

 [MethodImpl(MethodImplOptions.NoInlining)]
protected override void GatherInitFirstUrls(int nStartPage)
{
string strPrefix = "http://rss.csdn.net/u/";
string strSuffix = "/index_{0}.htm";

string strFormat = strPrefix + m_strTaskName + strSuffix;

// Pages are queued from 500 down to nStartPage, highest first. With nStartPage 1 that is 500
// calls, and a start above 500 queues nothing.
for (int nPage = 500; nPage >= nStartPage; nPage--)
{
string strPageUrl = string.Format(strFormat, nPage);

m_wd.AddUrlQueue(strPageUrl, GetReferer(), "");

}


}

 [MethodImpl(MethodImplOptions.NoInlining)]
protected override Encoding GetBlogEncoding()
{
    return Encoding.UTF8;
}

 [MethodImpl(MethodImplOptions.NoInlining)]
public override string GetUrlTip(string strName)
{
return "http://rss.csdn.net/u/" + strName + "/index.htm";
}

 [MethodImpl(MethodImplOptions.NoInlining)]
public override string GetTip(string strPost)
{

// The base already ends in a slash, so a strPost starting with '/' would produce a double slash.
return "http://blogdata.csdn.net/cmt/tb_post/CommentViewControl?post_link_url=/" + strPost ;
}






 [MethodImpl(MethodImplOptions.NoInlining)]
protected override string ProcessCodeEmbeded(string strCode)
{

// The <wbr> removal must come first. For "<wbr>ReadOnly" it yields "ReadOnly", whereas escaping
// first would give "<wbr&gt;ReadOnly" and leave the tag in place.
string strResult = strCode.Replace("<wbr>","");
strResult = strResult.Replace(">ReadOnly","&gt;ReadOnly");

return strResult;

}

 [MethodImpl(MethodImplOptions.NoInlining)]
public override string GetTitle(string strName)
{

string strUrl = "http://rss.csdn.net/u/" + strName + "/index.htm";

string strPage = GetPageDefaultUTF8(strUrl);

HtmlAgilityPack.HtmlDocument htmlDoc = new  HtmlAgilityPack.HtmlDocument();
// Fixing nested tags and closing open tags at the end lets malformed list pages still parse.
htmlDoc.OptionAddDebuggingAttributes = false;
htmlDoc.OptionAutoCloseOnEnd = true;
htmlDoc.OptionFixNestedTags = true;
htmlDoc.OptionReadEncoding = true;
htmlDoc.LoadHtml(strPage);

string PAGETITLE = "";

 // HtmlAgilityPack's SelectNodes returns null rather than an empty list when nothing matches, so
 // the title stays empty. The XPath compares the whole class attribute, so a span with extra
 // classes is skipped.
 var titleNodes = htmlDoc.DocumentNode.SelectNodes(".//span[@class='link_title']");

if (!Object.Equals(titleNodes, null))
    {
    // Matching spans are joined with no separator, so titles "A" and "B" give "AB".
    PAGETITLE = String.Join("", titleNodes.Select(o => o.InnerText)).Trim();
    }

int nIndex = PAGETITLE.IndexOf("最新评论");
	// The title is cut only when the marker lies past the first character, so a marker at index 0
	// leaves the title whole rather than empty.
	if( nIndex > 0)
  {
  PAGETITLE = PAGETITLE.Substring(0,nIndex);
  }

 PAGETITLE = Regex.Replace(PAGETITLE, @"<[^>]*>","" );

 PAGETITLE = Regex.Replace(PAGETITLE, @"<.*?>","" );

 PAGETITLE = Regex.Replace(PAGETITLE, @"<!--//.*?//-->","" );

 // Path characters are removed first, then file name characters.
 PAGETITLE = RemoveFileNameInvalidChar.RemoveFileNameInvalidChars(RemoveFileNameInvalidChar.RemovePathInvalidChars(PAGETITLE)); //去除文件名中的非法字符

PAGETITLE = PAGETITLE.TrimEnd();

return PAGETITLE;
}
}
}
