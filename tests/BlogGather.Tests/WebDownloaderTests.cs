/*
 * Runs a local HttpListener on port 18140 that answers two requests with the path, Referer and
 * Cookie it received, and checks that WebDownloader's queue hands back the last queued URL first,
 * sends each URL's referer and cookie, and gives null once empty. A second test fetches from a
 * port with no listener and expects empty text.
 */
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace BlogGather.Tests
{
    public class WebDownloaderTests
    {
        [Fact]
        public void QueueHandsBackTheLastQueuedFirstFetchedWithItsRefererAndCookie()
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:18140/");
            listener.Start();
            Task.Run(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    HttpListenerContext ctx = listener.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes(ctx.Request.Url.AbsolutePath + "|" + ctx.Request.Headers["Referer"] + "|" + ctx.Request.Headers["Cookie"]);
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            });
            try
            {
                WebDownloader wd = new WebDownloader();
                wd.AddUrlQueue("http://127.0.0.1:18140/p2", "http://r.example/2", "a=2");
                // Queued after p2, so ProcessQueue fetches p1 first.
                wd.AddUrlQueue("http://127.0.0.1:18140/p1", "http://r.example/1", "a=1");
                PageResult first = wd.ProcessQueue(Encoding.UTF8);
                Assert.Equal("http://127.0.0.1:18140/p1", first.strVisitUrl);
                Assert.Equal("/p1|http://r.example/1|a=1", first.strPageContent);
                Assert.Equal("/p2|http://r.example/2|a=2", wd.ProcessQueue(Encoding.UTF8).strPageContent);
                Assert.Null(wd.ProcessQueue(Encoding.UTF8));
            }
            finally
            {
                // Closing in finally frees port 18140 even when an assertion fails.
                listener.Close();
            }
        }

        [Fact]
        public void FailedFetchGivesEmptyText()
        {
            // No listener is started on 18141 here, so the request fails and the method returns ""
            // instead of throwing.
            Assert.Equal("", new WebDownloader().GetPageByHttpWebRequest("http://127.0.0.1:18141/", Encoding.UTF8, "", ""));
        }
    }
}
