/*
 * Drives the app's forms end to end against a test service. Each fact logs in a fresh user, opens
 * a form, works its lists, menus and inputs, and checks rows, titles, message boxes and what the
 * service stored. Tap, Rows, Menu, View, Home, Open and Channel come in through the static import
 * of ProgramTests. Config and registry values are rewritten in some facts, so each fact sets up
 * its own user first rather than relying on state left by another.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CalraRel;
using CalraRel.ZList;
using DalnoVel;
using OpenNETCF.Windows.Forms;
using Xunit;
using static Tests.ProgramTests;

namespace Tests
{
    /// <summary>Channel settings, latest, the six screens that were missing, and the search (P9 to P16).</summary>
    public class ScreensTests
    {
        /// <summary>A new user, logged in, so that subscriptions and settings start from the defaults.</summary>
        static string NewUser()
        {
            // Connects without credentials so that registration can run, then connects again as
            // the new user.
            TestEnv.Connect();
            // Eight hex characters from a new GUID give each fact its own user, so subscription
            // changes in one fact do not show up in another.
            string name = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Registration takes a query-string body of key=value pairs, each ended by '&'.
            new API().ReturnUserRegInfo("UserName=" + name + "&PassWord=pw&");
            TestEnv.Connect(name, "pw");
            Registry.WriteValue("UserName", name);
            return name;
        }

        static string Html(ShowWeb w)
        {
            // The page fills in after the form is shown, so this waits for the private html field
            // to become non-empty before reading it.
            Ui.Until(() => Ui.Field<string>(w, "html") != "");
            return Ui.Field<string>(w, "html");
        }

        /// <summary>Follows a link the way the browser hands it over; true when the browser is kept from going there.</summary>
        static bool Follow(ShowWeb w, string link)
        {
            WebBrowserNavigatingEventArgs e = new WebBrowserNavigatingEventArgs(new Uri(link), "");
            // Calls the private Navigating handler by reflection with a null sender. Cancel then
            // shows whether ShowWeb took the link over itself.
            typeof(ShowWeb).GetMethod("webBrowser_Navigating", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(w, new object[] { null, e });
            return e.Cancel;
        }

        [Fact]
        public void ChannelSettingsPageAddAndDelete()
        {
            NewUser();
            using (ZIDManage f = new ZIDManage())
            {
                f.Show();
                // A new user starts with five channels offering delete and three offering add,
                // then a last row that pages in more channels.
                Assert.Equal(new[] { "新闻 - 删除", "黄页 - 删除", "阅读 - 删除", "帮助 - 删除", "体育 - 删除", "财经 - 添加", "娱乐 - 添加", "科技 - 添加", "显示更多>>" }, Rows(f));
                Tap(f, "显示更多>>");
                Ui.Field<ListBox2>(f, "Lb").SelectedIndex = 2;
                Ui.Until(() => Rows(f).Length == 10);
                // The second page replaces the paging row with two more channels, giving ten rows.
                Assert.Equal(new[] { "天气 - 添加", "音乐 - 添加" }, Rows(f).Skip(8));
                Ui.Run(() => Tap(f, "音乐 - 添加"), Ui.Message("添加成功"));
                // After a successful add, the list reloads to its first page, so the paging row is
                // back as the ninth row.
                Ui.Until(() => Rows(f).Length == 9 && Rows(f)[8] == "显示更多>>");
                Assert.True(f.IsLoad);
                // Deleting asks for confirmation first; answering OK leads to the success message,
                // and the first row then offers add instead.
                Ui.Run(() => Tap(f, "新闻 - 删除"), Ui.Message("您确定要删除此频道吗？", DialogResult.OK), Ui.Message("删除成功"));
                Ui.Until(() => Rows(f)[0] == "新闻 - 添加");
            }
            // Reading the subscriptions back from the service proves both changes were stored, not
            // only shown.
            Assert.Equal(new[] { 2, 3, 4, 5, 10 }, new API().ReturnZIDList(0, 0).zidLists.Select(z => z.ZID));
        }

        [Fact]
        public void ChannelSettingsRefreshTheHomeScreen()
        {
            NewUser();
            using (StartForm home = Home())
            {
                // Five buttons plus the channel added from the settings form make six once that
                // form closes, so the home screen must rebuild its buttons.
                Ui.Run(() => Menu(home, "频道设置").PerformClick(), f => { Ui.Run(() => Tap(f, "财经 - 添加"), Ui.Message("添加成功")); f.Close(); });
                Ui.Until(() => Buttons(home).Length == 6);
            }
        }

        [Fact]
        public void ChannelSettingsOfAnotherCorpOpenTheChannel()
        {
            NewUser();
            // A different CorpID changes what the form lists: the fifth row is a bare channel
            // name, and tapping it opens that channel in a ZForm instead of toggling a
            // subscription.
            TestEnv.WriteConfig("apiHeadURL", TestEnv.Service.BaseUrl, "CorpID", "5");
            using (ZIDManage f = new ZIDManage())
            {
                f.Show();
                Assert.Equal("体育", Rows(f)[4]);
                Ui.Run(() => Tap(f, "体育"), z => { Assert.IsType<ZForm>(z); Assert.Equal("体育", z.Text); z.Close(); });
            }
        }

        [Fact]
        public void LatestListsTheNewestItems()
        {
            NewUser();
            using (StartForm home = Home())
                Ui.Run(() => Menu(home, "最新内容").PerformClick(), f =>
                {
                    Assert.IsType<MainMyNew>(f);
                    CList list = View<CList>(f);
                    Assert.Equal(new[] { "专题：年终盘点", "全国铁路客运量创新高", "国际油价小幅下跌", "足球联赛收官", "天津港吞吐量增长", "显示更多>>" }, Rows(list));
                    // The next page fails to load; tapping the row again asks for that page.
                    TestEnv.WriteConfig("apiHeadURL", "http://127.0.0.1:" + TestEnv.FreePort());
                    Tap(list, "显示更多>>");
                    ListBox2 lb = Ui.Field<ListBox2>(list, "Lb");
                    // Waits for the paging row's tag to read NAV, the state in which tapping it
                    // asks for the page again.
                    Ui.Until(() => (string)lb.Items[5].Tag == "NAV");
                    TestEnv.WriteConfig("apiHeadURL", TestEnv.Service.BaseUrl);
                    // With the service address restored, a click retries the load, and the new
                    // items start at index 5, where the paging row stood.
                    Ui.Click(lb);
                    Ui.Until(() => Rows(list).Length > 6);
                    Assert.Equal("北京今冬首场雪", Rows(list)[5]);
                    f.Close();
                });
        }

        [Fact]
        public void SettingsToggleOnTap()
        {
            NewUser();
            using (StartForm home = Home())
                Ui.Run(() => Menu(home, "CalraRel设置").PerformClick(), f =>
                {
                    Assert.IsType<MainOption>(f);
                    CList list = View<CList>(f);
                    Assert.Equal(new[] { "自动刷新：开", "显示图片：开", "大字体：关" }, Rows(list));
                    Assert.Equal("设置", f.Text);
                    // A tap toggles the option, confirms it in a message box and redraws the row
                    // with its new state.
                    Ui.Run(() => Tap(list, "大字体：关"), Ui.Message("大字体已打开"));
                    Ui.Until(() => Rows(list).Contains("大字体：开"));
                    f.Close();
                });
        }

        [Fact]
        public void NotificationSettingsAreListedWhenTheCheckerIsOn()
        {
            NewUser();
            using (StartForm home = Home())
                Assert.Null(Menu(home, "通知设置"));
            Registry.WriteValue("HasChecker", "1");
            // A second home screen is built after the value is written.
            using (StartForm home = Home())
                Ui.Run(() => Menu(home, "通知设置").PerformClick(), f =>
                {
                    Assert.IsType<Notify>(f);
                    Assert.Equal(new[] { "新闻提醒：关", "天气提醒：开" }, Rows(View<CList>(f)));
                    f.Close();
                });
        }

        [Fact]
        public void SubscriptionManagementAddsAChannel()
        {
            // Refused while logged out: the retry loads once logged in.
            TestEnv.Connect();
            using (ManageDZ f = new ManageDZ())
            {
                Button retry = null;
                // While logged out, loading is refused with a login message and the loading
                // panel's retry button becomes visible. The lambda keeps that button so it can be
                // pressed after logging in; Single requires exactly one button.
                Ui.Run(() => { f.Show(); Ui.Until(() => (retry = Ui.Field<Panel>(View<ZIDManageNew>(f), "loadingPnl").Controls.OfType<Button>().Single()).Visible); }, Ui.Message("请先登录"));
                NewUser();
                retry.PerformClick();
                // The row is checked without waiting, so the retried load has finished by the time
                // PerformClick returns.
                Assert.Equal("财经 - 添加", Rows(View<ZIDManageNew>(f))[5]);
            }
            // A second fresh user repeats the flow through the home menu, with no subscriptions
            // carried over from the first part.
            NewUser();
            using (StartForm home = Home())
                Ui.Run(() => Menu(home, "订阅管理").PerformClick(), f =>
                {
                    Assert.Equal("订阅管理", f.Text);
                    ZIDManageNew panel = View<ZIDManageNew>(f);
                    Tap(panel, "显示更多>>");
                    Ui.Field<ListBox2>(panel, "Lb").SelectedIndex = 2;
                    Assert.Equal(new[] { "天气 - 添加", "音乐 - 添加" }, Rows(panel).Skip(8));
                    Assert.Equal("财经 - 添加", Rows(panel)[5]);
                    // Unlike ZIDManage, this panel names the added channel in its message and
                    // turns the row to delete in place.
                    Ui.Run(() => Tap(panel, "财经 - 添加"), Ui.Message("已添加：财经"));
                    Ui.Until(() => Rows(panel)[5] == "财经 - 删除");
                    Menu(f, "返回").PerformClick();
                });
        }

        [Fact]
        public void ContentPageFollowsItsLinks()
        {
            NewUser();
            // Opens the first item of channel 3 directly, skipping the channel list.
            ShowWeb w = new ShowWeb(Channel(3).actionItemList[0]);
            w.Show();
            string html = Html(w);
            Assert.Equal("全国铁路客运量创新高", w.Text);
            // The content is wrapped in HTML with a blue centred title, and content with several
            // pages gets about:nav links to them.
            Assert.Contains("<center style=\"color:blue;text-align:center\">全国铁路客运量创新高</center>", html);
            Assert.Contains("<a href=\"about:nav:2\">2</a>", html);
            // The about:nav link is cancelled and answered by loading page two into the same form.
            Assert.True(Follow(w, "about:nav:2"));
            Assert.Contains("第二页：各地车站增开临时列车。", Html(w));
            // Download and image links start an external process instead of navigating.
            // NativeStderr captures the launch lines so the exact commands and their order can be
            // checked.
            string launched = TestEnv.NativeStderr(() =>
            {
                Assert.True(Follow(w, "about:down:" + TestEnv.Service.BaseUrl + "/files/song.mp3"));
                Assert.True(Follow(w, "about:image:" + TestEnv.Service.BaseUrl + "/img/station.png"));
            });
            Assert.Equal("CreateProcess iexplore.exe " + TestEnv.Service.BaseUrl + "/files/song.mp3\nCreateProcess iexplore.exe " + TestEnv.Service.BaseUrl + "/img/station.png\n", launched);
            // A linkorimg link carries a page address and an image address joined by a colon. The
            // page is what gets loaded here, so the title becomes that page's.
            Assert.True(Follow(w, "about:linkorimg:" + TestEnv.Service.BaseUrl + "/pages/rail.html:" + TestEnv.Service.BaseUrl + "/img/train.png"));
            Assert.Equal("铁路出行指南", w.Text);
            Assert.Contains("about:link:" + TestEnv.Service.BaseUrl + "/pages/welcome.html", Html(w));
            Assert.True(Follow(w, "about:link:" + TestEnv.Service.BaseUrl + "/pages/welcome.html"));
            Assert.Equal("欢迎", w.Text);
            // about:blank is not one of the handled link kinds, so navigation goes ahead.
            Assert.False(Follow(w, "about:blank"));
            Menu(w, "返回").PerformClick();
            // Back disposes the form rather than hiding it.
            Assert.True(w.IsDisposed);
        }

        [Fact]
        public void ContentPageShowsAFailedLoad()
        {
            NewUser();
            // A source ID the service does not know yields an error page with the service's
            // message inside the HTML.
            ActionItem missing = new ActionItem { ZID = 3, ActionID = "read", SourceID = "none" };
            using (ShowWeb w = new ShowWeb(missing))
            {
                w.Show();
                Assert.Contains("网页读取错误，错误信息：内容不存在或已删除", Html(w));
            }
        }

        [Fact]
        public void WebPageDecodesItsAddress()
        {
            string user = NewUser();
            string url = TestEnv.Service.BaseUrl + "/pages/welcome.html?user=";
            using (ShowHtml w = new ShowHtml(url + "{0}"))
            {
                w.Show();
                Assert.Contains("欢迎来到帮助页", Html(w));
                Assert.Equal("欢迎", w.Text);
                Assert.Contains("about:link:" + TestEnv.Service.BaseUrl + "/pages/rail.html", Html(w));
                Assert.True(Follow(w, "about:link:" + TestEnv.Service.BaseUrl + "/pages/rail.html"));
                Assert.Equal("铁路出行指南", w.Text);
            }
            // ShowHtml also accepts an address given as URL-escaped Base64 of its UTF-8 bytes, and
            // loads the page it decodes to.
            string encoded = Uri.EscapeDataString(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(TestEnv.Service.BaseUrl + "/pages/rail.html")));
            using (ShowHtml w = new ShowHtml(encoded))
            {
                w.Show();
                Assert.Contains("购票请提前十五天。", Html(w));
            }
            using (ZForm f = Open(1))
                Ui.Run(() => f.Controls.OfType<TabControl>().Single().SelectedIndex = 2, w => { Assert.IsType<ShowHtml>(w); Assert.Equal("欢迎", w.Text); w.Close(); });
        }

        static Search Form(ZForm f)
        {
            // Switches to the search tab and waits, because the search view builds its submit
            // button some time after the tab changes.
            f.Controls.OfType<TabControl>().Single().SelectedIndex = 1;
            Search search = View<Search>(f);
            Ui.Until(() => Inputs<Button2>(search).Any());
            return search;
        }

        static T[] Inputs<T>(Control c) where T : Control
        {
            // Walks the control tree depth first. A matching control is returned without looking
            // inside it, so a same-type control nested under a match is not found.
            return c.Controls.Cast<Control>().SelectMany(x => x is T ? new[] { (T)x } : Inputs<T>(x)).ToArray();
        }

        static T Input<T>(Control c, string name) where T : Control
        {
            // Single throws unless exactly one control of that type has the name.
            return Inputs<T>(c).Single(x => x.Name == name);
        }

        [Fact]
        public void SearchShowsItsResultsInPlaceAndGoesBack()
        {
            NewUser();
            using (ZForm f = Open(1))
            {
                Search search = Form(f);
                // Skip(1) passes over the first label, and Take(5) ignores any after the fifth.
                Assert.Equal(new[] { "关键字", "地区", "城市", "排序", "按城市和关键字查找新闻" }, Inputs<Label>(search).Skip(1).Select(l => l.Text).Take(5));
                Input<ComboBox>(search, "region").SelectedValue = "e";
                // Choosing region "e" reloads the city box, which then holds two cities.
                Ui.Until(() => Input<ComboBox>(search, "city").Items.Count == 2);
                Input<TextBox2>(search, "keyword").Text = "上海";
                Inputs<Button2>(search).Single().PerformClick();
                CList result = View<CList>(f);
                // The results replace the search view in the same form and begin with a row that
                // goes back.
                Assert.Equal(new[] { "返回上级", "上海举办国际进口博览会", "上海新建三所学校" }, Rows(result));
                Assert.False(search.Visible);
                Tap(result, "返回上级");
                // Going back detaches the result list and shows the search again, with the submit
                // button labelled and enabled.
                Ui.Until(() => search.Visible && result.Parent == null);
                Assert.Equal("提交", Inputs<Button2>(search).Single().Text);
                Assert.True(Inputs<Button2>(search).Single().Enabled);
            }
        }

        [Fact]
        public void SearchRefusesFieldsThatBreakTheirRules()
        {
            NewUser();
            using (ZForm f = Open(1))
            {
                Search search = Form(f);
                Button2 submit = Inputs<Button2>(search).Single();
                TextBox2 keyword = Input<TextBox2>(search, "keyword");
                Ui.Run(() => submit.PerformClick(), Ui.Message("请输入关键字"));
                // Eleven characters, one over the ten-character limit.
                keyword.Text = "一二三四五六七八九十一";
                Ui.Run(() => submit.PerformClick(), Ui.Message("关键字最多10个字"));
                // A percent sign is among the refused characters.
                keyword.Text = "50%";
                Ui.Run(() => submit.PerformClick(), Ui.Message("不能含有"));
                Assert.True(search.Visible);
                // None of the refused submits searched: the search stays visible and no result
                // list was added.
                Assert.Empty(Inputs<CList>(search.Parent));
                // Both choice boxes hold ApiSelectItem entries; with no region chosen, four cities
                // are offered.
                Assert.Equal(new[] { "北京", "天津", "上海", "杭州" }, Input<ComboBox>(search, "city").Items.Cast<ApiSelectItem>().Select(i => i.Text));
                Assert.Equal(new[] { "最新", "最热" }, Input<ComboBox>(search, "sort").Items.Cast<ApiSelectItem>().Select(i => i.Text));
            }
        }

        [Fact]
        public void SearchFromARowTakesTheListsPlace()
        {
            NewUser();
            using (ZForm f = Open(1))
            {
                CList list = View<CList>(f);
                Tap(list, "国际");
                Ui.Until(() => Rows(list)[0] == "返回上级");
                // With a sub-list row selected, the search menu puts a search view in the list's
                // place and hides the list.
                List(list).SelectedIndex = 1;
                Menu(f, "搜索").PerformClick();
                Search search = View<Search>(f);
                Assert.False(list.Visible);
                Assert.Equal("返回", Menu(f, "返回").Text);
                Ui.Until(() => Inputs<Button2>(search).Any());
                Input<TextBox2>(search, "keyword").Text = "油价";
                // Back from here shows the list again without searching, even with a keyword
                // typed.
                Menu(f, "返回").PerformClick();
                Assert.True(list.Visible);
            }
        }
    }
}
