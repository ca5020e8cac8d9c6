/*
 * Bundles values into a DelegatePara object and keeps a callback, set directly or through the
 * constructor, that takes such an object.
 */
namespace FormDelegate {
    public class DelegatePara {
        public int nIsAdsComment;
        public string strLog;
        public string strTitle;
        public string strCate;
        public string strContent;
    }

    public delegate void ccTaskDelegate(DelegatePara dp);

    public class TaskDelegate {
        public ccTaskDelegate Refresh { get; set; }

        public TaskDelegate() {}

        public TaskDelegate(ccTaskDelegate refreshDele) {
            // Refresh is still null here, so this simply stores refreshDele; passing null leaves
            // Refresh null.
            Refresh += refreshDele;
        }
    };
}
