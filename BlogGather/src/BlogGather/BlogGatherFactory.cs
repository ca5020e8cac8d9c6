/*
 * Maps a site key string to a new collector object derived from BlogGatherBase, in two parallel
 * forms. GetBlogGather builds the collector with its parameterless constructor. GetBlogGatherEx
 * passes a connection string, the key itself, a start address, two TaskDelegate callbacks, a
 * BackgroundWorker and an id string unchanged to the chosen constructor. The two methods share no
 * state, so one factory instance can serve any number of requests, and each call returns a fresh
 * object. Keys must match exactly; any other key, including null, yields BlogGatherTest.
 */
using System.Windows.Forms;
using System.ComponentModel;
using FormDelegate;
using System.Runtime.CompilerServices;

namespace BlogGather
{
    /// <summary>
    /// Holds no fields. The two methods keep separate but mostly matching key tables, so a site
    /// added to one must also be added to the other before both can reach it.
    /// </summary>
    public class BlogGatherFactory
    {
        /// <summary>
        /// NoInlining keeps the JIT from inlining this method into its callers, so it always runs
        /// in its own stack frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlogGatherBase GetBlogGather(string strategyID)
        {
            // One branch below always assigns this, including the default branch, so the method
            // never returns null.
            BlogGatherBase bg = null;
            // A C# string switch compares with ordinal, case-sensitive equality: 'Sina' or 'sina '
            // does not match 'sina' and falls through to default, and a null key also reaches
            // default.
            switch (strategyID)
            {
                case "cnblog":
                    bg = new BlogGatherCnblogs();
                    break;
                case "sina":
                    bg = new BlogGatherSina();
                    break;
                case "19lou":
                    bg = new BlogGather19Lou();
                    break;
                case "baiduNew":
                    bg = new BlogGatherBaiduNew();
                    break;
                case "tianya":
                    bg = new BlogGatherTianYa();
                    break;
                case "qq":
                    bg = new BlogGatherQQ();
                    break;
                case "aiweibo":
                    bg = new BlogGatherAiWeiBo();
                    break;
                case "xwenhao":
                    bg = new BlogGatherXwenhao();
                    break;
                case "zhihu":
                    bg = new BlogGatherZhihu();
                    break;
                case "douban":
                    bg = new BlogGatherDouban();
                    break;
                case "hupu":
                    bg = new BlogGatherHupu();
                    break;
                case "padd":
                    bg = new BlogGatherPadAdd();
                    break;
                case "babytree":
                    bg = new BlogGatherBabyTree();
                    break;
                case "ifengNew":
                    bg = new BlogGatherIfengNew();
                    break;
                case "jianshu":
                    bg = new BlogGatherJianShu();
                    break;
                case "iteye":
                    bg = new BlogGatherIteye();
                    break;
                case "lofter":
                    bg = new BlogGatherLofter();
                    break;
                case "xici":
                    bg = new BlogGatherCi();
                    break;
                case "ithome":
                    bg = new BlogGatherIthome();
                    break;
                case "juzi":
                    bg = new BlogGatherJuzi();
                    break;
                // Several keys name a site differently from the class they pick, as here and for
                // 'xici', 'chinaSj' and 'qiushibk'; these case labels alone fix the mapping.
                case "weiguan":
                    bg = new BlogGatherQQShuoShuo();
                    break;
                case "sinaWeiBo":
                    bg = new BlogGatherSinaWeibo();
                    break;
                case "jctime":
                    bg = new BlogGatherJctime();
                    break;
                case "chinaSj":
                    bg = new BlogGatherBackSj();
                    break;
                case "youdaoNote":
                    bg = new BlogGatheYouDaoNote();
                    break;
                case "qiushibk":
                    bg = new BlogGatherQiushibb();
                    break;
                // Any key not listed here, such as 'extra', which only GetBlogGatherEx knows,
                // produces BlogGatherTest through its parameterless constructor.
                default:
                    bg = new BlogGatherTest();
                    break;
            }
            // Returns a new instance on each call; the factory keeps no reference to it.
            return bg;
        }


        /// <summary>
        /// Same lookup as GetBlogGather, but the chosen class is built with the full setup
        /// arguments. None of them is checked or changed here, so null callbacks, a null worker or
        /// an empty strAdsComment string reach the collector as given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlogGatherBase GetBlogGatherEx(string strWholeDbName, string strSiteName, string strNetService,
             TaskDelegate logInfoDelegate, TaskDelegate tdReport, BackgroundWorker backgroundWorker, string strAdsComment)
        {
            BlogGatherBase bg = null;
            // strSiteName is both the lookup key and the second constructor argument, so each collector
            // receives the key it was chosen by; for example, 'zhihu' builds BlogGatherZhihu with
            // strSiteName 'zhihu'.
            switch (strSiteName)
            {
                // Every branch passes the seven arguments in the same order, so each listed
                // collector class must offer a constructor with exactly this signature.
                case "cnblog":
                    bg = new BlogGatherCnblogs(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker,strAdsComment);
                    break;
                case "sina":
                    bg = new BlogGatherSina(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "19lou":
                    bg = new BlogGather19Lou(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "baiduNew":
                    bg = new BlogGatherBaiduNew(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "tianya":
                    bg = new BlogGatherTianYa(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "qq":
                    bg = new BlogGatherQQ(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "aiweibo":
                    bg = new BlogGatherAiWeiBo(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "xwenhao":
                    bg = new BlogGatherXwenhao(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "zhihu":
                    bg = new BlogGatherZhihu(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "douban":
                    bg = new BlogGatherDouban(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "hupu":
                    bg = new BlogGatherHupu(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "padd":
                    bg = new BlogGatherPadAdd(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "babytree":
                    bg = new BlogGatherBabyTree(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "ifengNew":
                    bg = new BlogGatherIfengNew(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "jianshu":
                    bg = new BlogGatherJianShu(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "iteye":
                    bg = new BlogGatherIteye(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "lofter":
                    bg = new BlogGatherLofter(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "xici":
                    bg = new BlogGatherCi(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "ithome":
                    bg = new BlogGatherIthome(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "juzi":
                    bg = new BlogGatherJuzi(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                // Only this method maps 'extra'; GetBlogGather sends that key to BlogGatherTest
                // instead.
                case "extra":
                    bg = new BlogGatherExtra(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "weiguan":
                    bg = new BlogGatherQQShuoShuo(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "sinaWeiBo":
                    bg = new BlogGatherSinaWeibo(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "jctime":
                    bg = new BlogGatherJctime(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "chinaSj":
                    bg = new BlogGatherBackSj(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "youdaoNote":
                    bg = new BlogGatheYouDaoNote(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                case "qiushibk":
                    bg = new BlogGatherQiushibb(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
                // Unmatched keys, null included, build BlogGatherTest with the same seven
                // arguments, so a collector for an unknown site still receives the connection,
                // callbacks and worker.
                default:
                    bg = new BlogGatherTest(strWholeDbName, strSiteName, strNetService, logInfoDelegate, tdReport, backgroundWorker, strAdsComment);
                    break;
            }

            // A new collector is made on each call and nothing is cached, so two calls with the
            // same arguments return separate objects.
            return bg;
        }
    }
}
