/*
 * Implements a blog-posting client over XML-RPC: each public method turns its arguments into one
 * remote call, Call posts it as a methodCall document to Url and parses the reply, and the result
 * is unpacked from dictionaries and object arrays into the Post, BlogInfo and CategoryInfo
 * structs. WriteValue and ReadValue convert values in each direction, recursing into structs and
 * arrays. Url must be set before any method is called, since every call creates its request from
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

namespace BlogWriter.Plugin.BlogAPI.MetaWeblogAPI
{
	public struct Post
	{
		public string title;
		public string description;
		public string[] categories;
		public DateTime dateCreated;
	}

	public struct BlogInfo
	{
		public string blogid;
		public string url;
		public string blogName;
	}

	public struct CategoryInfo
	{
		public string categoryid;
		public string title;
		public string description;
		public string htmlUrl;
		public string rssUrl;
	}

	public interface IBlogAPI
	{
		string Url { set; }
		string NewPost(string blogid, string username, string password, Post post, bool publish);
		string NewMediaObject(string blogid, string username, string password, string filePath);
		BlogInfo[] GetUsersBlogs(string appKey, string username, string password);
		BlogInfo[] GetUsersBlogs163(string appKey, string username, string password);
		CategoryInfo[] GetCategories(string blogid, string username, string password);
	}

	/// <summary>
	/// MetaWeblog 客户端: XML-RPC over HttpWebRequest; a fault reply is thrown as an Exception whose Message is the faultString.
	/// </summary>
	public class MetaWeblog : IBlogAPI
	{
		public string Url { get; set; }

		public string NewPost(string blogid, string username, string password, Post post, bool publish)
		{
			// A null categories array is sent as an empty array, and dateCreated goes out as a
			// dateTime.iso8601 value.
			var dicPost = new Dictionary<string, object> { { "title", post.title }, { "description", post.description }, { "categories", post.categories ?? new string[0] }, { "dateCreated", post.dateCreated } };
			return (string)Call("metaWeblog.newPost", blogid, username, password, dicPost, publish);
		}

		public string NewMediaObject(string blogid, string username, string password, string filePath)
		{
			var dicFile = new Dictionary<string, object> { { "name", Path.GetFileName(filePath) }, { "type", System.Web.MimeMapping.GetMimeMapping(filePath) }, { "bits", System.IO.File.ReadAllBytes(filePath) } };
			// The reply must be a struct, or the cast throws InvalidCastException; the result is
			// its "url" member, or null if there is none.
			return Get((Dictionary<string, object>)Call("metaWeblog.newMediaObject", blogid, username, password, dicFile), "url");
		}

		public BlogInfo[] GetUsersBlogs(string appKey, string username, string password)
		{
			// The reply must be an array of structs; any member a struct lacks becomes null in the
			// BlogInfo.
			return ((object[])Call("blogger.getUsersBlogs", appKey, username, password)).Cast<Dictionary<string, object>>()
				.Select(d => new BlogInfo { blogid = Get(d, "blogid"), url = Get(d, "url"), blogName = Get(d, "blogName") }).ToArray();
		}

		public BlogInfo[] GetUsersBlogs163(string appKey, string username, string password)
		{
			// Sends exactly the same blogger.getUsersBlogs call as GetUsersBlogs.
			return GetUsersBlogs(appKey, username, password);
		}

		public CategoryInfo[] GetCategories(string blogid, string username, string password)
		{
			return ((object[])Call("metaWeblog.getCategories", blogid, username, password)).Cast<Dictionary<string, object>>()
				.Select(d => new CategoryInfo { categoryid = Get(d, "categoryid"), title = Get(d, "title"), description = Get(d, "description"), htmlUrl = Get(d, "htmlUrl"), rssUrl = Get(d, "rssUrl") }).ToArray();
		}

		private static string Get(Dictionary<string, object> d, string strKey)
		{
			object o;
			// Gives null both for a missing key and for a value that is not a string, such as a
			// nested struct or array.
			return d.TryGetValue(strKey, out o) ? o as string : null;
		}

		private object Call(string strMethod, params object[] args)
		{
			var request = (HttpWebRequest)WebRequest.Create(Url);
			request.Method = "POST";
			request.ContentType = "text/xml";
			// UTF8Encoding(false) writes no byte order mark; disposing the writer at the end of
			// this block flushes the body before the response is requested.
			using (XmlWriter w = XmlWriter.Create(request.GetRequestStream(), new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
			{
				w.WriteStartElement("methodCall");
				w.WriteElementString("methodName", strMethod);
				w.WriteStartElement("params");
				foreach (object arg in args)
				{
					w.WriteStartElement("param");
					WriteValue(w, arg);
					w.WriteEndElement();
				}
				// Closes every element still open, so params and methodCall are ended here.
				w.WriteEndDocument();
			}
			var doc = new XmlDocument();
			using (WebResponse response = request.GetResponse())
			{
				doc.Load(response.GetResponseStream());
			}
			// A fault is checked first; its value is read as a struct and only faultString is
			// kept.
			XmlNode fault = doc.SelectSingleNode("/methodResponse/fault/value");
			if (fault != null)
			{
				throw new Exception(Get((Dictionary<string, object>)ReadValue(fault), "faultString"));
			}
			// If the reply has no params value, ReadValue receives null and throws
			// NullReferenceException.
			return ReadValue(doc.SelectSingleNode("/methodResponse/params/param/value"));
		}

		private static void WriteValue(XmlWriter w, object o)
		{
			w.WriteStartElement("value");
			if (o is string) w.WriteElementString("string", (string)o);
			else if (o is bool) w.WriteElementString("boolean", (bool)o ? "1" : "0");
			else if (o is DateTime) w.WriteElementString("dateTime.iso8601", ((DateTime)o).ToString("yyyyMMdd'T'HH':'mm':'ss"));
			else if (o is byte[]) w.WriteElementString("base64", Convert.ToBase64String((byte[])o));
			else if (o is IDictionary<string, object>)
			{
				w.WriteStartElement("struct");
				foreach (var member in (IDictionary<string, object>)o)
				{
					w.WriteStartElement("member");
					w.WriteElementString("name", member.Key);
					WriteValue(w, member.Value);
					w.WriteEndElement();
				}
				w.WriteEndElement();
			}
			else if (o is IEnumerable)
			{
				w.WriteStartElement("array");
				w.WriteStartElement("data");
				foreach (object item in (IEnumerable)o) WriteValue(w, item);
				w.WriteEndElement();
				w.WriteEndElement();
			}
			// Any other value, including null or a number, leaves this value element empty.
			w.WriteEndElement();
		}

		// struct -> Dictionary, array -> object[], every other type -> its text
		private static object ReadValue(XmlNode value)
		{
			XmlNode node = value.FirstChild;
			if (node != null && node.Name == "struct")
			{
				// A member without a name element throws, and two members with the same name make
				// ToDictionary throw ArgumentException.
				return node.SelectNodes("member").Cast<XmlNode>().ToDictionary(m => m["name"].InnerText, m => ReadValue(m["value"]));
			}
			if (node != null && node.Name == "array")
			{
				// Each array item is read recursively, so nested structs and arrays keep their
				// shape.
				return node.SelectNodes("data/value").Cast<XmlNode>().Select(ReadValue).ToArray();
			}
			return value.InnerText;
		}
	}
}
