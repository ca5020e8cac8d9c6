/*
 * Stand-in for the outside COM library mshtml (IHTMLDocument2, HTMLDocumentClass) as
 * BlogGatherBase.StripHTML2 uses it: write HTML into a document, then read body.outerText, the text
 * of the written HTML's body, worked out with HtmlAgilityPack.
 */
using System.Text;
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
            m_strText = doc.DocumentNode.InnerText;
        }
    }
}
