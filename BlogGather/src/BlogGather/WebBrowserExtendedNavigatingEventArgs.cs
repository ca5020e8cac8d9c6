/*
 * Carries a pending browser navigation's address and frame name, and a handler can cancel it
 * through the inherited Cancel flag.
 */
using System.ComponentModel;

namespace BlogGather
{
    public class WebBrowserExtendedNavigatingEventArgs : CancelEventArgs
    {
        private string url;

        public string Url
        {
            get { return this.url; }
        }

        private string frame;

        public string Frame
        {
            get { return this.frame; }
        }

        /// <summary>
        /// The first argument becomes Url and the second Frame, and neither can change afterwards.
        /// </summary>
        public WebBrowserExtendedNavigatingEventArgs(string strUrl, string strFrame)
        {
            this.url = strUrl;
            this.frame = strFrame;
        }
    }
}
