/*
 * Holds one site login: the integer nGtk, a cookie string and a login ID.
 */
namespace BlogGather
{
    public class SiteLoginCookieInfo
    {
        public int nGtk;
        public string strCookie;
        public string strLoginID;
    }
}
