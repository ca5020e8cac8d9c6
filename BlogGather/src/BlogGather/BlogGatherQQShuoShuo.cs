/*
 * Turns the paged JSON feed of a signed-in user's status posts into saved articles with rendered
 * HTML. GatherInitFirstUrls reads the stored login cookie and token and queues the first list
 * request. Each response reaches SaveFinalPageContent, which strips the callback wrapper, parses
 * the JSON, advances the running post count, queues the next list request while the count is below
 * the reported total, and hands the first post to SaveShuoShuo. SaveShuoShuo fetches replies
 * through GetMsgReply, renders them with GernerateHtml, and inserts a node only when no row with
 * the same content offsets exists. The token and the two counters are shared across these calls,
 * so the count must be updated before GetMsgListUrl builds the next address.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using wojilu.Serialization;

namespace BlogGather
{
	public class BlogGatherQQShuoShuo : BlogGatherBase
	{
		/// <summary>
		/// Duplicates found by SaveShuoShuo since the last page; SaveFinalPageContent reads it to
		/// resync the count and then resets it to zero.
		/// </summary>
		int m_nDuplicateCount;
		/// <summary>
		/// Session token copied from the stored login info; it is appended to both list and reply
		/// request URLs.
		/// </summary>
		int m_nGtk;
		/// <summary>
		/// Built by GatherInitFirstUrls only when the database holds at most one row; otherwise it
		/// stays empty.
		/// </summary>
		string m_strPortraitInfo;
		string m_strTaskPrefix;
		int m_nGatheredCount;
		/// <summary>
		/// 数据库中文章数目
		/// </summary>
		int m_nShuoShuoCount;

		protected override void CheckLastAdsComment()
		{
		}

		protected override string GetSiteEngName()
		{
			// The same key is used to look up the login cookie in m_dicSite2Cookie.
			return "qqshuoshuo";
		}

		protected override string GetMainContentCss()
		{
			// Empty because content is read from JSON rather than from a page region.
			return "";
		}

		public BlogGatherQQShuoShuo()
		{
			this.m_strPortraitInfo = "";
			this.m_strTaskPrefix = "Task";
		}

		public BlogGatherQQShuoShuo(string strWholeDbName, string strSiteName, string strNetService, FormDelegate.TaskDelegate logInfoDelegate, FormDelegate.TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment) : base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
		{
			this.m_strPortraitInfo = "";
			this.m_strTaskPrefix = "Task";
			// An empty strNetService leaves the task prefix empty instead of "Task".
			if (strNetService == "")
			{
				this.m_strTaskPrefix = "";
			}
		}

		/// <summary>
		/// Downloads each src link found in the HTML, rewrites the HTML through
		/// DownLoadPicInternal, normalizes a few tags, and writes the final page.
		/// </summary>
		public override void DownloadPic(string strReferenceUrl, string strHtml, string strTitle, DoWorkEventArgs eventDoWork, BackgroundWorker bwDownloadPic, string strCate, bool bIsDefaultType)
		{
			string htmlSavedPathBlogUserTitle = this.GetHtmlSavedPathBlogUserTitle(strTitle, strCate);
			WebClient wbc = new WebClient();
			HtmlDocument document = this.GetHtmlDocument(strHtml);
			DocumentWithLinks documentWithLinks = HtmlToText.GetSrcLinks(document);
			// Running image index, passed by ref so DownLoadPicInternal can advance it across
			// links.
			int nImg = 1;
			foreach (string strLink in documentWithLinks.Links)
			{
				if (!string.IsNullOrEmpty(strLink))
				{
					// Checked before every link, so a cancelled task returns without producing the
					// final file.
					if (this.IsTaskCancel(eventDoWork, bwDownloadPic))
					{
						return;
					}
					// An exception on one link is swallowed, so a failing image never stops the
					// remaining links.
					try
					{
						// The entity-decoded copy serves as the download address, while the raw
						// text is also passed so the exact string in the HTML can be replaced.
						string strDecodedLink = strLink.Replace("&amp;", "&");
						strDecodedLink = strDecodedLink.Replace("&quot;", "\"");
						string strExt = Path.GetExtension(strDecodedLink);
						// .jsp and .css links are skipped; a link with no extension is given a
						// fixed placeholder extension.
						if (strExt != ".jsp" && strExt != ".css")
						{
							if (strExt == "")
							{
								strExt = ".228";
							}
							strHtml = this.DownLoadPicInternal(wbc, strHtml, strTitle, strLink, strDecodedLink, strExt, htmlSavedPathBlogUserTitle, ref nImg);
						}
					}
					catch (Exception ex)
					{
					}
				}
			}
			// Restores two encoded characters and turns break and rule tags into self-closed
			// breaks before the page is written.
			strHtml = strHtml.Replace("&#x5206;", "分");
			strHtml = strHtml.Replace("&#x4EAB;", "享");
			strHtml = strHtml.Replace("<br>", "<br />");
			strHtml = strHtml.Replace("<hr>", "<br />");
			strHtml = strHtml.Replace("&quot;", "\"");
			this.ProduceFinalHtmlFile(strReferenceUrl, htmlSavedPathBlogUserTitle, strHtml, strTitle, strCate, bIsDefaultType);
		}

		protected override string GetReferer()
		{
			return "https://user.qzone.qq.com/";
		}

		/// <summary>
		/// Any parse failure is swallowed and returns DateTime.MinValue.
		/// </summary>
		public DateTime GMT2Local(string strGMTDateTime)
		{
			DateTime result = DateTime.MinValue;
			try
			{
				string format = "";
				// Text containing 从 uses the year-month-day pattern after "AM" is removed.
				if (strGMTDateTime.IndexOf("从") != -1)
				{
					strGMTDateTime = strGMTDateTime.Replace("AM", "");
					format = "yyyy年MM月dd日 HH:mm";
				}
				// Text with AM in any case uses a day/month/year 12-hour pattern. Both exact
				// patterns are read as UTC and converted to local time; any other text goes to
				// Convert.ToDateTime.
				if (strGMTDateTime.ToUpper().IndexOf("AM") != -1)
				{
					format = "dd/MM/yyyy hh:mm:ss tt";
				}
				if (format != "")
				{
					result = DateTime.ParseExact(strGMTDateTime, format, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
					result = result.ToLocalTime();
				}
				else
				{
					result = Convert.ToDateTime(strGMTDateTime);
				}
			}
			catch
			{
			}
			return result;
		}

		private string CleanShuoShuoHtml(string strInput)
		{
			// Only the opening tags of the container, pagination, post and sidebar blocks are
			// removed; their closing tags stay in place.
			string pattern = "<div class=\"span10\"  data-rooturl=\"index.php\\?/topic/\\d+/.*\" id=\"container\">";
			strInput = Regex.Replace(strInput, pattern, string.Empty, RegexOptions.IgnoreCase);
			pattern = "<p id=\"pagination-\\d+\" class=\"pagination-container text-center rec-results\">";
			strInput = Regex.Replace(strInput, pattern, string.Empty, RegexOptions.IgnoreCase);
			strInput = strInput.Replace("<div class=\"post-container\" >", "");
			strInput = strInput.Replace("<br>", "<br />");
			strInput = strInput.Replace("<hr>", "<br />");
			strInput = strInput.Replace("<section class=\"sidebar\" role=\"complementary\">", "");
			strInput = strInput.Replace("<section class=\"middle-menu corner\">", "");
			return strInput;
		}

		/// <summary>
		/// Reads Unix seconds and returns a UTC time using 10,000,000 ticks per second. Example:
		/// "86400" gives 1970-01-02 00:00 UTC. Non-numeric text throws FormatException.
		/// </summary>
		public DateTime JsonToDateTime(string strJson)
		{
			long num = Convert.ToInt64(strJson, 10);
			long ticks = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
			return new DateTime(num * 10000000L + ticks, DateTimeKind.Utc);
		}

		protected override bool CheckAdsComment(string strUtf8, string strUrl)
		{
			// Returns true whether or not the text contains the ad comment.
			bool result = true;
			if (strUtf8.Contains(this.m_strAdsComment))
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// 获取正则匹配后的分组$1，$1为单个匹配到的统一资源定位符。
		/// </summary>
		/// <param name="strText">原文本</param>
		/// <returns>正则匹配后的统一资源定位符列表</returns>
		private List<string> GetImageUrls(string strText)
		{
			List<string> list = new List<string>();
			MatchCollection matchCollection = new Regex("url\\((?<url>https?://[^)]*?(jpg|jpeg|gif|png))", RegexOptions.IgnoreCase).Matches(strText);
			foreach (Match match in matchCollection)
			{
				list.Add(match.Groups["url"].ToString());
			}
			return list;
		}

		protected void SaveShuoShuo(string url, BlogGatherQQShuoShuo.MsgParas item, string replyHtml)
		{
			// The body, including the reply request, is built before the duplicate check, so it
			// also runs for posts that are then skipped.
			string text = this.GernerateHtml(this.m_strTaskName, item.TopicId, item.content, "", item.url1, item.url2, replyHtml);
			int[] offset = new int[2];
			offset = this.m_bf.getOffset(item.content);
			// The two offsets form the duplicate key. A row with the same pair, a first offset
			// above zero and the picture flag set counts as an existing post.
			DataSet list = this.m_bllAU_LayerNode.GetList(this.m_strWholeDbName, string.Concat(new string[]
			{
				"AU_RemoveSameOffset1=",
				offset[0].ToString(),
				" and AU_RemoveSameOffset1>0 and AU_RemoveSameOffset2=",
				offset[1].ToString(),
				" and  AU_IsContainsPic =1"
			}));
			int num = 0;
			if (list.Tables.Count > 0 && list.Tables[0].Rows.Count > 0)
			{
				// A positive node id means the post is skipped. The raised duplicate counter makes
				// SaveFinalPageContent resync its count on the next response.
				num = Convert.ToInt32(list.Tables[0].Rows[0]["AU_LayerNodeID"].ToString());
				if (num > 0)
				{
					this.PrintLog("文章标题：" + item.content + "，跳过此文章。");
					this.m_nDuplicateCount++;
				}
			}
			if (num == 0)
			{
				JALVORIA.Model.AU_LayerNode au_LayerNode = new JALVORIA.Model.AU_LayerNode();
				au_LayerNode.AU_ParentLayerNodeID = -1;
				// The new node id is taken from GetMaxId.
				au_LayerNode.AU_LayerNodeID = this.m_bllAU_LayerNode.GetMaxId(this.m_strWholeDbName);
				au_LayerNode.AU_UrlLayer = 2;
				au_LayerNode.AU_UrlAddress = "";
				string text2 = "<div class='divTitle'>" + WebUtility.HtmlEncode(item.content) + "</div><div>" + text;
				string text3 = item.content;
				// Builds the title by stripping tags, removing blank-line runs and characters
				// invalid in file or path names, then cutting it to 35 characters.
				text3 = Regex.Replace(text3, "<(.[^<]*)>", "");
				text3 = Regex.Replace(text3, "([\r\n]{2,})+", "");
				text3 = Regex.Replace(text3, "\\n\\s*\\r", "");
				text3 = RemoveFileNameInvalidChar.RemoveFileNameInvalidChars(RemoveFileNameInvalidChar.RemovePathInvalidChars(text3));
				if (text3.Length > 35)
				{
					text3 = text3.Substring(0, 35);
				}
				au_LayerNode.AU_UrlTitle = text3;
				au_LayerNode.AU_UrlContent = text2;
				au_LayerNode.AU_IsVisit = 1;
				au_LayerNode.AU_RemoveSameOffset1 = offset[0];
				au_LayerNode.AU_RemoveSameOffset2 = offset[1];
				au_LayerNode.AU_LastUpdateDate = DateTime.Now.Date;
				au_LayerNode.AU_ReserveNStr1 = "Default";
				// DateTime.Parse throws on an unreadable createTime. The caller's catch absorbs
				// it, and the post is then not saved.
				au_LayerNode.AU_ReserveDateTime1 = DateTime.Parse(item.createTime);
				this.m_bllAU_LayerNode.Add(this.m_strWholeDbName, au_LayerNode);
				this.PrintLog("文章标题：" + item.content + "");
			}
		}

		protected override string SaveFinalPageContent(string strCateCss, string strDateCss, string strContentCss, string strCurrentPageUrl, string strHtml, ref string strCate, ref string strContent)
		{
			// Removes "&callback=" and the last two characters of the wrapped response so the rest
			// parses as JSON.
			string input = strHtml.Replace("&callback=", "");
			input = input.Substring(0, input.Length - 2);
			Dictionary<string, object> dictionary = JSON.ToDictionary(input);
			// totalNum is the total post count reported by the service. Pagination stops once the
			// running count reaches it.
			string s = dictionary["totalNum"].ToString();
			int num = Convert.ToInt32(s);
			bool flag = false;
			// After a duplicate, the count jumps to the database article count if that is larger,
			// otherwise it rises by one. The flag then stops this response from being saved.
			// Example: count 10 with 14 rows stored gives 14.
			if (this.m_nDuplicateCount >= 1)
			{
				int currentArticlesCount = this.GetCurrentArticlesCount(this.m_strWholeDbName);
				if (currentArticlesCount > this.m_nShuoShuoCount)
				{
					this.m_nShuoShuoCount = this.GetCurrentArticlesCount(this.m_strWholeDbName);
				}
				else
				{
					this.m_nShuoShuoCount++;
				}
				flag = true;
				this.m_nDuplicateCount = 0;
			}
			else
			{
				this.m_nShuoShuoCount++;
			}
			// Non-VIP users stop once the count passes 30. The method reports and returns before
			// queuing another request.
			if (!BlogGatherBase.m_bVip && this.m_nShuoShuoCount > 30)
			{
				this.ReportNotVip();
				return "";
			}
			// The next list request uses the updated count as pos. A response that followed a
			// duplicate returns here without saving.
			if (this.m_nShuoShuoCount < num)
			{
				string urlNext = this.GetMsgListUrl();
				this.m_wd.AddUrlQueue(urlNext, this.GetReferer(), "");
				if (flag)
				{
					return "";
				}
			}
			try
			{
				BlogGatherQQShuoShuo.MsgParas msgParas = new BlogGatherQQShuoShuo.MsgParas();
				// Only the first msglist entry is saved per response. Image URLs come from the
				// whole response text, not just that entry.
				List<object> list = dictionary["msglist"] as List<object>;
				Dictionary<string, object> dictionary2 = list[0] as Dictionary<string, object>;
				msgParas.url2 = this.GetImageUrls(input);
				msgParas.content = dictionary2["content"].ToString();
				msgParas.content = Regex.Replace(msgParas.content, "<(.[^<]*)>", string.Empty);
				msgParas.TopicId = dictionary2["tid"].ToString();
				msgParas.createTime = dictionary2["createTime"].ToString();
				string msgReplyHtml = "";
				this.SaveShuoShuo(strHtml, msgParas, msgReplyHtml);
			}
			catch (Exception ex)
			{
				ex.ToString();
			}
			return "";
		}

		private Match MatchBeforeCacheEnd(Match match, Regex regex, string strHtml)
		{
			// Matches only the text before the cache-end marker. Without the marker, IndexOf gives
			// -1 and Substring throws ArgumentOutOfRangeException.
			int num = strHtml.IndexOf("/**end 缓存**/");
			string input = strHtml.Substring(0, num);
			return regex.Match(input);
		}

		private string NormalizeListItems(string strThreads)
		{
			// Rebuilds each "<li " tag with a fixed class attribute placed before its existing
			// attributes. Example: "a<li x>b</li>" becomes "a<li class=\"rec-item clearfix
			// rec-dig\" x>b</li>". Each "</li>" is expected to follow its opening tag.
			if (strThreads.IndexOf("<li ") >= 0)
			{
				string text = "";
				string text2 = strThreads.Substring(0, strThreads.IndexOf("<li "));
				string text3 = strThreads.Substring(0, strThreads.IndexOf("</li>"));
				while (strThreads.IndexOf("<li ") >= 0)
				{
					string str = text3.Substring(text2.Length + 4, text3.Length - text2.Length - 4);
					string str2 = "<li class=\"rec-item clearfix rec-dig\" " + str + "</li>";
					text = text + text2 + str2;
					strThreads = strThreads.Substring(text3.Length + 6);
					if (strThreads.IndexOf("<li ") >= 0)
					{
						text2 = strThreads.Substring(0, strThreads.IndexOf("<li "));
						text3 = strThreads.Substring(0, strThreads.IndexOf("</li>"));
					}
				}
				strThreads = text + strThreads;
			}
			return strThreads;
		}

		/// <summary>
		/// 获取HTML刮取结果
		/// </summary>
		/// <param name="strTaskName"></param>
		/// <param name="strTopicId"></param>
		/// <param name="strContent"></param>
		/// <param name="strTitle"></param>
		/// <param name="Url1"></param>
		/// <param name="Url2"></param>
		/// <param name="strReplyHtml"></param>
		/// <returns></returns>
		public string GernerateHtml(string strTaskName, string strTopicId, string strContent, string strTitle, List<string> Url1, List<string> Url2, string strReplyHtml)
		{
			StringBuilder stringBuilder = new StringBuilder();
			List<BlogGatherQQShuoShuo.MsgReplyParas> msgReply;
			try
			{
				// Replies are fetched first. A null list, which means no hotData, makes the whole
				// body an empty string.
				msgReply = this.GetMsgReply(strTaskName, strTopicId, strReplyHtml);
				if (msgReply == null)
				{
					return "";
				}
				stringBuilder.Append("<div class='divTitle' id='divShuoShuoTitle" + strTaskName + "" + strTaskName + "'>");
				stringBuilder.Append("" + WebUtility.HtmlEncode(strTitle) + "</div>");
				stringBuilder.Append("<p>");
				if (Url2 != null)
				{
					stringBuilder.Append("<p>");
					for (int i = 0; i < Url2.Count; i++)
					{
						// Each image address has "background-image:url(" removed and is
						// HTML-encoded into an img tag.
						stringBuilder.Append("<label><img border='0'  alt='' src='" + WebUtility.HtmlEncode(Url2[i].ToString().Replace("background-image:url(", "")) + "'/></label>" + "");
					}
					stringBuilder.Append("<p>");
					stringBuilder.Append("<p>");
				}
				if (msgReply == null)
				{
					return stringBuilder.ToString();
				}
				foreach (BlogGatherQQShuoShuo.MsgReplyParas msgReplyParas in msgReply)
				{
					// Plain comments and nested replies have an empty ReplyNum and get a short
					// rule before them. A comment that has replies gets an indented span after its
					// name instead.
					if (msgReplyParas.ReplyNum.Trim() == "")
					{
						stringBuilder.Append("<hr style='width:50px;margin-left:0px; color:#cccccc; border:1px solid #cccccc;' />");
					}
					stringBuilder.Append("<div class='divTitle' id='divShuoShuoTitle" + WebUtility.HtmlEncode(msgReplyParas.ReplyQQ) + "" + WebUtility.HtmlEncode(msgReplyParas.ReplyQQ) + "'>");
					stringBuilder.Append("" + WebUtility.HtmlEncode(msgReplyParas.ReplyName) + "</div>");
					if (msgReplyParas.ReplyNum.Trim() != "")
					{
						stringBuilder.Append("<span style='margin-left:50px;color:#cccccc;'></span>");
					}
					stringBuilder.Append(this.FormatReplyContent(msgReplyParas.Content));
					stringBuilder.Append("<p>");
				}
				return stringBuilder.ToString();
			}
			catch (Exception ex)
			{
				ex.ToString();
			}
			return stringBuilder.ToString();
		}

		private string FormatReplyContent(string strReply)
		{
			// By default the reply is returned HTML-encoded as a whole.
			string text = WebUtility.HtmlEncode(strReply);
			Match match = new Regex("(?<=(<div class='f-info cuttxt2' d-created=" + "\\\\" + "\")).*(?=(" + "\\\\" + "\")><a)", RegexOptions.IgnoreCase).Match(strReply);
			// When the reply holds an f-info div with an escaped d-created attribute, it is
			// rebuilt as a span. The span's title comes from the text after a 13-digit d-created
			// value, its body comes from the first match, and it is followed by the text after the
			// first "</div>".
			if (match.Success)
			{
				Match match2 = new Regex("(?<=(' d-created=" + "\\\\" + "\"" + "[0-9]{" + 13 + "}" + "\\\\" + "\">)).*(?=(</div>))", RegexOptions.IgnoreCase).Match(strReply);
				int index = strReply.IndexOf("</div>");
				string value = strReply.Substring(index + "</div>".Length, strReply.Length - index - "</div>".Length);
				string[] value2 = new string[]
				{
					"<span class='f-info cuttxt2' title='",
					WebUtility.HtmlEncode(match2.Groups[0].ToString()),
					"'>",
					WebUtility.HtmlEncode(match.Groups[0].ToString()),
					"</span>",
					WebUtility.HtmlEncode(value)
				};
				strReply = string.Concat(value2);
				text = strReply;
			}
			return text;
		}

		public List<BlogGatherQQShuoShuo.MsgReplyParas> GetMsgReply(string TaskName, string TopicId, string ReplayHtml)
		{
			string url = "https://h5.qzone.qq.com/proxy/domain/taotao.qq.com/cgi-bin/emotion_cgi_getcmtreply_v6?random=0.412344654&style=0&modelA=0&modelB=0&windowId=" + this.m_nGtk.ToString() + "&topicId={2}&uin={0}";
			// The post and the user go into the address (the names of GetUrlFilterRule's template), so
			// each post gets its own replies.
			url = string.Format(url, TaskName, TaskName, TopicId);
			List<BlogGatherQQShuoShuo.MsgReplyParas> list = new List<BlogGatherQQShuoShuo.MsgReplyParas>();
			// The reply feed is fetched without the login cookie, then unwrapped in the same way
			// as the post list.
			string strUtf = this.NoLoginGetHtml(this.GetBlogEncoding(), url, "", ReplayHtml);
			string input = strUtf.Replace("&callback=", "");
			input = input.Substring(0, input.Length - 2);
			Dictionary<string, object> dictionary = JSON.ToDictionary(input);
			Dictionary<string, object> dictionary2 = dictionary["data"] as Dictionary<string, object>;
			// Without hotData, null is returned, and GernerateHtml turns that into an empty body.
			if (!dictionary2.Keys.Contains("hotData"))
			{
				return null;
			}
			List<object> list2 = dictionary2["hotData"] as List<object>;
			foreach (object obj in list2)
			{
				Dictionary<string, object> dictionary3 = obj as Dictionary<string, object>;
				BlogGatherQQShuoShuo.MsgReplyParas msgReplyParas = new BlogGatherQQShuoShuo.MsgReplyParas();
				// A comment with nested replies is added with ReplyNum set to their count,
				// followed by each reply with an empty ReplyNum. A comment whose additionalcmts
				// list is empty adds nothing.
				if (dictionary3.Keys.Contains("additionalcmts"))
				{
					List<object> list3 = dictionary3["additionalcmts"] as List<object>;
					if (list3.Count > 0)
					{
						msgReplyParas.ReplyTime = this.JsonToDateTime(dictionary3["created_time"].ToString()).Date.ToShortDateString();
						msgReplyParas.ReplyNum = list3.Count.ToString();
						msgReplyParas.Content = dictionary3["content"].ToString();
						msgReplyParas.Content = Regex.Replace(msgReplyParas.Content, "<(.[^<]*)>", string.Empty);
						Dictionary<string, object> dictionary4 = dictionary3["poster"] as Dictionary<string, object>;
						msgReplyParas.ReplyName = dictionary4["nick"].ToString();
						msgReplyParas.ReplyQQ = dictionary4["uin"].ToString();
						list.Add(msgReplyParas);
						foreach (object obj2 in list3)
						{
							Dictionary<string, object> dictionary5 = obj2 as Dictionary<string, object>;
							BlogGatherQQShuoShuo.MsgReplyParas msgReplyParas2 = new BlogGatherQQShuoShuo.MsgReplyParas();
							msgReplyParas2.ReplyTime = this.JsonToDateTime(dictionary5["created_time"].ToString()).Date.ToShortDateString();
							msgReplyParas2.Content = dictionary5["content"].ToString();
							msgReplyParas2.Content = Regex.Replace(msgReplyParas2.Content, "<(.[^<]*)>", string.Empty);
							Dictionary<string, object> dictionary6 = dictionary5["poster"] as Dictionary<string, object>;
							msgReplyParas2.ReplyName = dictionary6["nick"].ToString();
							msgReplyParas2.ReplyNum = "";
							msgReplyParas2.ReplyQQ = dictionary6["uin"].ToString();
							list.Add(msgReplyParas2);
						}
					}
				}
				else
				{
					// Plain comments keep their tags, unlike the tag-stripped comments and replies
					// above.
					msgReplyParas.ReplyTime = this.JsonToDateTime(dictionary3["created_time"].ToString()).Date.ToShortDateString();
					msgReplyParas.ReplyNum = "";
					msgReplyParas.Content = dictionary3["content"].ToString();
					Dictionary<string, object> dictionary7 = dictionary3["poster"] as Dictionary<string, object>;
					msgReplyParas.ReplyName = dictionary7["nick"].ToString();
					msgReplyParas.ReplyQQ = dictionary7["uin"].ToString();
					list.Add(msgReplyParas);
				}
			}
			return list;
		}

		protected override bool IsFinalPage(string strCurrentPageUrl, string strFilterRule)
		{
			// Returns true for every page.
			return true;
		}

		protected override string GetUrlFilterRule()
		{
			// Template with placeholders for the window id, topic id and user id.
			return "https://h5.qzone.qq.com/proxy/domain/taotao.qq.com/cgi-bin/emotion_cgi_getcmtreply_v6?random=0.412344654&style=0&modelA=0&modelB=0&windowId={0}&topicId={1}&uin={2}";
		}

		private string GetMsgListUrl()
		{
			// The task name serves as both user ids. pos is the running count, and the page size
			// is 20.
			string result = string.Concat(new string[]
			{
				"https://h5.qzone.qq.com/proxy/domain/taotao.qq.com/cgi-bin/emotion_cgi_msglist_v6?uin=",
				this.m_strTaskName,
				"&hostUin=",
				this.m_strTaskName,
				"&ftype=0&sort=0&pos=",
				this.m_nShuoShuoCount.ToString(),
				"&num=20&replynum=50&callback=_preloadCallback&code_version=1&format=jsonp&need_private_comment=1&need_comment=1&need_share=1&g_tk=",
				this.m_nGtk.ToString()
			});
			return result;
		}

		protected override void GatherInitFirstUrls(int BeginPage)
		{
			// Without a stored login cookie nothing is queued.
			if (!this.m_dicSite2Cookie.Keys.Contains("qqshuoshuo"))
			{
				return;
			}
			SiteLoginCookieInfo siteLoginCookieInfo = this.m_dicSite2Cookie["qqshuoshuo"];
			// The token must be stored first because GetMsgListUrl reads it.
			this.m_nGtk = siteLoginCookieInfo.nGtk;
			string url = this.GetMsgListUrl();
			this.m_wd.AddUrlQueue(url, this.GetReferer(), siteLoginCookieInfo.strCookie);
			DataSet list = this.m_bllAU_LayerNode.GetList(this.m_strWholeDbName, "");
			// When the database already holds more than one row, the portrait info is not built.
			if (list.Tables[0].Rows.Count > 1)
			{
				return;
			}
			string value = "https://user.qzone.qq.com/";
			this.m_strPortraitInfo = string.Concat(new string[]
			{
				"https://r.qzone.qq.com/fcg-bin/cgi_get_portrait.fcg?uins=",
				value,
				"set true;",
				siteLoginCookieInfo.strLoginID,
				";false;",
				siteLoginCookieInfo.strLoginID
			});
		}

		protected override Encoding GetBlogEncoding()
		{
			return Encoding.UTF8;
		}

		public override string GetUrlTip(string strLoginName)
		{
			return "说说地址取得：" + strLoginName + "/mood链接。";
		}

		public override string GetTip(string strUrl)
		{
			return "说说地址：" + strUrl;
		}

		public override string GetTitle(string strUrl)
		{
			if (!this.m_dicSite2Cookie.Keys.Contains("qqshuoshuo"))
			{
				return "QQShuoShuo";
			}
			SiteLoginCookieInfo siteLoginCookieInfo = this.m_dicSite2Cookie["qqshuoshuo"];
			this.m_nGtk = siteLoginCookieInfo.nGtk;
			// A zero token is treated like a missing login, and the fixed name is returned.
			if (this.m_nGtk == 0)
			{
				return "QQShuoShuo";
			}
			string text = this.GetReferer() + strUrl + "/mood";
			string stringUTF = this.GetPageDefaultUTF8(text);
			HtmlDocument htmlDocument = new HtmlDocument
			{
				OptionAddDebuggingAttributes = false,
				OptionAutoCloseOnEnd = true,
				OptionFixNestedTags = true,
				OptionReadEncoding = true
			};
			htmlDocument.LoadHtml(stringUTF);
			string text2 = "";
			HtmlNodeCollection htmlNodeCollection = htmlDocument.DocumentNode.SelectNodes("//title");
			if (!object.Equals(htmlNodeCollection, null))
			{
				// The text of all title nodes is joined with line breaks and trimmed.
				text2 = string.Join("\r\n", htmlNodeCollection.Select((HtmlNode o) => o.InnerText).ToArray<string>()).Trim();
			}
			if (text2.Contains(" "))
			{
				text2 = text2.Replace(" ", "");
			}
			if (text2.Contains("_"))
			{
				// The title is cut at its first underscore.
				int num = text2.IndexOf("_");
				text2 = text2.Substring(0, num);
			}
			text2 = text2.Replace("&nbsp;", "");
			text2 = Regex.Replace(text2, "([\r\n]{2,})+", "");
			text2 = Regex.Replace(text2, "([\r\n]{2,})+", "");
			// An empty char array makes TrimStart and TrimEnd remove whitespace.
			text2 = text2.TrimStart(new char[0]);
			text2 = text2.TrimEnd(new char[0]);
			if (text2.Contains("主人有权限访问"))
			{
				int num2 = text2.IndexOf("主人有权限访问");
				text2 = text2.Substring(0, num2);
			}
			text2 = text2.TrimStart(new char[0]);
			text2 = text2.TrimEnd(new char[0]);
			// A title reporting restricted access is replaced with the URL.
			if (text2.Contains("该用户设置了空间访问权"))
			{
				text2 = strUrl;
			}
			text2 += "(QQ空间)";
			return text2;
		}

		/// <summary>
		/// SaveFinalPageContent sets only content, createTime, url2 and TopicId, so url1 reaches
		/// GernerateHtml as null.
		/// </summary>
		public class MsgParas
		{
			public MsgParas()
			{
			}

			public string content { get; set; }

			public int noteLike { get; set; }

			public string createTime { get; set; }

			public List<string> url1 { get; set; }

			public List<string> url2 { get; set; }

			public string uin { get; set; }

			public string TopicId { get; set; }
		}

		/// <summary>
		/// ReplyNum holds the nested reply count as text for a comment with replies, and is empty
		/// for plain comments and nested replies.
		/// </summary>
		public class MsgReplyParas
		{
			public MsgReplyParas()
			{
			}

			public string ReplyTime { get; set; }

			public string ReplyNum { get; set; }

			public string ReplyQQ { get; set; }

			public string ReplyName { get; set; }

			public string Content { get; set; }
		}
	}

}
