/*
 * A mutable holder for one gathered post, where every property simply stores what a caller
 * assigns, with no validation, parsing or conversion.
 */
using System.Collections.Generic;

namespace BlogGather
{
    public class MsgParas
    {
        private string _content;

        public string content
        {
            get { return this._content; }
            set { this._content = value; }
        }

        /// <summary>
        /// Kept as a string, so any time format passes through unchecked and must be parsed before
        /// comparing or ordering.
        /// </summary>
        private string _createTime;

        public string createTime
        {
            get { return this._createTime; }
            set { this._createTime = value; }
        }

        /// <summary>
        /// Defaults to 0 when never set, and the class itself gives no meaning to any value.
        /// </summary>
        private int _error;

        public int Error
        {
            get { return this._error; }
            set { this._error = value; }
        }

        private string _qqNetName;

        public string QQNetName
        {
            get { return this._qqNetName; }
            set { this._qqNetName = value; }
        }

        private string _qqNick;

        public string QQNick
        {
            get { return this._qqNick; }
            set { this._qqNick = value; }
        }

        /// <summary>
        /// Held as a string, so any numeric use requires parsing by the consumer.
        /// </summary>
        private string _replies;

        public string replies
        {
            get { return this._replies; }
            set { this._replies = value; }
        }

        /// <summary>
        /// The rt_ properties are independent strings that stay null unless a caller sets them.
        /// </summary>
        private string _rtContent;

        public string rt_content
        {
            get { return this._rtContent; }
            set { this._rtContent = value; }
        }

        private string _rtCreateTime;

        public string rt_createTime
        {
            get { return this._rtCreateTime; }
            set { this._rtCreateTime = value; }
        }

        private string _rtTid;

        public string rt_tid
        {
            get { return this._rtTid; }
            set { this._rtTid = value; }
        }

        private string _rtUin;

        public string rt_uin
        {
            get { return this._rtUin; }
            set { this._rtUin = value; }
        }

        private string _rtUinName;

        public string rt_uinname
        {
            get { return this._rtUinName; }
            set { this._rtUinName = value; }
        }

        private string _topicId;

        public string TopicId
        {
            get { return this._topicId; }
            set { this._topicId = value; }
        }

        /// <summary>
        /// Both list fields start null, since neither has an initializer and the constructor sets
        /// nothing, so a caller must assign a list before adding links.
        /// </summary>
        private List<string> _url1;

        public List<string> url1
        {
            get { return this._url1; }
            set { this._url1 = value; }
        }

        private List<string> _url2;

        public List<string> url2
        {
            get { return this._url2; }
            set { this._url2 = value; }
        }

        public MsgParas()
        {
        }
    }

}
