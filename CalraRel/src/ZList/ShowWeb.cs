/*
 * Shows one page of content in an embedded browser and intercepts the browser's "about:" links to
 * act on them itself. ShowPage fetches page nav, either from the content API for the ActionItem or
 * from the conversion service when _url is set, and renders it with HtmlShow into DocumentText.
 * webBrowser_Navigating cancels every recognised "about:" link. It pages, hands the target to the
 * phone browser, or sets _url and reloads page 1, after which the form stays in URL mode.
 */
using System;
using System.Windows.Forms;
using DalnoVel;

namespace CalraRel.ZList
{
    /// <summary>
    /// url应用：内容页（content/Show.xml）经HtmlShow显示在浏览器中，并处理HtmlShow写出的about:链接：
    /// about:nav:N 第N页，about:link:、about:linkorimg:、about:action: 经转码服务打开网址，
    /// about:down:、about:image: 交给手机浏览器。
    /// </summary>
    public class ShowWeb : Form
    {
        private ActionItem _actionItem;
        // 网页地址：不为空时页面来自转码服务（ReturnHtmlPageInfo）
        private string _url;
        private string html = string.Empty;

        private MainMenu mainMenu1;
        private MenuItem MIBack;
        private WebBrowser webBrowser;

        public ShowWeb(ActionItem actionItem)
        {
            _actionItem = actionItem;
            InitializeComponent();
        }

        /// <summary>
        /// this(...) runs InitializeComponent first, so the caption comes from an empty
        /// ActionItem's ActionName. _url is set only after that, but still before the Load event
        /// calls ShowPage.
        /// </summary>
        protected ShowWeb(string url) : this(new ActionItem())
        {
            _url = url;
        }

        private void ShowWeb_Load(object sender, EventArgs e)
        {
            ShowPage(1);
        }

        private void ShowPage(int nav)
        {
            API api = new API();
            ContentInfo contentInfo = _url == null
                ? api.ReturnContentInfo(_actionItem.ZID, _actionItem.ActionID, _actionItem.SourceID, false, nav, 0, _actionItem.ActionParam, Width)
                : api.ReturnHtmlPageInfo(_url, nav, 0, false, "", "");
            if (contentInfo == null)
            {
                // A null result still gets rendered, as a ContentInfo whose ReturnCode carries the
                // network-error message.
                contentInfo = new ContentInfo();
                contentInfo.statusInfo.ReturnCode = "网络故障，请重试";
            }
            // An empty title keeps the current caption, which starts as the action name.
            if (contentInfo.Title != string.Empty)
            {
                Text = contentInfo.Title;
            }
            html = new HtmlShow().GetHtmlStr(contentInfo, true);
            // Setting DocumentText itself navigates the browser. That navigation matches none of
            // the intercepted prefixes, so it is let through.
            webBrowser.DocumentText = html;
        }

        private void webBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            string link = e.Url.OriginalString;
            // None of these prefixes is a prefix of another ("about:link:" differs from
            // "about:linkorimg:" at its eleventh character), so at most one can match a link.
            string[] kinds = { "about:nav:", "about:link:", "about:linkorimg:", "about:action:", "about:down:", "about:image:" };
            foreach (string kind in kinds)
            {
                if (link.StartsWith(kind))
                {
                    e.Cancel = true;
                    string value = link.Substring(kind.Length);
                    if (kind == "about:nav:")
                    {
                        // A page number that is not a number becomes 0 through GetQueryInt.
                        ShowPage(SFun.GetQueryInt(value));
                    }
                    else if (kind == "about:down:" || kind == "about:image:")
                    {
                        WMCore.OpenPIE(value);
                    }
                    else
                    {
                        // about:linkorimg:网址:图片地址
                        int img = value.LastIndexOf(":http");
                        _url = kind == "about:linkorimg:" && img > 0 ? value.Substring(0, img) : value;
                        ShowPage(1);
                    }
                    return;
                }
            }
        }

        private void MIBack_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.MIBack = new MenuItem();
            this.webBrowser = new WebBrowser();
            this.SuspendLayout();

            this.mainMenu1.MenuItems.Add(this.MIBack);
            this.MIBack.Text = "返回";
            this.MIBack.Click += new EventHandler(this.MIBack_Click);

            this.webBrowser.Dock = DockStyle.Fill;
            this.webBrowser.Navigating += new WebBrowserNavigatingEventHandler(this.webBrowser_Navigating);

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.webBrowser);
            this.Menu = this.mainMenu1;
            this.Name = "ShowWeb";
            this.Text = _actionItem.ActionName;
            this.Load += new EventHandler(this.ShowWeb_Load);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                webBrowser.Dispose();
                mainMenu1.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
