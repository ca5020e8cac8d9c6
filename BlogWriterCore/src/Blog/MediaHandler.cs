/*
 * Rewrites post HTML so links to local files point to uploaded media. Handle collects the src
 * links and hands each one, prefixed with strPath, to LinkHandle, which uploads an existing file
 * through the shared ServiceClient's BlogApi; Handle then replaces every occurrence of the link
 * text with the result.
 */
using System;
using System.Security;
using System.IO;
using System.ComponentModel;
using BlogGather;
using BlogWriter.Plugin.BlogAPI.MetaWeblogAPI;
using HtmlAgilityPack;

namespace BlogWriter.Core.Blog
{
	public class MediaHandler
	{
		public static HtmlDocument GetHtmlDocument(string strPage)
		{
			var doc = new HtmlDocument();
			doc.OptionAddDebuggingAttributes = false;
			doc.OptionAutoCloseOnEnd = true;
			doc.OptionFixNestedTags = true;
			doc.OptionReadEncoding = true;
			doc.LoadHtml(strPage);
			return doc;
		}

		public static string Handle(string proxytype,string blogid, string username, string password, string blogcontent, string strPath, BackgroundWorker worker, DoWorkEventArgs e)
		{
			HtmlDocument document = GetHtmlDocument(blogcontent);
			DocumentWithLinks dwl = HtmlToText.GetSrcLinks(document);
			int count = 0;
			foreach (var item in dwl.Links)
			{
				count += 1;
			}
			int addindex = 0;
			foreach (var item in dwl.Links)
			{
				if (worker.CancellationPending)
				{
					// Stops at the first pending cancellation, and content already rewritten is
					// still returned.
					e.Cancel = true;
					break;
				}
				if (!string.IsNullOrEmpty(item))
				{
					try
					{
						string suffix = System.IO.Path.GetExtension(item);
						if (suffix == ".js" || suffix == ".swf") continue;
						string newblogcontent = LinkHandle(proxytype,blogid,username, password, strPath + item);
						// Replace swaps every occurrence of the link text in the whole content,
						// not only inside src attributes.
						blogcontent = blogcontent.Replace(item, newblogcontent);
					}
					catch (Exception)
					{
					    continue;
                    }

					addindex += 1;
					// Skipped and failed links never add to addindex, but count includes them,
					// e.g. 3 handled of 4 links reports 75.
					int staus = (int)((float)addindex / count * 100);
					worker.ReportProgress(staus);

				}
			}
			return blogcontent;
		}

		private static string LinkHandle(string proxytype, string blogid, string username, string password, string linkaddr)
		{
			string absoluteAddr = linkaddr.Replace("file:///", "").Replace("%20", " ").Replace("file://", "");
			if (System.IO.File.Exists(absoluteAddr))
			{
				return ServiceClient.Get().BlogApi.NewMediaObject(blogid, username, password, absoluteAddr);
			}
			return absoluteAddr;
		}
	}
}
