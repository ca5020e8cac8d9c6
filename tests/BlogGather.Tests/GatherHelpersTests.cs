using System;
using System.Linq;
using AU_HTML2TXT.BLL;
using HtmlAgilityPack;
using Xunit;

namespace BlogGather.Tests
{
    [CollectionDefinition("BloomFilter", DisableParallelization = true)]
    public class BloomFilterCollection { }

    // BloomFilter keeps its bits in a static array that every gatherer's constructor replaces.
    [Collection("BloomFilter")]
    public class GatherHelpersTests
    {
        [Fact]
        public void NormalizeUrlResolvesAgainstThePage()
        {
            Assert.Equal("http://h.example/a/b.html", UrlExtensions.NormalizeUrl("b.html", "http://h.example/a/"));
            Assert.Equal("http://x.example/p?q=1", UrlExtensions.NormalizeUrl("http://x.example/p?q=1", "http://h.example/a/"));
            Assert.Null(UrlExtensions.NormalizeUrl("ftp://x.example/f", "http://h.example/a/"));
            Assert.Equal("http://h.example/a/", UrlExtensions.NormalizeUrl("", "http://h.example/a/"));
        }

        [Fact]
        public void BloomFilterRejectsOddSizeAndContainsWhatWasAdded()
        {
            Assert.ThrowsAny<Exception>(() => new BloomFilter(1001));
            BloomFilter bf = new BloomFilter(1000);
            Assert.False(bf.Contains("http://h.example/1"));
            bf.Add("http://h.example/1");
            Assert.True(bf.Contains("http://h.example/1"));
        }

        [Fact]
        public void GetLinksAndGetSrcLinksReadOnePage()
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml("<link rel=\"Next%20Page\" href=\"b.css\"><a href=\"a.html\">A</a><img src=\"p.png\">");
            DocumentWithLinks links = doc.GetLinks();
            Assert.Contains("a.html", links.Links);
            Assert.Contains("Next%20Page", links.Links);
            Assert.Equal(new[] { "Next%20Page" }, links.References);
            Assert.True(links.m_dicLink2Text.ContainsKey("next page"));
            DocumentWithLinks srcs = doc.GetSrcLinks();
            Assert.Equal(new[] { "p.png" }, srcs.Links.Where(o => o != null));
        }

        [Fact]
        public void Html2TextGivesJustTheText()
        {
            Assert.Equal("a & b", new AU_HTML2TextBLL("<p>a &amp; <b>b</b><script>var x = 1;</script></p>").ToString());
        }
    }
}
