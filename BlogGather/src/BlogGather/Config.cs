/*
 * Settings read from the program's settings file (appSettings): strCnBlogsUrl, the address the
 * cnblogs gatherer puts before a blog name, and bIsAutoParseJs, whether saved articles get their
 * script tags commented out.
 */
using System.Configuration;

namespace BlogGather
{
    public class Config
    {
        public static Config setting = new Config();
        public string strCnBlogsUrl = ConfigurationManager.AppSettings["strCnBlogsUrl"];
        public bool bIsAutoParseJs;

        public Config()
        {
            bool.TryParse(ConfigurationManager.AppSettings["bIsAutoParseJs"], out bIsAutoParseJs);
        }
    }
}
