/*
 * Supplies the site-specific parts of a BlogGatherBase gatherer for one blog host. Most overrides
 * return looked-up strings: CSS selectors for post links, categories, dates and body text, and the
 * URL filter rule. Several URLs join a looked-up prefix, the blog name in m_strTaskName and a
 * looked-up suffix. GatherInitFirstUrls queues numbered listing pages into m_wd. The ad-comment
 * checks fetch pages with GetPageDefaultUTF8 and search the text. GetTitle fetches a blog's page
 * and cleans its title so it can be used as a file name.
 */
namespace BlogGather.Sites

{
    using System;


    using System.Linq;

    using System.Text;


    using System.ComponentModel;


    using HtmlAgilityPack;

    using HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB;

    using BlogGather;



    class BlogGatherSite : BlogGatherBase

    {

        protected override string GetUrlCss()

        {

            string cssClassList = IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(25998);

            return cssClassList; ;

        }



        protected override void CheckLastAdsComment()

        {

            // The check runs against the page of the blog named by m_strTaskName, so that field
            // must be set before this is called.
            string lastUrl = IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(3714) + m_strTaskName;

            string gatherContent = GetPageDefaultUTF8(lastUrl);

            // The flag is set before UpdateAdsComment is called. When the marker text is absent,
            // neither step runs and m_bHaveAdsCommemt keeps its current value.
            if (gatherContent.Contains(IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(3760)))

            {

                m_bHaveAdsCommemt = true;

                UpdateAdsComment();

            }
        }


        //读取每个评论的页面进行判断

        protected override bool CheckAdsComment(string gatherContent, string url)

        {
            // Split always returns at least one element, so Length - 1 is a valid index. A url
            // ending in '/' gives an empty last segment.
            string[] urlParts = url.Split('/');

            string pageId = urlParts[urlParts.Length - 1];

            // Only one of the two looked-up strings is stripped. If the first is present, every
            // occurrence of it is removed; otherwise the second is removed, which changes nothing
            // when it is absent.
            if (pageId.Contains(IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(2824)))

            {

                pageId = pageId.Replace(IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(2824), "");

            }
            else

            {

                pageId = pageId.Replace(IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(3780), "");

            }

            // The comment page for this post is built from the blog name and the cleaned pageId.
            // Unlike the other site, the post's own content is not searched: a second page is
            // fetched for every post checked.
            string commentUrl = IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(3714) + m_strTaskName +

                     IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(3792) + pageId + IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(3824);

            string commentContent = GetPageDefaultUTF8(commentUrl);

            bool bRet = false;

            // Contains throws if m_strAdsComment is null, so the ad comment must be loaded before
            // posts are checked.
            if (commentContent.Contains(m_strAdsComment))

            {

                bRet = true;

            }

            return bRet;

        }



        protected override string GetSiteEngName()

        {

            return IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(19362);

        }



        public BlogGatherSite()

        {



        }



        /// <summary>
        /// All arguments go unchanged to the BlogGatherBase constructor; this class adds no state
        /// of its own.
        /// </summary>
        public BlogGatherSite(string strWholeDbName, string strSiteName, string strNetService, FormDelegate.TaskDelegate logInfoDelegate, FormDelegate.TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment)

            : base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)

        {

            

        }



        protected override string GetCategoryCss()

        {

            return IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(26018);
        }



        /// <summary>
        /// Returns the same looked-up string as GetCategoryCss, so category and date share one
        /// selector.
        /// </summary>
        protected override string GetDateCss()

        {

            return IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(26018);

        }



        protected override string GetMainContentCss()

        {

            return IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(19466);
        }



        protected override string GetUrlFilterRule()

        {

            // Embedding m_strTaskName limits the rule to URLs of the blog being gathered.
            return IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(26046) + m_strTaskName + IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(19526);

        }



        protected override void GatherInitFirstUrls(int nStart)

        {

            // The same prefix is used by GetUrlTip and GetTitle, so all three build URLs under the
            // same blog address.
            string strUrlBase = IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(26088);

            string strUrlBaseExt = IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(19642);

            string strUrlfmtnew = strUrlBase + this.m_strTaskName + strUrlBaseExt;



            // Pages are queued from 500 down to nStart. For example, nStart = 498 queues pages
            // 500, 499 and 498 in that order, while an nStart above 500 queues nothing. The
            // combined format string must contain a {0} placeholder for string.Format to insert
            // the page number.
            for (int i = 500; i >= nStart; i--)

            {

                string strUrlNew = string.Format(strUrlfmtnew, i);

                m_wd.AddUrlQueue(strUrlNew, GetReferer(), "");

            }

        }



        protected override Encoding GetBlogEncoding()

        {

            return Encoding.UTF8;

        }



        public override string GetUrlTip(string strName)

        {

            string Url = IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(26088) + strName + IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1470);

            return Url;

        }



        public override string GetTip(string strId)

        {

            string Url = IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(26140);

            return Url + strId;

        }



        protected override string ProcessCodeEmbeded(string strContent)

        {

            // The two replacements run in order, so the second works on text already changed by
            // the first.
            strContent = strContent.Replace(IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(5464), IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(5486));

            strContent = strContent.Replace(IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(5552), IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(5578));

            return strContent;

        }



        public override string GetTitle(string strName)

        {

            // This is the same URL that GetUrlTip returns for the same name.
            string Url = IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(26088) + strName + IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1470);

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

            var titleNodes = htmlDoc.DocumentNode.SelectNodes(IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1228));

            // SelectNodes returns null when nothing matches, and then the title stays empty.
            if (titleNodes != null)

            {

                // Every matching node is included: their inner texts are joined with a looked-up
                // separator and then trimmed.
                strTile = String.Join(IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1246), titleNodes.Select(x => x.InnerText).ToArray()).Trim();

            }

            int index = strTile.IndexOf(IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1296));

            // The title is cut only when the marker appears after position 0. A marker at the very
            // start leaves the whole string, and a missing marker (-1) changes nothing.
            if (index > 0)

            {

                strTile = strTile.Substring(0, index);

            }

            strTile = System.Text.RegularExpressions.Regex.Replace(strTile, IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(2868), "");

            strTile = System.Text.RegularExpressions.Regex.Replace(strTile, IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1286), "");

            strTile = System.Text.RegularExpressions.Regex.Replace(strTile, IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(368), "");

            // Characters invalid in paths and file names are removed so the title can name an
            // export file.
            strTile = BlogGather.RemoveFileNameInvalidChar.RemoveFileNameInvalidChars(BlogGather.RemoveFileNameInvalidChar.RemovePathInvalidChars(strTile));

            strTile = strTile.TrimEnd();

            return strTile;

        }

    }

}
