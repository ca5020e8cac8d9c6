/*
 * Publishes posts through the MetaWeblog client to a local blog server on port 18110, which
 * accepts user "tom" with password "pw", and reads the stored posts back from that server to check
 * them. Client sets the MetaWeblog API and the server's xmlrpc address on the object
 * ServiceClient.Get returns, and NewPost sends a one-category post through it. The last test
 * checks the text and string coding helpers of BlogWriter.Core.IO.File without the server.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using BlogWriter.Core.Blog;
using BlogWriter.Plugin.BlogAPI.MetaWeblogAPI;
using MetaWeblogBlog;
using Xunit;

namespace BlogGather.Tests
{
    public class PublishTests
    {
        const string BlogUrl = "http://127.0.0.1:18110/";
        /// <summary>
        /// Initialised by StartBlog when the class is first used, so the server is listening before
        /// any test runs, and every test shares it and its Posts list.
        /// </summary>
        static readonly BlogServer s_blog = StartBlog();

        static BlogServer StartBlog()
        {
            var blog = new BlogServer(18110, "tom", "pw");
            blog.Start();
            return blog;
        }

        static ServiceClient Client()
        {
            ServiceClient client = ServiceClient.Get();
            client.BlogApi = new MetaWeblog();
            client.Url = BlogUrl + "xmlrpc";
            return client;
        }

        static string NewPost(string strPassword, string strContent, string strPath, BackgroundWorker worker = null)
        {
            var post = new Post { title = "t", description = strContent, categories = new[] { "Default" }, dateCreated = DateTime.Now };
            // The result is the new post's id on success; with a bad password it is the fault text
            // instead, as WrongPasswordGivesFaultText shows.
            return Client().NewPost("", "1", "tom", strPassword, post, true, strPath, worker ?? new BackgroundWorker { WorkerReportsProgress = true }, new DoWorkEventArgs(null));
        }

        [Fact]
        public void NewPostUploadsLocalPictureAndLinksIt()
        {
            string strDir = Path.Combine(Path.GetTempPath(), "PublishTests");
            Directory.CreateDirectory(strDir);
            // The bytes are arbitrary; the test only needs them to come back unchanged from the
            // uploaded URL.
            byte[] pic = { 137, 80, 78, 71, 1, 2, 3 };
            System.IO.File.WriteAllBytes(Path.Combine(strDir, "pic.png"), pic);

            // The trailing slash makes strDir the folder against which the relative src "pic.png"
            // is resolved.
            string strId = NewPost("pw", "<p>text<img src=\"pic.png\" /></p>", strDir + "/");

            // Post ids are 1-based positions in Posts, so id "1" reads Posts[0].
            string strStored = (string)s_blog.Posts[int.Parse(strId) - 1]["description"];
            // Takes the first src value in the stored HTML, which is the picture link after
            // upload.
            string strPicUrl = Regex.Match(strStored, "src=\"([^\"]+)\"").Groups[1].Value;
            Assert.StartsWith(BlogUrl + "media/", strPicUrl);
            Assert.Equal(pic, new WebClient().DownloadData(strPicUrl));

            // cancelled: no picture is uploaded any more, the link stays as it was
            var cancelled = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            // On a worker that is not running, CancelAsync only sets CancellationPending, and it
            // needs WorkerSupportsCancellation or it throws InvalidOperationException.
            cancelled.CancelAsync();
            strId = NewPost("pw", "<p>text<img src=\"pic.png\" /></p>", strDir + "/", cancelled);
            Assert.Contains("src=\"pic.png\"", (string)s_blog.Posts[int.Parse(strId) - 1]["description"]);
        }

        [Fact]
        public void WrongPasswordGivesFaultText()
        {
            Assert.Equal("Wrong user name or password.", NewPost("bad", "<p>text</p>", ""));
        }

        [Fact]
        public void UsersBlogsAndCategoriesComeFromTheBlog()
        {
            BlogInfo info = Client().getUsersBlogs("", "tom", "pw");
            Assert.Equal(BlogUrl, info.url);
            // The server names the blog after the user, so "tom" gives "tom's blog".
            Assert.Equal("tom's blog", info.blogName);
            Assert.Equal("Default", Client().getCategories(info.blogid, "tom", "pw")[0].title);
        }

        [Fact]
        public void FileCodingRoundTrips()
        {
            string strFile = Path.GetTempFileName();
            BlogWriter.Core.IO.File.EnCodeWriteAllText(strFile, "账号 tom");
            // The bytes written to disk must differ from the plain text, so reading without
            // decoding gives something else.
            Assert.NotEqual("账号 tom", System.IO.File.ReadAllText(strFile));
            Assert.Equal("账号 tom", BlogWriter.Core.IO.File.DeCodeReadeAllText(strFile));
            System.IO.File.Delete(strFile);

            string strCoded = BlogWriter.Core.IO.File.Encode("password 1");
            Assert.NotEqual("password 1", strCoded);
            Assert.Equal("password 1", BlogWriter.Core.IO.File.Decode(strCoded));
            // Decode yields null rather than throwing for input it cannot decode, such as text
            // with characters outside base64.
            Assert.Null(BlogWriter.Core.IO.File.Decode("not base64!"));
        }
    }
}
