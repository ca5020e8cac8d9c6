/*
 * The WebClient that gatherers use to save pictures with their own headers (cookie, user agent).
 */
using System.Net;

namespace BlogGather
{
    public class WebDownload : WebClient
    {
    }
}
