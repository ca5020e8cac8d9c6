/*
 * Supplies the site-specific steps that a blog-gathering base class calls: the scraping rules, the
 * page encoding, the listing pages to queue, the category cut out of page markup, and the storing
 * of each article in the layer-node table. Each rule getter reads one column from the first row
 * that GetListTop1 returns and keeps it in a field, so later calls skip the database. An empty
 * stored value is never cached, so it is read again on every call. GetCate takes its markers from
 * GetCateBegin and GetCateEnd. The save method looks up the article's URL and either updates the
 * matching row or adds a new one.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using BlogGather;
using System.ComponentModel;
using FormDelegate;
using JALVORIA.Model;
using Protection;

namespace BlogGather
{
    /// <summary>
    /// Every rule field starts empty and is filled the first time its getter is called, because the
    /// getters use "empty" to mean "not loaded yet".
    /// </summary>
    class BlogGatherExtra : BlogGatherBase
    {
        /// <summary>
        /// The constructors must set these fields to empty rather than leave them null: null != ""
        /// is true, so a getter would return null without querying.
        /// </summary>
        private String CategoryCss;
        private String UrlFilterRule;
        private String DateCss;
        private String MainContentCss;
        private String MainContentBegin;
        private String MainContentEnd;
        private String UrlCss;
        private String CategoryBegin;
        private String CategoryEnd;

        /// <summary>
        /// The body is empty, so this handler does nothing at this step of the base class's flow.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void CheckLastAdsComment()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetSiteEngName()
        {
            // The site name is taken from the shared string table by index rather than written as
            // a literal.
            return StringTable.Get(7268);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BlogGatherExtra()
        {
            RuntimeInit.Run();
            this.CategoryCss = "";
            this.UrlFilterRule = "";
            this.DateCss = "";
            this.MainContentCss = "";
            this.MainContentBegin = "";
            this.MainContentEnd = "";
            this.UrlCss = "";
            this.CategoryBegin = "";
            this.CategoryEnd = "";
        }

        /// <summary>
        /// All arguments go unchanged to the base constructor, which runs before this body; the
        /// fields are then reset to empty just as in the parameterless form.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BlogGatherExtra(string strWholeDbName, string strSiteName, string strNetService, TaskDelegate logInfoDelegate, TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment)
            : base(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment)
        {
            RuntimeInit.Run();
            this.CategoryCss = "";
            this.UrlFilterRule = "";
            this.DateCss = "";
            this.MainContentCss = "";
            this.MainContentBegin = "";
            this.MainContentEnd = "";
            this.UrlCss = "";
            this.CategoryBegin = "";
            this.CategoryEnd = "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string EscapePattern(string s)
        {
            // Applies a fixed chain of replacements to a marker before it is put into a regular
            // expression. Each Replace works on the output of the one before it, so changing the
            // order can change the result.
            string str = s.Replace(StringTable.Get(3180), StringTable.Get(7280));
            str = str.Replace(StringTable.Get(1896), StringTable.Get(7288));
            str = str.Replace(StringTable.Get(7296), StringTable.Get(7302));
            str = str.Replace(StringTable.Get(7310), StringTable.Get(7316));
            str = str.Replace(StringTable.Get(1570), StringTable.Get(1570));
            str = str.Replace(StringTable.Get(7324), StringTable.Get(7330));
            str = str.Replace(StringTable.Get(382), StringTable.Get(7338));
            str = str.Replace(StringTable.Get(2844), StringTable.Get(7346));
            str = str.Replace(StringTable.Get(2006), StringTable.Get(7354));
            str = str.Replace(StringTable.Get(7362), StringTable.Get(7368));
            str = str.Replace(StringTable.Get(4790), StringTable.Get(7376));
            str = str.Replace(StringTable.Get(7384), StringTable.Get(7390));
            return str;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetCate(string html)
        {
            string str = "";
            string categoryBegin = this.GetCateBegin();
            string categoryEnd = this.GetCateEnd();
            // The pattern is the escaped begin marker, then a middle piece from the string table,
            // then the end marker. When the escaped end marker comes out empty, the end marker as
            // stored is used with one more string-table piece appended; otherwise the escaped end
            // marker is used.
            string pattern = EscapePattern(categoryBegin) + StringTable.Get(1302) + ((EscapePattern(categoryEnd) == "") ? (categoryEnd + StringTable.Get(7324)) : EscapePattern(categoryEnd));
            // RegexOptions.Singleline makes any '.' in the pattern also match newlines, so the two
            // markers may sit on different lines of the markup.
            Match match = Regex.Match(html, pattern, RegexOptions.Singleline);
            // Groups[0] is the whole match, markers included. A failed match gives an empty
            // string, and then the method returns empty.
            string strMatch = match.Groups[0].ToString();
            if (strMatch != "")
            {
                str = strMatch;
                // String.Replace removes every occurrence of a marker, not only the ones at the
                // ends: with begin 'A' and end 'B', a match 'AxAyB' becomes 'xyB' and then 'xy'.
                if (categoryBegin != "")
                {
                    str = str.Replace(categoryBegin, "");
                }
                if (categoryEnd != "")
                {
                    str = str.Replace(categoryEnd, "");
                }
            }
            return str;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string UpdateLayerNodeToSaveFinalPageContent(string url, string content, string tags, DateTime dt, string title)
        {
            string str = "";
            // Rows are selected by a filter made of a string-table prefix, the URL, and a suffix.
            // Each single quote in the URL is doubled, the usual way of putting a quote inside a
            // quoted SQL text literal.
            DataSet list = this.m_bllAU_LayerNode.GetList(this.m_strWholeDbName, StringTable.Get(3186) + url.Replace("'", "''") + StringTable.Get(1024));
            content = content.Replace(StringTable.Get(3224), StringTable.Get(3252));
            content = content.Replace(StringTable.Get(3266), StringTable.Get(3252));
            // Strings.Replace with start 1, count -1 and CompareMethod.Text removes every
            // occurrence whatever its letter case, which String.Replace on .NET Framework cannot
            // do.
            content = Microsoft.VisualBasic.Strings.Replace(content, StringTable.Get(3282), "", 1, -1, Microsoft.VisualBasic.CompareMethod.Text);
            // A matching row means this URL was saved before. Only the first matching row is
            // loaded and updated; any further matches are left as they are.
            if (list.Tables.Count> 0 && list.Tables[0].Rows.Count > 0)
            {
                // The id column is parsed as a base-10 integer and used to load the full model for
                // update.
                int id = Convert.ToInt32(list.Tables[0].Rows[0][StringTable.Get(326)].ToString(), 10);
                AU_LayerNode t = this.m_bllAU_LayerNode.GetModel(this.m_strWholeDbName, id);
                t.AU_UrlContent = content;
                // AU_IsVisit is set to 1 in both branches, so every saved page counts as visited.
                t.AU_IsVisit = 1;
                // The tags go through the same three regex deletions here and in the insert
                // branch; keep the two branches in step.
                string input = Regex.Replace(tags, StringTable.Get(3308), "");
                input = Regex.Replace(input, StringTable.Get(1286), "");
                input = Regex.Replace(input, StringTable.Get(368), "");
                t.AU_ReserveNStr1 = input;
                t.AU_ReserveDateTime1 = dt;
                // The stored title is replaced only when a non-empty title arrives and
                // AU_ReserveInt7 is 1. The insert branch sets that flag when it had to use a GUID
                // as the title, so a real title later overwrites the GUID.
                if ((title != "") && (t.AU_ReserveInt7 == 1))
                {
                    t.AU_UrlTitle = title;
                }
                // For URLs that contain this string-table entry, the title is overwritten in every
                // case, even with an empty title, and without the cleanup and length limit applied
                // on insert.
                if (url.Contains(StringTable.Get(7398)))
                {
                    t.AU_UrlTitle = title;
                }
                this.m_bllAU_LayerNode.Update(this.m_strWholeDbName, t);
                // The caller gets back the title as it was written to the row.
                str = t.AU_UrlTitle;
            }
            else
            {
                int[] numArray = new int[2];
                // getOffset supplies the two values that fill AU_RemoveSameOffset1 and
                // AU_RemoveSameOffset2 below.
                numArray = this.m_bf.getOffset(url);
                AU_LayerNode model = new AU_LayerNode();
                model.AU_ParentLayerNodeID = -1;
                // The new row's id comes from GetMaxId. The parent is set to -1 and the layer to
                // 2.
                model.AU_LayerNodeID = this.m_bllAU_LayerNode.GetMaxId(this.m_strWholeDbName);
                model.AU_UrlLayer = 2;
                model.AU_UrlAddress = url;
                // The title has its markup stripped, goes through three regex deletions, and then
                // loses any characters that are not allowed in paths or file names.
                string str6 = StripHTML2(title);
                title = Regex.Replace(str6, StringTable.Get(1252), "");
                title = Regex.Replace(title, StringTable.Get(1286), "");
                title = Regex.Replace(title, StringTable.Get(368), "");
                title = RemoveFileNameInvalidChar.RemoveFileNameInvalidChars(RemoveFileNameInvalidChar.RemovePathInvalidChars(title));
                // If nothing is left, a GUID with a string-table entry removed becomes the title.
                // AU_ReserveInt7 = 1 records this so that a later update may replace it.
                if (title == "")
                {
                    title = Guid.NewGuid().ToString().Replace(StringTable.Get(1296), "");
                    model.AU_ReserveInt7 = 1;
                }
                // 0x23 is 35, so a 50-character title keeps only its first 35 characters.
                if (title.Length > 0x23)
                {
                    title = title.Substring(0, 0x23);
                }
                model.AU_UrlTitle = title;
                model.AU_UrlContent = content;
                model.AU_IsVisit = 1;
                model.AU_RemoveSameOffset1 = numArray[0];
                model.AU_RemoveSameOffset2 = numArray[1];
                string str2 = Regex.Replace(tags, StringTable.Get(3308), "");
                str2 = Regex.Replace(str2, StringTable.Get(1286), "");
                str2 = Regex.Replace(str2, StringTable.Get(368), "");
                model.AU_ReserveNStr1 = str2;
                model.AU_ReserveDateTime1 = dt;
                // Only the date part of the current time is stored.
                model.AU_LastUpdateDate = DateTime.Now.Date;
                this.m_bllAU_LayerNode.Add(this.m_strWholeDbName, model);
                str = model.AU_UrlTitle;
            }
            return str;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetCateBegin()
        {
            if (this.CategoryBegin != "")
            {
                return this.CategoryBegin;
            }
            // GetListTop1 is called with an empty filter, and only row 0 is read. If no row comes
            // back, the field stays empty and empty is returned.
            DataSet listTop = this.m_bllAU_LayerNode.GetListTop1(this.m_strWholeDbName, "");
            if (listTop.Tables.Count > 0 && listTop.Tables[0].Rows.Count > 0)
            {
                this.CategoryBegin = listTop.Tables[0].Rows[0][StringTable.Get(7418)].ToString();
            }
            return this.CategoryBegin;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetCateEnd()
        {
            // Uses the same caching rule as GetCateBegin: a cached value is returned only when it
            // is non-empty.
            if (this.CategoryEnd != "")
            {
                return this.CategoryEnd;
            }
            DataSet listTop = this.m_bllAU_LayerNode.GetListTop1(this.m_strWholeDbName, "");
            if (listTop.Tables.Count > 0 && listTop.Tables[0].Rows.Count > 0)
            {
                this.CategoryEnd = listTop.Tables[0].Rows[0][StringTable.Get(7452)].ToString();
            }
            return this.CategoryEnd;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetCategoryCss()
        {
            // Gives the stored category selector, cached after the first non-empty read.
            if (this.CategoryCss != "")
            {
                return this.CategoryCss;
            }
            DataSet listTop = this.m_bllAU_LayerNode.GetListTop1(this.m_strWholeDbName, "");
            if (listTop.Tables.Count > 0 && listTop.Tables[0].Rows.Count > 0)
            {
                this.CategoryCss = listTop.Tables[0].Rows[0][StringTable.Get(7484)].ToString();
            }
            return this.CategoryCss;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetDateCss()
        {
            // Gives the stored date selector and follows the same caching rule.
            if (this.DateCss != "")
            {
                return this.DateCss;
            }
            DataSet listTop = this.m_bllAU_LayerNode.GetListTop1(this.m_strWholeDbName, "");
            if (listTop.Tables.Count > 0 && listTop.Tables[0].Rows.Count > 0)
            {
                this.DateCss = listTop.Tables[0].Rows[0][StringTable.Get(7520)].ToString();
            }
            return this.DateCss;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetMainContentCss()
        {
            // Gives the stored main-content selector and follows the same caching rule.
            if (this.MainContentCss != "")
            {
                return this.MainContentCss;
            }
            DataSet listTop = this.m_bllAU_LayerNode.GetListTop1(this.m_strWholeDbName, "");
            if (listTop.Tables.Count > 0 && listTop.Tables[0].Rows.Count > 0)
            {
                this.MainContentCss = listTop.Tables[0].Rows[0][StringTable.Get(7556)].ToString();
            }
            return this.MainContentCss;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetMainContentBegin()
        {
            // Gives the stored main-content begin marker and follows the same caching rule.
            if (this.MainContentBegin != "")
            {
                return this.MainContentBegin;
            }
            DataSet listTop = this.m_bllAU_LayerNode.GetListTop1(this.m_strWholeDbName, "");
            if (listTop.Tables.Count > 0 && listTop.Tables[0].Rows.Count > 0)
            {
                this.MainContentBegin = listTop.Tables[0].Rows[0][StringTable.Get(7586)].ToString();
            }
            return this.MainContentBegin;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetMainContentEnd()
        {
            // Gives the stored main-content end marker and follows the same caching rule.
            if (this.MainContentEnd != "")
            {
                return this.MainContentEnd;
            }
            DataSet listTop = this.m_bllAU_LayerNode.GetListTop1(this.m_strWholeDbName, "");
            if (listTop.Tables.Count > 0 && listTop.Tables[0].Rows.Count > 0)
            {
                this.MainContentEnd = listTop.Tables[0].Rows[0][StringTable.Get(7620)].ToString();
            }
            return this.MainContentEnd;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetUrlFilterRule()
        {
            // Gives the stored URL filter rule and follows the same caching rule.
            if (this.UrlFilterRule != "")
            {
                return this.UrlFilterRule;
            }
            DataSet listTop = this.m_bllAU_LayerNode.GetListTop1(this.m_strWholeDbName, "");
            if (listTop.Tables.Count > 0 && listTop.Tables[0].Rows.Count > 0)
            {
                this.UrlFilterRule = listTop.Tables[0].Rows[0][StringTable.Get(7654)].ToString();
            }
            return this.UrlFilterRule;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override string GetUrlCss()
        {
            // Gives the stored URL selector and follows the same caching rule.
            if (this.UrlCss != "")
            {
                return this.UrlCss;
            }
            DataSet listTop = this.m_bllAU_LayerNode.GetListTop1(this.m_strWholeDbName, "");
            if (listTop.Tables.Count > 0 && listTop.Tables[0].Rows.Count > 0)
            {
                this.UrlCss = listTop.Tables[0].Rows[0][StringTable.Get(7680)].ToString();
            }
            return this.UrlCss;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void GatherInitFirstUrls(int pageIndex)
        {
            // The current index, start index, step and page format string are read from the first
            // settings row. The pages are then queued counting down from the start index.
            int currentPageIndex = 0;
            int startPageIndex = 0;
            int addStep = 0;
            string otherPage = "";
            DataSet listTop = this.m_bllAU_LayerNode.GetListTop1(this.m_strWholeDbName, "");
            if (listTop.Tables.Count > 0 && listTop.Tables[0].Rows.Count > 0)
            {
                // These columns are cast straight to int, so a DBNull or a value of another type
                // throws InvalidCastException.
                currentPageIndex = (int)listTop.Tables[0].Rows[0][StringTable.Get(7712)];
                startPageIndex = (int)listTop.Tables[0].Rows[0][StringTable.Get(7744)];
                addStep = (int)listTop.Tables[0].Rows[0][StringTable.Get(3520)];
                otherPage = listTop.Tables[0].Rows[0][StringTable.Get(3342)].ToString();
            }
            // With a step of zero or less, i would never drop and the loop would never end, so
            // nothing is queued. This also covers the case where no row was found, since addStep
            // then stays 0.
            if (addStep <= 0)
            {
                return;
            }
            // Start 10, current 4 and step 3 queue pages 10, 7 and 4. If start is below current,
            // nothing is queued.
            for (int i = startPageIndex; i >= currentPageIndex; i -= addStep)
            {
                // string.Format puts the index into the {0} slot of the stored format string.
                string url = string.Format(otherPage, i);
                this.m_wd.AddUrlQueue(url, GetReferer(), "");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Encoding GetBlogEncoding()
        {
            // If no row is found, encodingIndex stays 0 and UTF-8 is chosen.
            int encodingIndex = 0;
            DataSet listTop = this.m_bllAU_LayerNode.GetListTop1(this.m_strWholeDbName, "");
            if (listTop.Tables.Count > 0 && listTop.Tables[0].Rows.Count > 0)
            {
                encodingIndex = (int)listTop.Tables[0].Rows[0][StringTable.Get(7776)];
            }
            // Index 0 or 1 gives UTF-8. Any other value selects the encoding named by a
            // string-table entry through Encoding.GetEncoding.
            if ((encodingIndex == 0) || (encodingIndex == 1))
            {
                return Encoding.UTF8;
            }
            return Encoding.GetEncoding(StringTable.Get(3648));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetUrlTip(string id)
        {
            // The id is wrapped between two string-table pieces.
            return (StringTable.Get(7808) + id + StringTable.Get(1470));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetTip(string id)
        {
            // The tip is a string-table prefix followed directly by the id.
            string str = StringTable.Get(7858);
            return (str + id);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetTitle(string title)
        {
            // Always returns empty, whatever title is passed in.
            return "";
        }
    }
}
