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
        /// an empty ssids string reach the collector as given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlogGatherBase GetBlogGatherEx(string conn, string sytelo, string url,
             TaskDelegate exFun, TaskDelegate exFun2, BackgroundWorker backgroundWorker, string ssids)
        {
            BlogGatherBase bg = null;
            // sytelo is both the lookup key and the second constructor argument, so each collector
            // receives the key it was chosen by; for example, 'zhihu' builds BlogGatherZhihu with
            // sytelo 'zhihu'.
            switch (sytelo)
            {
                // Every branch passes the seven arguments in the same order, so each listed
                // collector class must offer a constructor with exactly this signature.
                case "cnblog":
                    bg = new BlogGatherCnblogs(conn, sytelo, url, exFun, exFun2, backgroundWorker,ssids);
                    break;
                case "sina":
                    bg = new BlogGatherSina(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "19lou":
                    bg = new BlogGather19Lou(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "baiduNew":
                    bg = new BlogGatherBaiduNew(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "tianya":
                    bg = new BlogGatherTianYa(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "qq":
                    bg = new BlogGatherQQ(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "aiweibo":
                    bg = new BlogGatherAiWeiBo(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "xwenhao":
                    bg = new BlogGatherXwenhao(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "zhihu":
                    bg = new BlogGatherZhihu(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "douban":
                    bg = new BlogGatherDouban(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "hupu":
                    bg = new BlogGatherHupu(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "padd":
                    bg = new BlogGatherPadAdd(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "babytree":
                    bg = new BlogGatherBabyTree(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "ifengNew":
                    bg = new BlogGatherIfengNew(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "jianshu":
                    bg = new BlogGatherJianShu(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "iteye":
                    bg = new BlogGatherIteye(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "lofter":
                    bg = new BlogGatherLofter(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "xici":
                    bg = new BlogGatherCi(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "ithome":
                    bg = new BlogGatherIthome(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "juzi":
                    bg = new BlogGatherJuzi(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                // Only this method maps 'extra'; GetBlogGather sends that key to BlogGatherTest
                // instead.
                case "extra":
                    bg = new BlogGatherExtra(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "weiguan":
                    bg = new BlogGatherQQShuoShuo(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "sinaWeiBo":
                    bg = new BlogGatherSinaWeibo(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "jctime":
                    bg = new BlogGatherJctime(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "chinaSj":
                    bg = new BlogGatherBackSj(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "youdaoNote":
                    bg = new BlogGatheYouDaoNote(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                case "qiushibk":
                    bg = new BlogGatherQiushibb(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
                // Unmatched keys, null included, build BlogGatherTest with the same seven
                // arguments, so a collector for an unknown site still receives the connection,
                // callbacks and worker.
                default:
                    bg = new BlogGatherTest(conn, sytelo, url, exFun, exFun2, backgroundWorker, ssids);
                    break;
            }

            // A new collector is made on each call and nothing is cached, so two calls with the
            // same arguments return separate objects.
            return bg;
        }
    }
}
