/*
 * Stand-in for the user's blog server: a small MetaWeblog blog that speaks XML-RPC over HTTP on 127.0.0.1.
 * Usage: MetaWeblogBlog <port> <user> <password>
 * POST (any path) http://127.0.0.1:<port>/ answers blogger.getUsersBlogs, metaWeblog.getCategories,
 * metaWeblog.newPost and metaWeblog.newMediaObject; a wrong user or password gets an XML-RPC fault.
 * Posts and categories are kept in memory (a post's new categories join the list); uploaded media are
 * kept in memory too and served (GET) at the URL newMediaObject returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace MetaWeblogBlog
{
    public class BlogServer
    {
        public readonly List<Dictionary<string, object>> Posts = new List<Dictionary<string, object>>();
        public readonly List<string> Categories = new List<string> { "Default" };
        public readonly Dictionary<string, byte[]> Media = new Dictionary<string, byte[]>();
        private readonly HttpListener m_listener = new HttpListener();
        private readonly string m_strUrl, m_strUser, m_strPassword;

        public static void Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("Usage: MetaWeblogBlog <port> <user> <password>");
                return;
            }
            new BlogServer(int.Parse(args[0]), args[1], args[2]).Start();
            Console.WriteLine("MetaWeblog blog at http://127.0.0.1:{0}/ ; Ctrl+C stops it.", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public BlogServer(int nPort, string strUser, string strPassword)
        {
            m_strUrl = "http://127.0.0.1:" + nPort + "/";
            m_strUser = strUser;
            m_strPassword = strPassword;
            m_listener.Prefixes.Add(m_strUrl);
        }

        public void Start()
        {
            m_listener.Start();
            new Thread(() => { while (true) Answer(m_listener.GetContext()); }) { IsBackground = true }.Start();
        }

        private void Answer(HttpListenerContext ctx)
        {
            byte[] body;
            if (ctx.Request.HttpMethod == "GET")
            {
                if (!Media.TryGetValue(ctx.Request.Url.AbsolutePath, out body))
                {
                    ctx.Response.StatusCode = 404;
                    body = new byte[0];
                }
                ctx.Response.ContentType = System.Web.MimeMapping.GetMimeMapping(ctx.Request.Url.AbsolutePath);
            }
            else
            {
                var doc = new XmlDocument();
                doc.Load(ctx.Request.InputStream);
                object[] param = doc.SelectNodes("/methodCall/params/param/value").Cast<XmlNode>().Select(ReadValue).ToArray();
                object result;
                try
                {
                    result = Call(doc.SelectSingleNode("/methodCall/methodName").InnerText.Trim(), param);
                }
                catch (Exception ex)
                {
                    result = ex;
                }
                body = Response(result);
                ctx.Response.ContentType = "text/xml";
            }
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        private object Call(string strMethod, object[] param)
        {
            if (param.Length < 3 || (string)param[1] != m_strUser || (string)param[2] != m_strPassword)
            {
                throw new Exception("Wrong user name or password.");
            }
            switch (strMethod)
            {
                case "blogger.getUsersBlogs":
                    return new[] { new Dictionary<string, object> { { "blogid", "1" }, { "url", m_strUrl }, { "blogName", m_strUser + "'s blog" } } };
                case "metaWeblog.getCategories":
                    return Categories.Select((c, i) => new Dictionary<string, object> { { "categoryid", (i + 1).ToString() }, { "title", c }, { "description", c }, { "htmlUrl", m_strUrl }, { "rssUrl", m_strUrl } }).ToArray();
                case "metaWeblog.newPost":
                    var post = (Dictionary<string, object>)param[3];
                    object categories;
                    if (post.TryGetValue("categories", out categories))
                    {
                        Categories.AddRange(((object[])categories).Cast<string>().Except(Categories).ToArray());
                    }
                    Posts.Add(post);
                    return Posts.Count.ToString();
                case "metaWeblog.newMediaObject":
                    var file = (Dictionary<string, object>)param[3];
                    string strPath = "/media/" + (Media.Count + 1) + "/" + Uri.EscapeDataString((string)file["name"]);
                    Media[strPath] = Convert.FromBase64String((string)file["bits"]);
                    return new Dictionary<string, object> { { "url", m_strUrl.TrimEnd('/') + strPath } };
            }
            throw new Exception("Unknown method " + strMethod);
        }

        // struct -> Dictionary, array -> object[], every other type -> its text
        private static object ReadValue(XmlNode value)
        {
            XmlNode node = value.FirstChild;
            if (node != null && node.Name == "struct")
            {
                return node.SelectNodes("member").Cast<XmlNode>().ToDictionary(m => m["name"].InnerText, m => ReadValue(m["value"]));
            }
            if (node != null && node.Name == "array")
            {
                return node.SelectNodes("data/value").Cast<XmlNode>().Select(ReadValue).ToArray();
            }
            // Every scalar comes back as its text, whatever type element wraps it, so an <int>,
            // <boolean> or <base64> value arrives as a string. An XML-RPC server decodes these by
            // type; here newMediaObject has to decode "bits" from base64 itself.
            return value.InnerText;
        }

        private static byte[] Response(object result)
        {
            var ms = new MemoryStream();
            using (XmlWriter w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartElement("methodResponse");
                if (result is Exception)
                {
                    w.WriteStartElement("fault");
                    WriteValue(w, new Dictionary<string, object> { { "faultCode", 1 }, { "faultString", ((Exception)result).Message } });
                }
                else
                {
                    w.WriteStartElement("params");
                    w.WriteStartElement("param");
                    WriteValue(w, result);
                }
                w.WriteEndDocument();
            }
            return ms.ToArray();
        }

        private static void WriteValue(XmlWriter w, object o)
        {
            w.WriteStartElement("value");
            if (o is string) w.WriteElementString("string", (string)o);
            else if (o is int) w.WriteElementString("int", o.ToString());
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
            else
            {
                w.WriteStartElement("array");
                w.WriteStartElement("data");
                foreach (object item in (IEnumerable)o) WriteValue(w, item);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }
    }
}
