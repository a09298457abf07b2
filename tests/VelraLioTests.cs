/*
 * Checks a navigating handler that sets Cancel from the Url, and that the navigated and
 * document-completed args return the Url they were built with.
 */
using VelraLio;
using Xunit;

namespace Tests
{
    /// <summary>V1: the README's example, a handler that cancels navigation by its Url.</summary>
    public class VelraLioTests
    {
        static void OnNavigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            e.Cancel = e.Url.StartsWith("about:");
        }

        [Fact]
        public void HandlerCancelsByUrl()
        {
            var link = new WebBrowserNavigatingEventArgs("about:link:http://x");
            var page = new WebBrowserNavigatingEventArgs("http://x");
            OnNavigating(null, link);
            OnNavigating(null, page);
            Assert.True(link.Cancel);
            Assert.False(page.Cancel);
            Assert.Equal("http://x", new WebBrowserNavigatedEventArgs("http://x").Url);
            // A null Url is returned as null, not replaced by a default.
            Assert.Null(new WebBrowserDocumentCompletedEventArgs(null).Url);
        }
    }
}
