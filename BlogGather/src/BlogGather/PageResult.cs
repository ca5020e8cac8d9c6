namespace BlogGather
{
    /// <summary>
    /// 页面采集的结果数据
    /// </summary>
    public class PageResult
    {
        /// <summary>
        /// 页面的源码
        /// </summary>
        public string strPageContent;
        /// <summary>
        /// 当前采集的页面地址
        /// </summary>
        public string strVisitUrl;
        /// <summary>
        /// 当前采集到的文章发布时间
        /// </summary>
        public string strDate;
    }
}
