/*
 * Turns a link found on a page into an absolute http or https address, using the page address as
 * the base. Empty input yields the base. Links that are not absolute http or https links are resolved
 * against the base. An address that still has another scheme, or any exception, yields null.
 */
using System;
using System.Linq;

namespace BlogGather
{
    public static class UrlExtensions
    {
        private static readonly string HTTP_SCHEME = Uri.UriSchemeHttp + "://";
        private static readonly string HTTPS_SCHEME = Uri.UriSchemeHttps + "://";

        public static string NormalizeUrl(this string absoluteUri, string baseUri)
        {
            try
            {
                if (string.IsNullOrEmpty(absoluteUri))
                {
                    return baseUri;
                }

                if (absoluteUri.IndexOf(@".*") != -1 || absoluteUri.StartsWith(@"/") ||
                    (!absoluteUri.StartsWith(HTTP_SCHEME, StringComparison.OrdinalIgnoreCase) &&
                    !absoluteUri.StartsWith(HTTPS_SCHEME, StringComparison.OrdinalIgnoreCase)))
                {
                    absoluteUri = new Uri(new Uri(baseUri), absoluteUri).AbsoluteUri;
                }
                if (Uri.IsWellFormedUriString(absoluteUri, UriKind.Relative))
                {
                    if (string.IsNullOrEmpty(baseUri))
                    {
                        Uri baseUri2 = new Uri(baseUri, UriKind.Absolute);
                        return new Uri(baseUri2, absoluteUri).ToString();

                    }
                    return new Uri(absoluteUri, UriKind.Relative).ToString();
                }
                else if (Uri.IsWellFormedUriString(absoluteUri, UriKind.Absolute))
                {
                    Uri baseUri1 = new Uri(baseUri);
                    Uri absoluteUri1 = new Uri(absoluteUri);

                    bool schemeEquals = false;

                    //http:/ https://
                    if (Uri.UriSchemeHttps.Contains(Uri.UriSchemeHttp))
                    {
                        schemeEquals = string.Compare(Uri.UriSchemeHttp, absoluteUri1.Scheme, StringComparison.OrdinalIgnoreCase) == 0
                        || string.Compare(Uri.UriSchemeHttps, absoluteUri1.Scheme, StringComparison.OrdinalIgnoreCase) == 0;
                    }
                    else
                    {
                        schemeEquals = string.Compare(baseUri1.Scheme, absoluteUri1.Scheme, StringComparison.OrdinalIgnoreCase) == 0;
                    }

                    if (schemeEquals)
                    {
                        // Uri.ToString returns the unescaped form of the address.
                        return new Uri(absoluteUri, UriKind.Absolute).ToString();
                    }
                }

                return null;
            }
            catch
            {
                // Any failure, such as an empty or malformed base, returns null instead of
                // throwing.
                return null;
            }
        }
    }
}
