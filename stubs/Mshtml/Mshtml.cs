/*
 * Stand-in for the outside COM library mshtml (IHTMLDocument2, HTMLDocumentClass) as
 * BlogGatherBase.StripHTML2 uses it: write HTML into a document, close it, then read body.outerText,
 * the text of the written HTML's body, worked out with HtmlAgilityPack. As in a browser, text written
 * after <head> belongs to the body, and the body's text leaves out script, style and the head's title.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace mshtml
{
    public interface IHTMLElement
    {
        string outerText { get; }
    }

    public interface IHTMLDocument2
    {
        IHTMLElement body { get; }
        void clear();
        void write(string strHtml);
        void close();
    }

    public class HTMLDocumentClass : IHTMLDocument2, IHTMLElement
    {
        private static readonly string[] s_astrNoText = { "#comment", "title", "script", "style", "meta", "link", "base", "noscript", "template" };
        private static readonly string[] s_astrBlocks = { "p", "div", "li", "ul", "ol", "dl", "dt", "dd", "table", "tr", "h1", "h2", "h3", "h4", "h5", "h6", "blockquote", "pre", "form", "section", "article", "header", "footer", "nav", "hr" };

        private StringBuilder m_sbHtml = new StringBuilder();
        private string m_strText = "";

        public IHTMLElement body
        {
            get { return this; }
        }

        public string outerText
        {
            get { return m_strText; }
        }

        public void clear()
        {
            m_sbHtml.Clear();
        }

        public void write(string strHtml)
        {
            m_sbHtml.Append(strHtml);
        }

        public void close()
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(m_sbHtml.ToString());
            HtmlNode root = doc.DocumentNode.Descendants("body").FirstOrDefault() ?? doc.DocumentNode;
            StringBuilder sbText = new StringBuilder();
            AppendText(root, sbText);
            // blanks around line breaks go, runs of line breaks become one
            m_strText = Regex.Replace(sbText.ToString(), @" *(\r\n *)+", "\r\n").Trim(' ', '\r', '\n');
        }

        private static void AppendText(HtmlNode node, StringBuilder sbText)
        {
            if (node.NodeType == HtmlNodeType.Text)
            {
                string strText = Regex.Replace(HtmlEntity.DeEntitize(node.InnerText), @"[ \t\r\n\f]+", " ");
                if (sbText.Length > 0 && sbText[sbText.Length - 1] == ' ' && strText.StartsWith(" "))
                {
                    strText = strText.Substring(1);
                }
                sbText.Append(strText);
                return;
            }
            if (s_astrNoText.Contains(node.Name))
            {
                return;
            }
            bool bBlock = s_astrBlocks.Contains(node.Name);
            if (bBlock || node.Name == "br")
            {
                sbText.Append("\r\n");
            }
            foreach (HtmlNode child in node.ChildNodes)
            {
                AppendText(child, sbText);
            }
            if (bBlock)
            {
                sbText.Append("\r\n");
            }
        }
    }
}
