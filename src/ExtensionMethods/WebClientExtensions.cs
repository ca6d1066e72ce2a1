using System;
using System.Net;

namespace dlytmusic.ExtensionMethods
{
    public static class WebClientExtensions
    {
        // Starts the download without waiting for it: the page reaches the client's
        // DownloadDataCompleted handlers.
        public static void DownloadDataWithEvents(this WebClient wc, string url)
        {
            wc.DownloadDataAsync(new Uri(url));
        }
    }
}
