/*
 * Event-argument types that each carry one URL string, stored exactly as passed to the constructor
 * (null included) and exposed only through a read-only Url property.
 */
using System;

namespace VelraLio
{
    public class WebBrowserDocumentCompletedEventArgs : EventArgs
    {
        private string m_url;
        public WebBrowserDocumentCompletedEventArgs(string url)
        {
            m_url = url;
        }
        public string Url
        {
            get
            {
                return m_url;
            }
        }
    }

    public class WebBrowserNavigatedEventArgs : EventArgs
    {
        private string m_url;
        public WebBrowserNavigatedEventArgs(string url)
        {
            m_url = url;
        }
        public string Url
        {
            get
            {
                return m_url;
            }
        }
    }

    /// <summary>
    /// Deriving from CancelEventArgs adds a settable Cancel flag, so a handler can mark the
    /// navigation as cancelled for the code raising the event to read back.
    /// </summary>
    public class WebBrowserNavigatingEventArgs : System.ComponentModel.CancelEventArgs
    {
        private string m_url;
        public WebBrowserNavigatingEventArgs(string url)
        {
            m_url = url;
        }
        public string Url
        {
            get
            {
                return m_url;
            }
        }
    }
}
