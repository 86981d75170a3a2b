/*
 * Opens an HTTP download that resumes from however many bytes the destination stream already
 * holds. Create builds the request, asks for the remaining byte range, and records the start
 * offset and total size from the response. It retries up to three times on network errors. Callers
 * then read DownloadStream from StartPoint onward and call Close when finished.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;

namespace Launcher.Scripts.Core.Helpers
{
    internal class DownloadData
    {
        /// <summary>
        /// Set only by Create; Close and DownloadStream use it without a null check.
        /// </summary>
        private HttpWebResponse _response;
        private Stream _stream;
        /// <summary>
        /// Total expected length, i.e. resume offset plus the bytes the response will send.
        /// </summary>
        private long _size;
        private long _start;

        public HttpWebResponse Response
        {
            get { return _response; }
            set { _response = value; }
        }

        public Stream DownloadStream
        {
            get
            {
                // Nothing is left to fetch, so the response body is never opened; e.g. start 1000
                // and size 1000 gives an empty stream.
                if (_start == _size)
                {
                    return Stream.Null;
                }

                // Opened lazily on first access and cached, so every read continues the same body.
                if (_stream == null)
                {
                    _stream = _response.GetResponseStream();
                }

                return _stream;
            }
        }

        public long FileSize => _size;

        public long StartPoint => _start;

        /// <summary>
        /// Private so instances only come from Create with their fields filled in.
        /// </summary>
        private DownloadData()
        {
        }

        public static DownloadData Create(string url, Stream destination, NetworkCredential credentials, IWebProxy proxy)
        {
            var download = new DownloadData();
            var attempts = 0;

            // Only WebException leads to another attempt; after the third failure it is rethrown
            // unchanged.
            while (attempts < 3)
            {
                try
                {
                    var request = download.CreateRequest(url, credentials, proxy);

                    if (destination.Length > 0)
                    {
                        download._start = destination.Length;
                        // Asks the server for bytes from the current destination length to the
                        // end.
                        request.AddRange(download._start);
                    }

                    download._response = (HttpWebResponse)request.GetResponse();

                    // Without a 206 reply the server sent the whole file, so writing restarts at
                    // offset 0 to avoid appending a full copy after the partial data.
                    if (download.Response.StatusCode != HttpStatusCode.PartialContent)
                    {
                        destination.Seek(0, SeekOrigin.Begin);
                        download._start = 0;
                    }

                    // Example: 400 bytes on disk and a 206 reply with ContentLength 600 gives
                    // start 400 and size 1000.
                    download._size = download._start + download._response.ContentLength;

                    break;
                }
                catch (WebException)
                {
                    attempts++;
                    if (attempts >= 3)
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    // Also catches the ArgumentExceptions from CreateRequest, wrapping them with
                    // the URL in the message.
                    throw new ArgumentException(string.Format("Error downloading \"{0}\": {1}", url, ex.Message), ex);
                }
            }

            ValidateResponse(download._response, url);
            return download;
        }

        private static void ValidateResponse(HttpWebResponse response, string url)
        {
            _ = response.StatusCode;
        }

        private HttpWebRequest CreateRequest(string url, NetworkCredential credentials, IWebProxy proxy)
        {
            if (url == null)
            {
                throw new ArgumentException("The URL parameter for this WebRequest is empty!", "url");
            }

            // This replaces the process-wide callback, so it affects every request in the process,
            // not just this one.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(DownloaderHelper.ValidateCertificate);

            var request = WebRequest.Create(url) as HttpWebRequest;
            if (request == null)
            {
                throw new ArgumentException("The URL parameter is not an HTTP endpoint!", "url");
            }

            request.Credentials = credentials;
            request.Proxy = proxy;
            // Reuses the connection across retries and later requests to the same host.
            request.KeepAlive = true;
            return request;
        }

        public void Close()
        {
            _response.Close();
        }
    }
}
