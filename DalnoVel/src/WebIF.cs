/*
 * Fetches one URL over HTTP when the object is constructed and keeps the reply bytes for the
 * caller to read through properties. Each constructor reads the "PROXY" value from Registry to
 * decide whether to use a proxy, then calls one of two GetWeb overloads. The first sends a GET, or
 * a form POST built from the query string when the URL is over 500 characters. The second builds a
 * multipart/form-data POST carrying form fields and file contents. Both unpack gzip replies, store
 * the body, set the success flag, write the proxy choice back under "PROXY", and on an exception
 * retry once with the proxy on before keeping the error text.
 */
namespace DalnoVel
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;

    /// <summary>
    /// All the network work happens inside the constructor, so each instance holds the result of
    /// exactly one finished request and its properties only read that result.
    /// </summary>
    public class WebIF : IDisposable
    {
        /// <summary>
        /// Raw reply body, sized exactly to the bytes received; stays null if no attempt completed,
        /// and Dispose sets it back to null.
        /// </summary>
        private byte[] _webBytes;
        /// <summary>
        /// Set on the first failure so that each instance retries at most once; the retry's own
        /// catch then finds it true and records the error instead of recursing again.
        /// </summary>
        private bool TryChangeProxy;

        /// <summary>
        /// Becomes true only after a full reply body has been copied into _webBytes; it stays false
        /// when both attempts fail.
        /// </summary>
        private bool _isOK;
        private bool isDisposed;

        /// <summary>
        /// Decodes as UTF-8 whatever charset the server declared, and returns null for a null or
        /// zero-length body, so an empty successful reply looks like a failure here; IsOK tells the
        /// two apart.
        /// </summary>
        public string Webstring
        {

            get
            {
                if ((this._webBytes != null) && (this._webBytes.Length > 0))
                {
                    return Encoding.UTF8.GetString(this._webBytes, 0, this._webBytes.Length);
                }
                return null;
            }


        }

        /// <summary>
        /// Returns the stored array itself rather than a copy; it is null before a success or after
        /// Dispose.
        /// </summary>
        public byte[] WebBytes
        {

            get
            {
                return this._webBytes;
            }


        }

        public bool IsOK
        {

            get
            {
                return this._isOK;
            }


        }

        /// <summary>
        /// Stays empty when either attempt succeeds; holds the full exception text only after the
        /// retry also failed, and becomes null after Dispose.
        /// </summary>
        public string ErrorStr
        {

            get
            {
                return this._errorStr;
            }


        }

        /// <summary>
        /// The caller's proxy flag decides only the first attempt; the retry in the catch block
        /// always passes true.
        /// </summary>
        private void GetWeb(string url, bool proxy)
        {
            string fullUrl = url;
            try
            {
                string postBody = "";
                if (url.Length > 500)
                {
                    int index = url.LastIndexOf("?");
                    if (index > -1)
                    {
                        postBody = url.Substring(index + 1);
                        url = url.Substring(0, index);
                        // "a=1" becomes "&a=1". A URL ending in '?' yields an empty body, so the
                        // request stays a GET to the URL with the '?' removed.
                        if (!postBody.StartsWith("&") && (postBody != ""))
                        {
                            postBody = "&" + postBody;
                        }
                    }
                }
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Accept = @"*/*" ;
                httpWebRequest.UserAgent = @"Mozilla/4.0 (compatible; MSIE 6.0; WINCE PPC CalraRel)" ;
                httpWebRequest.Headers.Add("Accept-Encoding", "gzip");
                httpWebRequest.KeepAlive = true;
                httpWebRequest.AllowAutoRedirect = true;
                if (proxy)
                {
                    httpWebRequest.Proxy = GlobalProxySelection.Select;
                }
                // Sixty seconds, against five minutes for the upload overload.
                httpWebRequest.Timeout = 60000;
                // A non-empty body switches the request to a form POST; ContentLength is set
                // before the request stream is opened and written.
                if (postBody != "")
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(postBody);
                    httpWebRequest.ContentType = @"application/x-www-form-urlencoded" ;
                    httpWebRequest.Method = @"POST" ;
                    httpWebRequest.ContentLength = bytes.Length;
                    Stream requestStream = httpWebRequest.GetRequestStream();
                    requestStream.Write(bytes, 0, bytes.Length);
                    requestStream.Close();
                }
                using (HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    // The header is compared exactly with "gzip", so any other encoding value is
                    // stored as raw bytes.
                    if ((response.Headers["Content-Encoding"] != null) && (response.Headers["Content-Encoding"] == "gzip"))
                    {
                        ICSharpCode.SharpZipLib.GZip.GZipInputStream gzipStream = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(response.GetResponseStream());
                        if (gzipStream != null)
                        {
                            MemoryStream received = new MemoryStream();
                            int size = 0x800;
                            byte[] buffer = new byte[0x800];
                            while (true)
                            {
                                size = gzipStream.Read(buffer, 0, size);
                                if (size <= 0)
                                {
                                    break;
                                }
                                received.Write(buffer, 0, size);
                            }
                            // Copies the MemoryStream contents into an array of exactly the
                            // received length, starting from position zero.
                            this._webBytes = new byte[received.Length];
                            received.Position = 0L;
                            received.Read(this._webBytes, 0, this._webBytes.Length);
                            received.Close();
                            this._isOK = true;
                        }
                        gzipStream.Close();
                    }
                    else
                    {
                        using (Stream stream = response.GetResponseStream())
                        {
                            using (MemoryStream received = new MemoryStream())
                            {
                                byte[] buffer = new byte[0x800];
                                int sourceBytes = 0;
                                do
                                {
                                    sourceBytes = stream.Read(buffer, 0, 0x800);
                                    if (sourceBytes > 0)
                                    {
                                        received.Write(buffer, 0, sourceBytes);
                                    }
                                }
                                while (sourceBytes != 0);
                                this._webBytes = new byte[received.Length];
                                received.Position = 0L;
                                received.Read(this._webBytes, 0, this._webBytes.Length);
                                received.Close();
                                this._isOK = true;
                            }
                            stream.Close();
                        }
                    }
                    response.Close();
                }
                httpWebRequest.Abort();
                httpWebRequest = null;
                // Runs only after a reply was read, so the next constructor starts with the
                // setting that just worked.
                if (proxy)
                {
                    Registry.WriteValue("PROXY", "1");
                }
                else
                {
                    Registry.WriteValue("PROXY", "");
                }
                new Log().LogToFile(url);
            }
            catch (Exception exception)
            {
                new Log().LogToFile(exception.Message);
                if (!this.TryChangeProxy)
                {
                    this.TryChangeProxy = true;
                    // Uses fullUrl, the unsplit original, so the retry repeats the long-URL split
                    // from scratch.
                    this.GetWeb(fullUrl, true);
                }
                else
                {
                    this._errorStr = exception.ToString();
                }
            }
        }

        private string _errorStr = "";

        /// <summary>
        /// Picks the proxy only when the stored value is exactly "1"; any other value means no
        /// proxy.
        /// </summary>
        public WebIF(string url)
        {
            bool proxy = (Registry.ReadValue("PROXY") == "1");
            this.GetWeb(url, proxy);
        }

        public WebIF(string url, string postParam, string[] files)
        {
            bool proxy = (Registry.ReadValue("PROXY") == "1");
            this.GetWeb(url, postParam, files, proxy);
        }

        /// <summary>
        /// The whole body is assembled in memory first because its length must be known before the
        /// request stream opens.
        /// </summary>
        private void GetWeb(string url, string postParam, string[] files, bool proxy)
        {
            try
            {
                string dashes = "--";
                string newLine = "\r\n";
                // The boundary is the current clock tick count in hexadecimal, placed after ten
                // dashes.
                string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
                Stream body = new MemoryStream();
                string boundaryLine = dashes + boundary + newLine;
                // Written before every part, so the body begins with CRLF, then "--", the boundary
                // and CRLF.
                byte[] separator = Encoding.ASCII.GetBytes(newLine + boundaryLine);
                string fieldFormat = "Content-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";
                string fileHeaderFormat = "Content-Disposition: form-data; name=\"{0}\";filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n";
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.ContentType = ("multipart/form-data; boundary=" + boundary);
                request.Headers.Add("Accept-Encoding", "gzip");
                request.Accept = @"*/*" ;
                request.UserAgent = @"Mozilla/4.0 (compatible; MSIE 6.0; WINCE PPC CalraRel)" ;
                request.Method = @"POST" ;
                request.KeepAlive = true;
                request.AllowAutoRedirect = true;
                if (proxy)
                {
                    request.Proxy = GlobalProxySelection.Select;
                }
                // With write buffering off, the request needs its ContentLength set before
                // GetRequestStream, which is why it is computed from the finished body.
                request.AllowWriteStreamBuffering = false;
                request.Timeout = 300000;
                request.Credentials = CredentialCache.DefaultCredentials;
                // Fields are parsed only if postParam contains '&'. In "x=1&y=a%20b", x gets "1"
                // and y gets "a b". A lone "a=1" adds nothing, and "a=b=c" is skipped because it
                // splits into three pieces.
                if (postParam.IndexOf('&') != -1)
                {
                    string[] pairs = postParam.Split(new char[] { '&' });
                    if (pairs.Length > 1)
                    {
                        foreach (string pair in pairs)
                        {
                            if (pair.IndexOf('=') != -1)
                            {
                                string[] keyValue = pair.Split(new char[] { '=' });
                                if (keyValue.Length == 2)
                                {
                                    body.Write(separator, 0, separator.Length);
                                    // Only the value is unescaped; the key is written as given.
                                    string field = string.Format(fieldFormat, keyValue[0], Uri.UnescapeDataString(keyValue[1]));
                                    byte[] bytes = Encoding.UTF8.GetBytes(field);
                                    body.Write(bytes, 0, bytes.Length);
                                }
                            }
                        }
                    }
                }
                // Files become parts named file0, file1 and so on, each carrying the path exactly
                // as passed as its filename, and are copied in 2048-byte chunks.
                for (int i = 0; i < files.Length; i++)
                {
                    body.Write(separator, 0, separator.Length);
                    string fileHeader = string.Format(fileHeaderFormat, "file" + i, files[i]);
                    byte[] fileHeaderBytes = Encoding.UTF8.GetBytes(fileHeader);
                    body.Write(fileHeaderBytes, 0, fileHeaderBytes.Length);
                    FileStream fileStream = new FileStream(files[i], FileMode.Open, FileAccess.Read);
                    byte[] fileBuffer = new byte[0x800];
                    int read = 0;
                    while ((read = fileStream.Read(fileBuffer, 0, fileBuffer.Length)) != 0)
                    {
                        body.Write(fileBuffer, 0, read);
                    }
                    fileStream.Close();
                }
                // The closing delimiter follows the last part: CRLF, "--", the boundary, "--", CRLF.
                byte[] closing = Encoding.ASCII.GetBytes(newLine + dashes + boundary + dashes + newLine);
                // The closing delimiter is counted here because it is written after the body.
                request.ContentLength = body.Length + closing.Length;
                Stream requestStream = request.GetRequestStream();
                body.Position = 0L;
                byte[] bodyBytes = new byte[body.Length];
                body.Read(bodyBytes, 0, bodyBytes.Length);
                body.Close();
                requestStream.Write(bodyBytes, 0, bodyBytes.Length);
                requestStream.Write(closing, 0, closing.Length);
                requestStream.Close();
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // A gzip answer is unpacked; any other is read as received.
                    Stream responseStream = response.GetResponseStream();
                    if ((response.Headers["Content-Encoding"] != null) && (response.Headers["Content-Encoding"] == "gzip"))
                    {
                        responseStream = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(responseStream);
                    }
                    // The check is reached with either the raw stream or its gzip wrapper, and
                    // both are read the same way.
                    if (responseStream != null)
                    {
                        MemoryStream received = new MemoryStream();
                        int size = 0x800;
                        byte[] buffer = new byte[0x800];
                        while (true)
                        {
                            size = responseStream.Read(buffer, 0, size);
                            if (size <= 0)
                            {
                                break;
                            }
                            received.Write(buffer, 0, size);
                        }
                        this._webBytes = new byte[received.Length];
                        received.Position = 0L;
                        received.Read(this._webBytes, 0, this._webBytes.Length);
                        received.Close();
                        this._isOK = true;
                    }
                    responseStream.Close();
                    response.Close();
                }
                request.Abort();
                request = null;
                // As in the other overload, the proxy choice that just worked is written back
                // under "PROXY".
                if (proxy)
                {
                    Registry.WriteValue("PROXY", "1");
                }
                else
                {
                    Registry.WriteValue("PROXY", "");
                }
                new Log().LogToFile(url);
            }
            catch (Exception exception)
            {
                new Log().LogToFile(exception.Message);
                // Retries the same fields and files once with the proxy on; the body is rebuilt
                // from scratch, with a new boundary.
                if (!this.TryChangeProxy)
                {
                    this.TryChangeProxy = true;
                    this.GetWeb(url, postParam, files, true);
                }
                else
                {
                    this._errorStr = exception.ToString();
                }
            }
        }

        /// <summary>
        /// Passes false so that only the disposed flag is set during finalization.
        /// </summary>
        ~WebIF()
        {
            Dispose(false);
        }

        protected void Dispose(bool disposing)
        {
            isDisposed = true;
        }

        /// <summary>
        /// Clears the stored reply and error text, so WebBytes and ErrorStr return null afterwards,
        /// and stops the finalizer from running.
        /// </summary>
        public void Dispose()
        {
            _webBytes = null;
            _errorStr = null;

            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

    }
}
