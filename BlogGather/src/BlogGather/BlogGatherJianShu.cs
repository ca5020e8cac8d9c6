/*
 * Supplies BlogGatherBase with the rules for a second blog site. These are fixed selectors for
 * links, categories and dates, a fixed URL filter, UTF-8 as the blog encoding, and a run of
 * list-page URLs built around m_strTaskName. GetUrlTip and GetTitle both use the 18742 prefix and
 * the 18852 suffix, so for a given task name they address the same page. Neither comment check here looks
 * at an article page: CheckAdsComment always reports true, and CheckLastAdsComment always leaves
 * m_bHaveAdsCommemt set.
 */
using System;
using System.Linq;
using System.Text;
using AU_HTML2TXT.BLL;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.ComponentModel;
using HtmlAgilityPack;
using Fizzler.Systems.HtmlAgilityPack;
using System.Web;
using mshtml;
using Newtonsoft.Json;
using Microsoft.VisualBasic.Devices;
using Microsoft.VisualBasic;
using FormDelegate;

namespace BlogGather
{
    public class BlogGatherJianShu : BlogGatherBase
    {  
        /// <summary>
        /// The URL selector is a single fixed lookup that does not depend on the task name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetUrlCss()
        {
            return HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18522);
        }

        /// <summary>
        /// Returns true for every article without fetching any page or reading either argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool CheckAdsComment(string P, string UrlP)
        {
            bool bHaveAdsComment = false;
            bHaveAdsComment = true;
            return bHaveAdsComment;
        }

        /// <summary>
        /// Sets m_bHaveAdsCommemt to true before any fetch, so the flag ends up true whether or not
        /// the page holds the 3760 marker. The marker test only decides whether UpdateAdsComment is
        /// called.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void CheckLastAdsComment()
        {
            m_bHaveAdsCommemt = true;
            string urlcom = HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(8028) + m_strTaskName + HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1470);
            // This page is read with GetPageDefaultGB2312, whereas GetTitle uses
            // GetPageDefaultUTF8 and GetBlogEncoding reports UTF-8.
            string html = GetPageDefaultGB2312(urlcom);
            if (html.Contains(HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(3760)))
            {
                m_bHaveAdsCommemt = true;
                UpdateAdsComment();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetSiteEngName()
        {
            return HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18556);
        }

        /// <summary>
        /// Both constructors end with the same static call, so it runs whichever constructor is
        /// used. In the seven-argument one it runs after the base constructor.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BlogGatherJianShu()
        {
            KKBIPOAJBENCMGMGAPMIOICKGILENKAACHLA.AJDBCNELHNHDEBHPBMPOEAKEJLGFHKOOKAIP.FDHMIMOPJIOPEHOKOJHDJHCBOJPACIAENONI();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BlogGatherJianShu(string strWholeDbName, string strSiteName, string strNetService, FormDelegate.TaskDelegate logInfoDelegate, FormDelegate.TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment)
            : base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {
            KKBIPOAJBENCMGMGAPMIOICKGILENKAACHLA.AJDBCNELHNHDEBHPBMPOEAKEJLGFHKOOKAIP.FDHMIMOPJIOPEHOKOJHDJHCBOJPACIAENONI();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetCategoryCss()
        {
            return HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18574);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetDateCss()
        {
            return HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18618);
        }

        /// <summary>
        /// The filter rule is one fixed lookup and, unlike the list-page URLs, does not contain
        /// m_strTaskName.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetUrlFilterRule()
        {
            return HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18674);
        }

        /// <summary>
        /// Queues pages 500 down to nMinPage inclusive, highest first, using the 18742 prefix and the
        /// 18804 suffix. nMinPage = 499 queues two URLs, and nMinPage above 500 queues none. The joined string is
        /// a string.Format pattern, so a brace in the task name can make string.Format throw
        /// FormatException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void GatherInitFirstUrls(int nMinPage)
        {
            string urlprefix = HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18742);
            string urlsuffix = HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18804);
            string url = urlprefix + m_strTaskName + urlsuffix;
            for (int i = 500; i >= nMinPage; i--)
            {
                string tmpurl = string.Format(url, i);
                m_wd.AddUrlQueue(tmpurl, GetReferer(), ""); 
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Encoding GetBlogEncoding()
        {
            return Encoding.UTF8;
        }

        /// <summary>
        /// Uses the same prefix and suffix as GetTitle, so the tip URL is exactly the page whose
        /// title GetTitle reads.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetUrlTip(string strTaskName)
        {
            string urlprefix = HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18742);
            string urlGet = urlprefix + strTaskName + HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18852);
            return urlGet;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetTip(string strResult)
        {
            string tip = HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18888);
            return tip + strResult;
        }

        /// <summary>
        /// Fetches the page for strTaskName as UTF-8 and takes the inner text of the first node matching the
        /// 19072 CSS selector through Fizzler. It then removes two numbered patterns and trims both
        /// ends.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetTitle(string strTaskName)
        {
            string url = HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18742) + strTaskName + HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(18852);
            string html = GetPageDefaultUTF8(url);
            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument() { OptionAddDebuggingAttributes = false, OptionAutoCloseOnEnd = true, OptionFixNestedTags = true, OptionReadEncoding = true };
            doc.LoadHtml(html);
            string title = "";
            var nodes = doc.DocumentNode.QuerySelectorAll(HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(19072));
            // Fizzler's QuerySelectorAll returns a sequence rather than null, so a count test is
            // enough. With no match the title stays empty and the regex steps run on an empty
            // string.
            if (nodes.Count() > 0)
            {
                // Only the first match is used. The other site's GetTitle, by contrast, joins all
                // of its matches.
                title = nodes.ToArray()[0].InnerText;
            }
            // The 2868 pattern is removed first and the 1286 pattern second, the second running on
            // the output of the first.
            title = Regex.Replace(title, HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(2868), "");
            title = Regex.Replace(title, HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1286), "");
            title = title.Trim();
            return title;
        }
    }
}
