/*
 * Checks that HtmlShow.GetHtmlStr turns a ContentInfo into one HTML page. The page holds the
 * escaped title and header, one piece of markup and one about: link per item TYPE, and a style
 * block chosen by the stored zoom level. Images either go through the configured service's
 * ImageShow handler or show as a text placeholder. Each test builds its page with Page and I,
 * renders it, and matches substrings of the returned string.
 */
using System.Collections.Generic;
using DalnoVel;
using Xunit;

namespace Tests
{
    /// <summary>L3: HtmlShow writes the HTML and the about: links of each item TYPE.</summary>
    public class HtmlShowTests
    {
        /// <summary>
        /// Each test starts with the API head URL that the expected image sources are built from,
        /// and with an empty registry, so the zoom level and other stored values take their
        /// defaults.
        /// </summary>
        public HtmlShowTests()
        {
            TestEnv.WriteConfig("apiHeadURL", "http://127.0.0.1:1");
            TestEnv.ClearRegistry();
        }

        /// <summary>
        /// Builds a page with a successful status and a title holding angle brackets, so every test
        /// also checks that the title is HTML-escaped.
        /// </summary>
        static ContentInfo Page(params HtmlContentInfo[] items)
        {
            ContentInfo ci = new ContentInfo();
            ci.statusInfo.Status = true;
            ci.Title = "T<1>";
            ci.HtmlContentInfos = new List<HtmlContentInfo>(items);
            return ci;
        }

        /// <summary>
        /// Makes one item; the optional arguments let a test set only the fields its TYPE uses.
        /// </summary>
        static HtmlContentInfo I(int type, string txt = "", string url = "", string img = "", int nav = 0)
        {
            return new HtmlContentInfo { TYPE = type, TXT = txt, URL = url, IMGURL = img, NAVID = nav };
        }

        [Fact]
        public void EachTypeGetsItsMarkupAndLink()
        {
            // Puts every TYPE in one page: -1 and -2 give the navigation link and the tab and rule
            // after it, 0 is text with doubled spaces, a CRLF and an ampersand, 1 is a link, 4 to
            // 7 give the embedded-page and download links, and 99 writes nothing.
            ContentInfo ci = Page(I(-1, "2", nav: 2), I(-2), I(0, "a  b\r\nc&"), I(1, "go", "http://x/?a=1&b=2"),
                I(4, url: "u4"), I(5, url: "m"), I(6, url: "v"), I(7, url: "f"), I(99, "never"));
            string html = new HtmlShow().GetHtmlStr(ci, true);
            Assert.StartsWith("<html><head></head><body><strong>T&lt;1&gt;</strong><hr />", html);
            // Each space becomes one &nbsp; and CRLF becomes <br />, so "a  b\r\nc&" turns into
            // a&nbsp;&nbsp;b<br />c&amp;.
            Assert.Contains("<a href=\"about:nav:2\">2</a>\t<hr/>a&nbsp;&nbsp;b<br />c&amp;", html);
            // The ampersand inside the link target is escaped in the href as well.
            Assert.Contains("<a href=\"about:link:http://x/?a=1&amp;b=2\">go</a>", html);
            Assert.Contains("<a href=\"about:link:u4\">【内嵌页】</a>", html);
            Assert.Contains("about:down:m\">音乐文件", html);
            Assert.Contains("about:down:v\">视频文件", html);
            Assert.Contains("about:down:f\">文件下载", html);
            Assert.DoesNotContain("never", html);
            // GetHtmlStr empties the item list it was given, so rendering the same ContentInfo
            // again yields no items.
            Assert.Empty(ci.HtmlContentInfos);
        }

        [Fact]
        public void ImagesGoThroughTheServiceOrShowAPlaceholder()
        {
            // With images shown (second argument true), TYPE 2 links to about:image and TYPE 3 to
            // about:linkorimg with link and image joined by a colon; both img sources pass the
            // image URL as the u parameter of ImageShow.ashx.
            string shown = new HtmlShow().GetHtmlStr(Page(I(2, "p", img: "i.png"), I(3, "q", "l", "j.png")), true);
            Assert.Contains("<a href=\"about:image:i.png\"><img src=\"http://127.0.0.1:1/utility/ImageShow.ashx?u=i.png\" alt=\"p\" /></a>", shown);
            Assert.Contains("<a href=\"about:linkorimg:l:j.png\"><img src=\"http://127.0.0.1:1/utility/ImageShow.ashx?u=j.png\"", shown);
            // With false, no img tag is written; a bracketed placeholder takes its place, followed
            // by the item text only for TYPE 3.
            string hidden = new HtmlShow().GetHtmlStr(Page(I(2, "p", img: "i.png"), I(3, "q", "l", "j.png")), false);
            Assert.Contains("<a href=\"about:image:i.png\">【图片】</a>", hidden);
            Assert.Contains("<a href=\"about:linkorimg:l:j.png\">【图片】q</a>", hidden);
            Assert.DoesNotContain("<img", hidden);
        }

        [Fact]
        public void LinkedTextPrefersUrlThenImageThenText()
        {
            // TYPE -3 draws images even when images are off. URL plus image gives a linked img,
            // URL alone gives linked text, image alone gives a bare img, and neither gives plain
            // text.
            string html = new HtmlShow().GetHtmlStr(Page(I(-3, "t x", "u", "i"), I(-3, "a b", "u2"), I(-3, "alt", img: "k"), I(-3, "plain text")), false);
            Assert.Contains("<a href=\"about:action:u\"><img src=\"http://127.0.0.1:1/utility/ImageShow.ashx?u=i\" alt=\"t x\" /></a>", html);
            Assert.Contains("<a href=\"about:action:u2\">a&nbsp;b</a>", html);
            Assert.Contains("<img src=\"http://127.0.0.1:1/utility/ImageShow.ashx?u=k\" alt=\"alt\" />", html);
            Assert.Contains("plain&nbsp;text", html);
        }

        [Fact]
        public void HeaderStatusAndZoom()
        {
            // A corp title adds a centred blue heading and a date line before the rule.
            ContentInfo corp = Page(I(0, "x"));
            corp.CorpTitle = "C";
            corp.CorpAddDate = "2026-01-01";
            string html = new HtmlShow().GetHtmlStr(corp, true);
            Assert.Contains("<center style=\"color:blue;text-align:center\">C</center><center><br/>日期：2026-01-01</center><hr />", html);

            // A failed status puts an error message holding the escaped ReturnCode at the top, yet
            // the items are still rendered after it; an empty item list gives an empty-page
            // message instead.
            ContentInfo failed = Page(I(0, "still"));
            failed.statusInfo.Status = false;
            failed.statusInfo.ReturnCode = "<down>";
            Assert.Contains("网页读取错误，错误信息：&lt;down&gt;still", new HtmlShow().GetHtmlStr(failed, true));
            Assert.Contains("网页内容为空", new HtmlShow().GetHtmlStr(Page(), true));

            // ZoomLevel 4 maps to font-size x-large in the head. GetContentShowStr yields only
            // head, title and two rules, leaving out the item's text.
            Registry.WriteValue("ZoomLevel", "4");
            Assert.StartsWith("<html><head><style>body{font-size:x-large;}</style></head>", new HtmlShow().GetHtmlStr(Page(), true));
            Assert.Equal("<html><head><style>body{font-size:x-large;}</style></head><body><strong>T&lt;1&gt;</strong><hr /><hr /></body></html>",
                new HtmlShow().GetContentShowStr(Page(I(0, "ignored")), true));
        }
    }
}
