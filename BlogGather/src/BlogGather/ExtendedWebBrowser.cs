/*
 * The WebBrowser control the window hands to the gatherers with SetWebBrowser. Before each
 * navigation it raises StartNavigate with the address and target frame; a handler that sets
 * Cancel stops the navigation.
 */
using System;
using System.Windows.Forms;

namespace BlogGather
{
    public class ExtendedWebBrowser : WebBrowser
    {
        public event EventHandler<WebBrowserExtendedNavigatingEventArgs> StartNavigate;

        protected override void OnNavigating(WebBrowserNavigatingEventArgs e)
        {
            base.OnNavigating(e);
            if (StartNavigate != null)
            {
                WebBrowserExtendedNavigatingEventArgs args = new WebBrowserExtendedNavigatingEventArgs(e.Url.ToString(), e.TargetFrameName);
                StartNavigate(this, args);
                e.Cancel = e.Cancel || args.Cancel;
            }
        }
    }
}
