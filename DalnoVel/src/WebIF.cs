namespace DalnoVel
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;

    /// <summary>
    /// Performs the whole request inside the constructor; callers read WebBytes, Webstring, IsOK
    /// and ErrorStr afterwards. A failed attempt is retried once through the system proxy.
    /// </summary>
    public class WebIF : IDisposable
    {
        private byte[] _webBytes;
        private bool TryChangeProxy;

        private bool _isOK;
        private bool isDisposed;

        public string Webstring
        {

            get
            {
                // Returns null when nothing was received, or when the body was empty; otherwise it
                // decodes the bytes as UTF-8.
                if ((this._webBytes != null) && (this._webBytes.Length > 0))
                {
                    return Encoding.UTF8.GetString(this._webBytes, 0, this._webBytes.Length);
                }
                return null;
            }


        }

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

        public string ErrorStr
        {

            get
            {
                return this._errorStr;
            }


        }

        private void GetWeb(string url, bool proxy)
        {
            string fullUrl = url;
            try
            {
                string str = "";
                // URLs over 500 characters send their query as a POST body instead. For example, a
                // 600-character URL ending in "?a=1&b=2" is posted to the part before "?" with the
                // body "&a=1&b=2".
                if (url.Length > 500)
                {
                    int index = url.LastIndexOf("?");
                    if (index > -1)
                    {
                        str = url.Substring(index + 1);
                        url = url.Substring(0, index);
                        // The body always starts with "&" unless it is empty, so "a=1" is sent as
                        // "&a=1".
                        if (!str.StartsWith("&") && (str != ""))
                        {
                            str = "&" + str;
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
                // 60 seconds; uploads get 300 seconds because they carry file contents.
                httpWebRequest.Timeout = 60000;
                // A non-empty body switches the request to a form POST; otherwise it stays a plain
                // GET.
                if (str != "")
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(str);
                    httpWebRequest.ContentType = @"application/x-www-form-urlencoded" ;
                    httpWebRequest.Method = @"POST" ;
                    httpWebRequest.ContentLength = bytes.Length;
                    Stream requestStream = httpWebRequest.GetRequestStream();
                    requestStream.Write(bytes, 0, bytes.Length);
                    requestStream.Close();
                }
                using (HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    // Only the exact value "gzip" is unpacked; any other encoding is stored as
                    // received.
                    if ((response.Headers["Content-Encoding"] != null) && (response.Headers["Content-Encoding"] == "gzip"))
                    {
                        ICSharpCode.SharpZipLib.GZip.GZipInputStream stream2 = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(response.GetResponseStream());
                        if (stream2 != null)
                        {
                            MemoryStream stream3 = new MemoryStream();
                            int size = 0x800;
                            byte[] buffer = new byte[0x800];
                            while (true)
                            {
                                size = stream2.Read(buffer, 0, size);
                                // Read returning zero or less means the decompressed stream has
                                // ended.
                                if (size <= 0)
                                {
                                    break;
                                }
                                stream3.Write(buffer, 0, size);
                            }
                            this._webBytes = new byte[stream3.Length];
                            stream3.Position = 0L;
                            stream3.Read(this._webBytes, 0, this._webBytes.Length);
                            stream3.Close();
                            this._isOK = true;
                        }
                        stream2.Close();
                    }
                    else
                    {
                        using (Stream stream = response.GetResponseStream())
                        {
                            using (MemoryStream stream3 = new MemoryStream())
                            {
                                byte[] buffer2 = new byte[0x800];
                                int num2 = 0;
                                int sourceBytes = 0;
                                do
                                {
                                    sourceBytes = stream.Read(buffer2, 0, 0x800);
                                    if (sourceBytes > 0)
                                    {
                                        stream3.Write(buffer2, 0, sourceBytes);
                                    }
                                    num2 += sourceBytes;
                                }
                                while (sourceBytes != 0);
                                this._webBytes = new byte[stream3.Length];
                                stream3.Position = 0L;
                                stream3.Read(this._webBytes, 0, this._webBytes.Length);
                                stream3.Close();
                                this._isOK = true;
                            }
                            stream.Close();
                        }
                    }
                    response.Close();
                }
                httpWebRequest.Abort();
                httpWebRequest = null;
                // This is reached only after a successful response, so the stored flag records
                // whether the working attempt used the proxy. Later instances then start with that
                // choice.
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
                // TryChangeProxy is never reset, so each instance retries at most once. Only the
                // second failure fills ErrorStr.
                if (!this.TryChangeProxy)
                {
                    this.TryChangeProxy = true;
                    this.GetWeb(fullUrl, true);
                }
                else
                {
                    // The full exception text, including the stack trace, is kept. ErrorStr stays
                    // empty if either attempt succeeded.
                    this._errorStr = exception.ToString();
                }
            }
        }

        private string _errorStr = "";

        public WebIF(string url)
        {
            // The stored value "1" means the last successful request went through the proxy;
            // anything else means it was direct.
            bool proxy = (Registry.ReadValue("PROXY") == "1");
            this.GetWeb(url, proxy);
        }

        public WebIF(string url, string postParam, string[] files)
        {
            bool proxy = (Registry.ReadValue("PROXY") == "1");
            this.GetWeb(url, postParam, files, proxy);
        }

        private void GetWeb(string url, string postParam, string[] files, bool proxy)
        {
            try
            {
                string str = "--";
                string str2 = "\r\n";
                // The boundary comes from the current tick count in hex, so it changes with every
                // request.
                string str3 = "----------" + DateTime.Now.Ticks.ToString("x");
                Stream stream = new MemoryStream();
                string str4 = str + str3 + str2;
                // This separator goes before every part: CRLF, "--", the boundary, then CRLF.
                byte[] buffer = Encoding.ASCII.GetBytes(str2 + str4);
                string format = "Content-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";
                string s = "Content-Disposition: form-data; name=\"{0}\";filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n";
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.ContentType = ("multipart/form-data; boundary=" + str3);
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
                // With write buffering off, ContentLength must be known before GetRequestStream.
                // That is why the whole body is built in memory first.
                request.AllowWriteStreamBuffering = false;
                request.Timeout = 300000;
                request.Credentials = CredentialCache.DefaultCredentials;
                // Fields are sent only when postParam contains "&" and splits into more than one
                // piece. A single pair with no "&" yields no fields.
                if (postParam.IndexOf('&') != -1)
                {
                    string[] strArray = postParam.Split(new char[] { '&' });
                    if (strArray.Length > 1)
                    {
                        foreach (string str6 in strArray)
                        {
                            if (str6.IndexOf('=') != -1)
                            {
                                string[] strArray2 = str6.Split(new char[] { '=' });
                                // Pieces without exactly one "=" are skipped. Values are unescaped
                                // before being written as UTF-8.
                                if (strArray2.Length == 2)
                                {
                                    stream.Write(buffer, 0, buffer.Length);
                                    string str7 = string.Format(format, strArray2[0], Uri.UnescapeDataString(strArray2[1]));
                                    byte[] bytes = Encoding.UTF8.GetBytes(str7);
                                    stream.Write(bytes, 0, bytes.Length);
                                }
                            }
                        }
                    }
                }
                for (int i = 0; i < files.Length; i++)
                {
                    stream.Write(buffer, 0, buffer.Length);
                    // File parts are named file0, file1, and so on in array order, and the
                    // filename is the path exactly as passed.
                    string str8 = string.Format(s, "file" + i, files[i]);
                    byte[] buffer3 = Encoding.UTF8.GetBytes(str8);
                    stream.Write(buffer3, 0, buffer3.Length);
                    FileStream stream2 = new FileStream(files[i], FileMode.Open, FileAccess.Read);
                    byte[] buffer4 = new byte[0x800];
                    int num3 = 0;
                    while ((num3 = stream2.Read(buffer4, 0, buffer4.Length)) != 0)
                    {
                        stream.Write(buffer4, 0, num3);
                    }
                    stream2.Close();
                }
                // The closing delimiter follows the last part: CRLF, "--", the boundary, "--", CRLF.
                byte[] buffer5 = Encoding.ASCII.GetBytes(str2 + str + str3 + str + str2);
                // The length is the body built so far plus the closing separator, which matches
                // the two writes below.
                request.ContentLength = stream.Length + buffer5.Length;
                Stream requestStream = request.GetRequestStream();
                stream.Position = 0L;
                byte[] buffer6 = new byte[stream.Length];
                stream.Read(buffer6, 0, buffer6.Length);
                stream.Close();
                requestStream.Write(buffer6, 0, buffer6.Length);
                requestStream.Write(buffer5, 0, buffer5.Length);
                requestStream.Close();
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // A gzip answer is unpacked; any other is read as received.
                    Stream stream3 = response.GetResponseStream();
                    if ((response.Headers["Content-Encoding"] != null) && (response.Headers["Content-Encoding"] == "gzip"))
                    {
                        stream3 = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(stream3);
                    }
                    if (stream3 != null)
                    {
                        MemoryStream stream4 = new MemoryStream();
                        int size = 0x800;
                        byte[] buffer7 = new byte[0x800];
                        while (true)
                        {
                            size = stream3.Read(buffer7, 0, size);
                            if (size <= 0)
                            {
                                break;
                            }
                            stream4.Write(buffer7, 0, size);
                        }
                        this._webBytes = new byte[stream4.Length];
                        stream4.Position = 0L;
                        stream4.Read(this._webBytes, 0, this._webBytes.Length);
                        stream4.Close();
                        this._isOK = true;
                    }
                    stream3.Close();
                    response.Close();
                }
                request.Abort();
                request = null;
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
                    this.GetWeb(url, postParam, files, true);
                }
                else
                {
                    this._errorStr = exception.ToString();
                }
            }
        }

        ~WebIF()
        {
            Dispose(false);
        }

        /// <summary>
        /// This only sets the flag; the disposing argument is not used.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            isDisposed = true;
        }

        public void Dispose()
        {
            // Dropping the buffers here makes WebBytes null and Webstring null after Dispose.
            _webBytes = null;
            _errorStr = null;

            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

    }
}
