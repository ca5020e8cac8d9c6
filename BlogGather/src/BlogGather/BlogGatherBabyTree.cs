/*
 * Supplies the BlogGatherBase overrides for the BabyTree blog host. These are its selectors, URL
 * rule, listing pages and title lookup. Almost every URL starts with one looked-up prefix followed
 * by the blog name in m_strTaskName. Unlike the other site, CheckAdsComment searches the post
 * content it is handed and fetches nothing. CheckLastAdsComment reads its page as GB2312, while
 * GetBlogEncoding reports UTF-8 and GetTitle fetches as UTF-8. Titles are found with a Fizzler CSS
 * selector, and only the first match is kept.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using HtmlAgilityPack;
using Fizzler.Systems.HtmlAgilityPack;

using BlogGather;
using HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB;

namespace BlogGather
{
    public class BlogGatherBabyTree : BlogGatherBase
    {
        protected override string GetUrlCss() //Url的样式
        {
            return IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(26272);
        }

        //读取每个评论的页面进行判断
        protected override bool CheckAdsComment(string gatherContent, string url)
        {
            bool bRet = false;
            // The search runs on the content already gathered for the post, so the url argument is
            // not needed here. Contains throws if m_strAdsComment is null.
            if (gatherContent.Contains(m_strAdsComment))
            {
                bRet = true;
            }
            return bRet;
        }

        protected override void CheckLastAdsComment()
        {
            // The page is addressed by the blog name wrapped in a looked-up prefix and suffix.
            // m_strTaskName must be set first.
            string lastUrl = IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(8028) + m_strTaskName + IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1470);
            // This page alone is decoded as GB2312, and the marker must match text in that
            // decoding.
            string gatherContent = GetPageDefaultGB2312(lastUrl);
            if (gatherContent.Contains(IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(3760)))
            {
                // The flag is set before UpdateAdsComment runs. Without the marker, the flag keeps
                // its current value.
                m_bHaveAdsCommemt = true;
                UpdateAdsComment();
            }
        }

        protected override string GetSiteEngName()
        {
            return IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(26306);
        }

        public BlogGatherBabyTree()
        {

        }

        public BlogGatherBabyTree(string strWholeDbName, string strSiteName, string strNetService, FormDelegate.TaskDelegate logInfoDelegate, FormDelegate.TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment)
            : base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {
        }

        protected override string GetCategoryCss()
        {
            return IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(26326);
        }

        protected override string GetDateCss()
        {
            return IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(26366);
        }

        protected override string GetUrlFilterRule()
        {
            // The same prefix as the listing, tip and title URLs, so the rule matches links under
            // this blog's address.
            return IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(26404) + m_strTaskName + IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(26458);
        }

        protected override void GatherInitFirstUrls(int nStart)
        {
            string strUrlBase = IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(26404);
            string strBaseExt = IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(26506);
            string strUrlfmtnew = strUrlBase + m_strTaskName + strBaseExt;

            // Queues pages from 500 down to nStart, highest first. No page is queued if nStart
            // exceeds 500. The combined string must hold a {0} placeholder for the page number.
            for (int i = 500; i >= nStart; i--)
            {
                string strUrlNew = string.Format(strUrlfmtnew, i);
                m_wd.AddUrlQueue(strUrlNew, GetReferer(), "");
            }
        }

        protected override System.Text.Encoding GetBlogEncoding()
        {
            return System.Text.Encoding.UTF8;
        }

        public override string GetUrlTip(string strName)
        {
            string Url = IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(26404) + strName + IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1470);
            return Url;
        }

        public override string GetTip(string strResult)
        {
            return IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(26554) + strResult;
        }

        public override string GetTitle(string strName)
        {
            string Url = IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(26404) + strName + IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1470);

            string strContent = GetPageDefaultUTF8(Url);

            HtmlAgilityPack.HtmlDocument htmlDoc = new HtmlAgilityPack.HtmlDocument()
            {
                OptionAddDebuggingAttributes = false,
                OptionAutoCloseOnEnd = true,
                OptionFixNestedTags = true,
                OptionReadEncoding = true
            };
            htmlDoc.LoadHtml(strContent);
            string strTile = "";

            // Only the first match is kept. Count() and ToArray() each walk the selector result,
            // and when nothing matches the title stays empty.
            var title1 = htmlDoc.DocumentNode.QuerySelectorAll(IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(26694));
            if (title1.Count() > 0)
            {
                strTile = title1.ToArray()[0].InnerText;
            }

            strTile = System.Text.RegularExpressions.Regex.Replace(strTile, IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(2868), "");
            strTile = System.Text.RegularExpressions.Regex.Replace(strTile, IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1286), "");

            // Unlike the other site, the title is not cut at a marker and not stripped of
            // file-name characters. It is only trimmed at both ends.
            strTile = strTile.Trim();

            return strTile;
        }
    }
}
