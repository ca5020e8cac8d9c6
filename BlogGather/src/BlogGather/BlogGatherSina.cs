/*
 * Supplies the site-specific rules for gathering one user's blog: selectors for titles, categories
 * and dates, a URL filter, UTF-8 page encoding, the first list pages to queue, and how pictures
 * are fetched and linked. The overrides fill hooks of BlogGatherBase and use its fields
 * m_strTaskName, m_strAdsComment and m_wd, and they set m_bHaveAdsCommemt. Pages are fetched with
 * GetPageDefaultUTF8, and fetched text is decoded with EscapedText before it is searched.
 * DownloadPic finishes an article by passing the rewritten HTML to ProduceFinalHtmlFile.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Runtime.CompilerServices;
using System.Net;
using AU_HTML2TXT.BLL;
using FormDelegate;
using Fizzler.Systems.HtmlAgilityPack;
using HtmlAgilityPack;
using StringTable = HACFBICJAOMMONPJGOIBDOPEDHMIHEANCGNB.IEIEKKBFKKPOFBMNNFBGDFHGJPNGJHKCBGBC;
using ModuleInit = KKBIPOAJBENCMGMGAPMIOICKGILENKAACHLA.AJDBCNELHNHDEBHPBMPOEAKEJLGFHKOOKAIP;

namespace BlogGather
{
    public class BlogGatherSina : BlogGatherBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetUrlCss()
        {
            string strCss;
            strCss = StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(28940);
            return strCss;
        }
        /// <summary>
        /// Only the first regex match counts: its first group is wrapped in a table prefix and
        /// suffix to form the URL that is fetched. The strPage argument is ignored because that
        /// download overwrites it. The text is unescaped before the Contains test, so escape
        /// sequences compare as the plain characters of m_strAdsComment. Returns false when the
        /// pattern finds nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool CheckAdsComment(string strPage,string strHtml)
        {
            bool bFound;
            string strPattern;
            MatchCollection matches;
            string strUrl;
            string strText;
            EscapedText escaped;
            bFound = false;
            strPattern = StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(28974);
            matches = Regex.Matches(strHtml, strPattern, RegexOptions.Singleline);
            if (matches.Count > 0)
            {
                strUrl = matches[0].Groups[1].Value;
                strUrl = StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29010)+strUrl+ StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29082);
                strPage = GetPageDefaultUTF8(strUrl);
                escaped = new EscapedText(strPage);
                strText = escaped.ToString();
                if (strText.Contains(m_strAdsComment))
                {
                    bFound = true;
                }
            }
            return bFound;
        }

        /// <summary>
        /// Fetches a page built from m_strTaskName, removes one table string, unescapes the rest
        /// and looks for another table string. A hit sets m_bHaveAdsCommemt and calls
        /// UpdateAdsComment; a miss leaves the flag as it was, so this method never clears it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CheckLastAdsComment()
        {
            string strUrl;
            string strPage;
            strUrl = StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29100)+m_strTaskName+ StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29166);
            strPage = GetPageDefaultUTF8(strUrl);
            strPage = strPage.Replace(StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29220), "");
            EscapedText escaped = new EscapedText(strPage);
            strPage = escaped.ToString();
            if(strPage.Contains(StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(3760)))
            {
                m_bHaveAdsCommemt = true;
                UpdateAdsComment();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetSiteEngName()
        {
            return StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29260);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlogGatherSina()
        {
            ModuleInit.FDHMIMOPJIOPEHOKOJHDJHCBOJPACIAENONI();
        }
        /// <summary>
        /// Passes all seven arguments to BlogGatherBase unchanged and in the same order, then runs
        /// the module setup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlogGatherSina(string strWholeDbName,string strSiteName,string strNetService,TaskDelegate logInfoDelegate,TaskDelegate tdReport,BackgroundWorker backgroundWorker,string strAdsComment)
            :base(strWholeDbName,strSiteName,strNetService,logInfoDelegate,tdReport,backgroundWorker,strAdsComment)
        {
            ModuleInit.FDHMIMOPJIOPEHOKOJHDJHCBOJPACIAENONI();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetCategoryCss()
        {
            return StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29272);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetDateCss()
        {
            return StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29302);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DownloadPic(string strFileName,string strHtml,string strTitle,DoWorkEventArgs e,BackgroundWorker worker,string sTagPath,bool bCategory)
        {
            // Pictures go into a folder derived from the title and sTagPath.
            string sPicDir = GetHtmlSavedPathBlogUserTitle(strTitle,sTagPath);
            WebClient client = new WebClient();
            HtmlDocument doc = GetHtmlDocument(strHtml);
            HtmlToText.GetSrcLinks(doc);
            // Images are selected from the parsed document. The rewriting below works on the
            // strHtml string instead, which DownLoadPicInternal returns changed after each
            // picture.
            var images = doc.DocumentNode.QuerySelectorAll(StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(3858));
            if (images.Count() > 0)
            {
                // Numbering starts at 1 on every call and is passed by ref, so each picture
                // continues from the number the previous one left.
                int iPicIndex = 1;
                for (int i = 0; i < images.Count(); i++)
                {
                    // Cancellation is checked before each picture. On cancel the method returns at
                    // once, and no final file is written.
                    if (IsTaskCancel(e,worker))
                    {
                        return;
                    }
                    if (images.ToArray()[i].Attributes.Contains(StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29324)))
                    {
                        var strSrc = images.ToArray()[i].Attributes[StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29324)].Value;
                        try
                        {
                            var strExt = Path.GetExtension(strSrc);
                            // Sources with either of two table extensions are skipped, and a
                            // source with no extension gets a default one.
                            if (strExt == StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1874) || strExt == StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1884))
                            {
                                continue;
                            }
                            if (strExt == "")
                            {
                                strExt = StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(3888);
                            }
                            // A failing picture is swallowed by the empty catch, so the remaining
                            // pictures are still tried.
                            strHtml = DownLoadPicInternal(client, strHtml,strTitle,strSrc,strSrc,strExt, sPicDir, ref iPicIndex);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                // Order matters. This line turns every occurrence of one table string into a
                // second string before the next line produces new occurrences of the first.
                // Swapping the two lines would convert those new occurrences as well.
                strHtml = strHtml.Replace(StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(3902), StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(22588));
                strHtml = strHtml.Replace(StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29344), StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(3902));
                // The final pattern is matched case-insensitively.
                strHtml = Regex.Replace(strHtml, StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29372),StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29412), RegexOptions.IgnoreCase);
            }
            // Runs whether or not any picture was found, so an article without pictures is still
            // saved.
            ProduceFinalHtmlFile(strFileName,sPicDir,strHtml,strTitle,sTagPath,bCategory);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetUrlFilterRule()
        {
            return StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29438);
        }
        /// <summary>
        /// Queues list pages from 500 down to iStartId, highest first. string.Format puts each page
        /// number into the prefix + task name + suffix template. With the default 0 that is 501
        /// URLs; an iStartId above 500 queues nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void GatherInitFirstUrls(int iStartId = 0)
        {
            string strPrefix;
            string strSuffix;
            string strFormat;
            strPrefix = StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29518);
            strSuffix = StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29598);
            strFormat = strPrefix + m_strTaskName + strSuffix;
            for (int iPage = 500; iPage >= iStartId; iPage--)
            {
                string strUrl = string.Format(strFormat, iPage);
                m_wd.AddUrlQueue(strUrl, GetReferer(), "");
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Encoding GetBlogEncoding()
        {
            return Encoding.UTF8;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetUrlTip(string strUser)
        {
            string strTip;
            // Shares the table prefix of the list-page URLs but uses a different suffix.
            strTip = StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29518)+strUser+ StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29624);
            return strTip;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTip(string strUser)
        {
            string strTip;
            strTip = StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29646);
            return  strTip+ strUser;
        }
        /// <summary>
        /// Joins the inner text of all nodes matched by a table XPath with a table separator, then
        /// strips one table string and two regex patterns. SelectNodes returns null when nothing
        /// matches, and the title is then an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTitle(string strUser)
        {
            string strUrl;
            string strPage;
            HtmlDocument doc;
            string strTitle;
            HtmlNodeCollection nodes;
            strUrl = StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(29836) + strUser;
            strPage = GetPageDefaultUTF8(strUrl);
            // These options close tags still open at the end and repair bad nesting, so the XPath
            // still finds nodes in loose markup.
            doc = new HtmlDocument()
            {
                OptionAddDebuggingAttributes = false,
                OptionAutoCloseOnEnd = true,
                OptionFixNestedTags = true,
                OptionReadEncoding = true
            };
            doc.LoadHtml(strPage);
            strTitle = "";
            nodes = doc.DocumentNode.SelectNodes(StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1228));
            if (!object.Equals(nodes, null))
            {
                string strSeparator = StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1246);
                strTitle = string.Join(strSeparator, nodes.Select(node => node.InnerText).ToArray()).Trim();
            }
            strTitle = strTitle.Replace(StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(21472), "");
            strTitle = Regex.Replace(strTitle, StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(2868), "");
            strTitle = Regex.Replace(strTitle, StringTable.DFFEINGGBMICLKBKKKBAPPAEMALEALFAKKIM(1286), "");
            strTitle = strTitle.TrimEnd();
            return strTitle;
        }
    }
}
