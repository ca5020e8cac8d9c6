/*
 * Turns a parsed HtmlAgilityPack document into flat collections of attribute values: link-like
 * values, rel values, and a map from href value to inner HTML. Two extension methods on
 * HtmlDocument choose between the two constructors. The one-argument constructor fills Links,
 * References and m_dicLink2Text in that order from the same document. The two-argument constructor
 * fills only Links, from src-bearing elements, and leaves References null and the map empty.
 * Values for Links pass through ExtractAttributeValue, which returns null for a missing attribute.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;

namespace BlogGather
{
    public static class HtmlToText
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DocumentWithLinks GetLinks(this HtmlDocument doc)
        {
            return new DocumentWithLinks(doc);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DocumentWithLinks GetSrcLinks(this HtmlDocument doc)
        {
            // Picks the constructor that collects align, title and src values instead of
            // href-based ones.
            return new DocumentWithLinks(doc,true);
        }
        /// <summary>
        /// The texts of the page's script elements, in page order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<string> GetUrlTips(string strHtml)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(strHtml);
            return doc.DocumentNode.Descendants("script").Select(o => o.InnerText).ToArray();
        }
        /// <summary>
        /// The object literal in a script: from its first '{' to its last '}'.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetJSTips(string strScript)
        {
            int nBegin = strScript.IndexOf('{');
            return strScript.Substring(nBegin, strScript.LastIndexOf('}') - nBegin + 1);
        }
    }

    public class DocumentWithLinks
    {
        private readonly HtmlDocument m_doc;
        /// <summary>
        /// Filled only by ExtractHtmlInnerText: keys are lowercased, URL-decoded href values and
        /// values are HTML-decoded inner HTML.
        /// </summary>
        public Dictionary<string, string> m_dicLink2Text;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DocumentWithLinks(HtmlDocument doc)
        {
            m_dicLink2Text = new Dictionary<string, string>();
            m_doc = doc;
            GetLinks();
            GetReferences();
            ExtractHtmlInnerText();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DocumentWithLinks(HtmlDocument doc,bool bSrcLinks)
        {
            m_dicLink2Text = new Dictionary<string, string>();
            m_doc = doc;
            GetSrcLinks();
        }
        public IEnumerable<string> Links
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }
        public IEnumerable<string> References
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetLinks()
        {
            // Selecting attributes yields the element nodes that own them, so each element with
            // href or title is visited once and its other attributes can be read as well.
            var links = m_doc.DocumentNode.SelectNodes("//@href | //@title");
            if (Equals(links, null))
            {
                this.Links = new string[] { };
            }
            else
            {
                // Each element contributes five values, with null for each one it lacks, so after
                // Distinct the array can hold a single null entry alongside the real strings.
                this.Links = links.SelectMany(o =>
                            new string[] 
                            {
                                ExtractAttributeValue(o,"href"),
                                ExtractAttributeValue(o,"rel"),
                                ExtractAttributeValue(o,"align"),
                                ExtractAttributeValue(o,"alt"),
                                ExtractAttributeValue(o,"value")
                            }
                        ).Distinct().ToArray();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetSrcLinks()
        {
            // Elements with a src attribute are preferred; only when there are none does it fall
            // back to href/title elements, and these usually give null for src.
            var links = this.m_doc.DocumentNode.SelectNodes("//*[@src]");
            if (Equals(links, null))
            {
                links = this.m_doc.DocumentNode.SelectNodes("//@href | //@title");
                if (Equals(links, null))
                {
                    this.Links = new string[] { };
                    return;
                }
            }
            this.Links = links.SelectMany(o =>
               new string[] 
                {
                    ExtractAttributeValue(o,"align"),
                    ExtractAttributeValue(o,"title"),
                    ExtractAttributeValue(o,"src")
                }
            ).Distinct().ToArray();

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetReferences()
        {
            var eles = this.m_doc.DocumentNode.SelectNodes("//@rel");
            if (Equals(eles, null))
            {
                this.References = new string[] { };
            }
            else
            {
                // Unlike Links, this takes rel from any element, not just link and script, and
                // collapses duplicate values.
                this.References = eles.Select(o => o.Attributes["rel"].Value).Distinct().ToArray();
            }

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExtractHtmlInnerText()
        {
            try
            {
                // Clearing first means the map reflects only this document's href elements.
                m_dicLink2Text.Clear();
                var hrefNodes = this.m_doc.DocumentNode.SelectNodes("//@href");
                if (Equals(hrefNodes, null)) { return; }
                foreach (var item in hrefNodes)
                {
                    HttpUtility.UrlDecode(item.Attributes["href"].Value.ToLower());
                    HttpUtility.HtmlDecode(item.InnerHtml);
                    // The first occurrence wins: a key already present is skipped, and so is any
                    // entry whose decoded inner HTML contains an img, table or iframe tag. For
                    // example, href "A%20B.html" is lowercased to "a%20b.html" and then decoded
                    // to the key "a b.html".
                    if (!m_dicLink2Text.Keys.Contains(HttpUtility.UrlDecode(item.Attributes["href"].Value.ToLower()))
                        && !HttpUtility.HtmlDecode(item.InnerHtml).Contains("<img")
                        && !HttpUtility.HtmlDecode(item.InnerHtml).Contains("<table")
                        && !HttpUtility.HtmlDecode(item.InnerHtml).Contains("<iframe"))
                    {
                        m_dicLink2Text.Add(HttpUtility.UrlDecode(item.Attributes["href"].Value.ToLower()),
                                           HttpUtility.HtmlDecode(item.InnerHtml));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop and is written to the console; entries added before
                // it stay in the map.
                Console.WriteLine(ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ExtractAttributeValue(HtmlNode node, string strName)
        {
            var attr = node.Attributes[strName];
            if (object.Equals(attr, null))
            {
                return null;
            }
            // rel counts only on link and script elements; on any other element it is treated as
            // absent and yields null.
            if (strName == "rel" && node.Name != "link" && node.Name != "script")
            {
                return null;
            }
            return attr.Value;
        }

    }
}
