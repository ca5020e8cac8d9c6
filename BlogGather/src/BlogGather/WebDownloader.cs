/*
 * Fetches the pages a gatherer queues. AddUrlQueue keeps each address with the referer and cookie
 * it was queued with; ProcessQueue hands back the most recently queued address first (a stack), so
 * list pages queued from 500 down come out from the start page up, and the articles a page queues
 * come before the next list page. Fetches use HttpWebRequest (the machine's proxy setting applies);
 * a fetch that fails gives an empty text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace BlogGather
{
    public class WebDownloader
    {
        private Stack<string[]> m_stackUrls = new Stack<string[]>();
        private ExtendedWebBrowser m_ewb;

        public void SetWebBrowser(ExtendedWebBrowser ewb)
        {
            m_ewb = ewb;
        }

        public void AddUrlQueue(string strUrl, string strReferer, string strCookie)
        {
            m_stackUrls.Push(new string[] { strUrl, strReferer, strCookie });
        }

        public void AddUrlQueueQQ(string strUrl, string strReferer, string strCookie)
        {
            AddUrlQueue(strUrl, strReferer, strCookie);
        }

        public PageResult ProcessQueue(Encoding ec)
        {
            if (m_stackUrls.Count == 0)
            {
                return null;
            }
            string[] arrItem = m_stackUrls.Pop();
            PageResult result = new PageResult();
            result.strVisitUrl = arrItem[0];
            result.strPageContent = GetPageByHttpWebRequest(arrItem[0], ec, arrItem[1], arrItem[2]);
            result.strDate = DateTime.Now.ToString();
            return result;
        }

        public string GetPageByHttpWebRequest(string strUrl, Encoding ec, string strReferer, string strCookie)
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(strUrl);
                req.UserAgent = "Mozilla/5.0 (Windows NT 6.1) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/39.0.2171.99 Safari/537.36";
                req.Timeout = 20000;
                if (!string.IsNullOrEmpty(strReferer))
                {
                    req.Referer = strReferer;
                }
                if (!string.IsNullOrEmpty(strCookie))
                {
                    req.Headers.Add("Cookie", strCookie);
                }
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                using (StreamReader sr = new StreamReader(resp.GetResponseStream(), ec))
                {
                    return sr.ReadToEnd();
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        public string NoLoginGetHtml(Encoding ec, string strWebPageUrl, string strReferer, string strCookie)
        {
            return GetPageByHttpWebRequest(strWebPageUrl, ec, strReferer, strCookie);
        }
    }
}
