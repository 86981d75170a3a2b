using System;
using System.Net;
using System.Net.NetworkInformation;

namespace Launcher.Core
{
    /// <summary>
    /// Tells whether the network and the update service can be reached before the background
    /// updater starts a check.
    /// </summary>
    public class NetworkChecker
    {
        /// <summary>
        /// Milliseconds the update service has to answer.
        /// </summary>
        private const int Timeout = 10000;

        /// <summary>
        /// True when a network interface is up; a service on this machine needs none.
        /// </summary>
        public bool IsNetworkAvailable(string remoteUrl)
        {
            if (Uri.TryCreate(remoteUrl, UriKind.Absolute, out Uri uri) && uri.IsLoopback)
            {
                return true;
            }
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// True when the service answers a HEAD request of the url with a success status.
        /// </summary>
        public bool IsRemoteServiceAvailable(string url, IWebProxy proxy, NetworkCredential credentials)
        {
            try
            {
                HttpWebRequest request = DownloaderHelper.CreateRequest(url, proxy, credentials);
                request.Method = "HEAD";
                request.Timeout = Timeout;
                using (HttpWebResponse response = DownloaderHelper.GetResponse(request))
                {
                    return (int) response.StatusCode < 300;
                }
            }
            catch (WebException)
            {
                return false;
            }
        }
    }
}
