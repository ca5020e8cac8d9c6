/*
 * Holds site-gathering settings and text records as plain data. GatherConfigModel and SiteInfo
 * derive from BaseModel, so their ToString renders JSON. SiteTxtInfo does not derive from
 * BaseModel, so it keeps object's default ToString, which returns the type name.
 */
using System;

namespace Net.Common
{
    [Serializable]
    public class GatherConfigModel : BaseModel
    {
        string _strSiteName;
        public string strSiteName
        {
            get { return _strSiteName; }
            set { _strSiteName = value; }
        }
        string _strMainContent;
        public string strMainContent
        {
            get { return _strMainContent; }
            set { _strMainContent = value; }
        }

    }

    [Serializable]
    public enum SiteEncodeInfo
    {
        /// <summary>
        /// Numbering is implicit after DEFAULT = 0, so UTF8 is 1 and GB2312 is 2.
        /// </summary>
        DEFAULT = 0, UTF8, GB2312
    };


    [Serializable]
    public class SiteInfo : BaseModel
    {
        public string strSiteName;
        public string strPageModel;
        /// <summary>
        /// These three ints share one declaration, and any left unset stay 0.
        /// </summary>
        public int nPageStart, nPageEnd, nPageStep;
        public string strUrlCss;
        public string strUrlRule;
        public string strArcitleCss;
        public string strArcitleBegin;
        public string strArcitleEnd;
        public string strDateCss;
        public string strCateCss;
        public string strCateBegin;
        public string strCateEnd;
        /// <summary>
        /// Starts at DEFAULT, so an encoding that is never set reads as 0.
        /// </summary>
        public SiteEncodeInfo Sei = SiteEncodeInfo.DEFAULT;
    }

    [Serializable]
    public class SiteTxtInfo
    {
        public string strSiteName;
        public string strTitle;
        public string strContent;
        public SiteEncodeInfo Sei = SiteEncodeInfo.DEFAULT;
    }
}
