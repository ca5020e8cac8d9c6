/*
 * Turns an HTML text into its plain text: script and style blocks are dropped, tags removed and
 * entities decoded.
 */
using System.Linq;
using HtmlAgilityPack;

namespace AU_HTML2TXT.BLL
{
    public class AU_HTML2TextBLL
    {
        private string m_strHtml;

        public AU_HTML2TextBLL(string strHtml)
        {
            m_strHtml = strHtml;
        }

        public override string ToString()
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(m_strHtml);
            foreach (HtmlNode node in doc.DocumentNode.Descendants("script").Concat(doc.DocumentNode.Descendants("style")).ToList())
            {
                node.Remove();
            }
            return HtmlEntity.DeEntitize(doc.DocumentNode.InnerText);
        }
    }
}
