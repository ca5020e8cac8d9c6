/*
 * Carries the details of one message reply as five settable string properties.
 */
namespace BlogGather
{
    public class MsgReplyParas
    {
        public string Content { set; get; }
        public string ReplyName { set; get; }
        public string ReplyNum { set; get; }
        public string ReplyQQ { set; get; }
        public string ReplyTime { set; get; }
    }
}
