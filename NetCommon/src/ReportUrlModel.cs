/*
 * Holds a URL together with a user name and a site. Through BaseModel, its ToString renders all
 * three properties as JSON.
 */
using System;

namespace Net.Common
{
    [Serializable]
    public class ReportUrlModel : BaseModel
    {
        /// <summary>
        /// Backing strings start null, and Json.NET writes them as JSON null by default.
        /// </summary>
        string _strUrl;
        public string strUrl
        {
            get { return _strUrl; }
            set { _strUrl = value; }
        }
        string _strUserName;
        public string strUserName
        {
            get { return _strUserName; }
            set { _strUserName = value; }
        }
        string _strSite;
        public string strSite
        {
            get { return _strSite; }
            set { _strSite = value; }
        }
    }
}
