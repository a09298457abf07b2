/*
 * Drives the program's Windows Forms screens end to end against the service TestEnv runs. It
 * covers the home screen built from the channel list, the login and account form, the channel
 * forms with their tabs and content lists, and row actions that open windows, dial or launch the
 * browser. Helpers find controls by type, Tag or private field name and wait with Ui.Until, since
 * the forms fill in later. Ui.Run performs an action and answers, in the given order, the windows
 * and message boxes it opens. TestEnv.Connect sets up the session, and the registry carries state
 * such as the login string and user name between steps.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlphaMobileControls;
using CalraRel;
using CalraRel.ZList;
using DalnoVel;
using OpenNETCF.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>The program's forms driven against the service stand-in (jobs P1 to P8, P12, P13).</summary>
    public class ProgramTests
    {
        /// <summary>The home screen, shown and filled; no update notice unless asked for.</summary>
        internal static StartForm Home(string arg = "", bool notice = false)
        {
            // Writing the current time as the last notice check keeps the update notice from
            // appearing in tests that don't expect it.
            if (!notice)
                Registry.WriteValue("LastNotifyCheck", DateTime.Now.ToString());
            StartForm form = new StartForm(arg);
            form.Show();
            // The screen counts as ready once either the channel buttons or the retry button show.
            // On timeout the message lists each control's type, text and visibility.
            try { Ui.Until(() => Buttons(form).Length > 0 || RetryShown(form)); }
            catch (TimeoutException) { throw new TimeoutException("home: " + string.Join("|", form.Controls.Cast<Control>().Select(c => c.GetType().Name + ":" + c.Text + ":" + c.Visible))); }
            return form;
        }

        internal static AlphaImageButton[] Buttons(StartForm form)
        {
            // Channel buttons sit inside AlphaPanel containers, not directly on the form.
            return form.Controls.OfType<AlphaPanel>().SelectMany(p => p.Controls.OfType<AlphaImageButton>()).ToArray();
        }

        static bool RetryShown(StartForm form)
        {
            return form.Controls.OfType<Button>().Any(b => b.Visible && b.Text == "点此重新尝试连接网络");
        }

        internal static MenuItem Menu(Form form, string text)
        {
            Func<Menu.MenuItemCollection, MenuItem> find = null;
            // Searches the menu tree depth first: an item is returned if its text matches,
            // otherwise its submenu is searched. The lambda is declared as null first so it can
            // call itself, and the search gives null when nothing matches.
            find = items => items.Cast<MenuItem>().Select(m => m.Text == text ? m : find(m.MenuItems)).FirstOrDefault(m => m != null);
            return find(form.Menu.MenuItems);
        }

        /// <summary>An answer for UserLoginForm: fills the text boxes of the shown tab by their Tag and submits.</summary>
        internal static Action<Form> Submit(params string[] tagValues)
        {
            return f =>
            {
                // Waits until the shown tab has its submit button, then fills the boxes given as
                // pairs: tagValues[0] is a Tag, tagValues[1] its text, and so on. Single throws if
                // a Tag matches no box or several.
                Ui.Until(() => Page(f).Controls.OfType<Button2>().Any());
                for (int i = 0; i < tagValues.Length; i += 2)
                    Page(f).Controls.OfType<TextBox2>().Single(t => (string)t.Tag == tagValues[i]).Text = tagValues[i + 1];
                Page(f).Controls.OfType<Button2>().Single().PerformClick();
            };
        }

        internal static TabPage Page(Form f)
        {
            // The form must hold exactly one TabControl; the shown page is the one at
            // SelectedIndex.
            TabControl tabs = f.Controls.OfType<TabControl>().Single();
            return tabs.TabPages[tabs.SelectedIndex];
        }

        internal static ListBox2 List(Control c)
        {
            // Reads the list box from the private field Lb. It then waits until the box is
            // visible, has rows and has no row tagged LOADING, so callers only see loaded rows.
            ListBox2 lb = Ui.Field<ListBox2>(c, "Lb");
            Ui.Until(() => lb.Visible && lb.Items.Count > 0 && lb.Items.All(i => (string)i.Tag != "LOADING"));
            return lb;
        }

        internal static string[] Rows(Control c)
        {
            return List(c).Items.Select(i => i.Text).ToArray();
        }

        /// <summary>Selects the row with that text and taps it.</summary>
        internal static void Tap(Control c, string text)
        {
            ListBox2 lb = List(c);
            // The row is selected before the click, because the tap acts on the selected row.
            lb.SelectedIndex = lb.Items.ToList().FindIndex(i => i.Text == text);
            Ui.Click(lb);
        }

        [Fact]
        public void StartRunsOneInstance()
        {
            TestEnv.Connect();
            // Runs the built program under mono as a separate process in the test directory.
            ProcessStartInfo start = new ProcessStartInfo("mono", "CalraRel.exe") { WorkingDirectory = TestEnv.Dir, UseShellExecute = false, RedirectStandardError = true };
            using (Process first = Process.Start(start))
            {
                try
                {
                    // The program's own single-instance check, asked from here, finds the first start.
                    Type manager = typeof(StartForm).Assembly.GetType("CalraRel.AppExecutionManager");
                    Ui.Until(() =>
                    {
                        // The probe uses the same name, CalraRel, and is disposed after each
                        // check.
                        using (IDisposable m = (IDisposable)Activator.CreateInstance(manager, "CalraRel"))
                            return first.HasExited || !(bool)manager.GetProperty("IsFirstInstance").GetValue(m);
                    });
                    using (Process second = Process.Start(start))
                    {
                        // The second start must exit by itself within 20 seconds with code 0,
                        // while the first keeps running.
                        Assert.True(second.WaitForExit(20000));
                        Assert.Equal(0, second.ExitCode);
                    }
                    Assert.False(first.HasExited);
                }
                finally
                {
                    // The first instance is still running at this point, so it is killed whatever
                    // the outcome.
                    first.Kill();
                }
            }
        }

        [Fact]
        public void StartArgumentsOpenLatestOrTheLogin()
        {
            TestEnv.Connect();
            // The Login argument opens the login form, which is answered with a valid account.
            // Afterwards all five channel buttons must report InvokeRequired false, that is, they
            // belong to the UI thread.
            Ui.Run(() =>
            {
                using (StartForm home = Home("Login"))
                {
                    // The home screen is rebuilt after the login, on the UI thread.
                    Ui.Pump(1000);
                    Assert.Equal(5, Buttons(home).Count(b => !b.InvokeRequired));
                }
            }, Submit("U", "demo", "P", "1234"));
            // The login leaves a login string in the registry, which the next start relies on.
            Assert.NotEqual("", Registry.ReadLoginStr());
            Ui.Run(() =>
            {
                // The New argument opens the latest-content form, which the handler below checks
                // and closes.
                using (StartForm home = Home("New"))
                {
                    Assert.Equal(5, Buttons(home).Length);
                    // The screen turns: the grid is rebuilt, the latest list is not opened again.
                    home.Width += 40;
                    // PreFormWidth catches up with the new width once the resize has been handled.
                    Ui.Until(() => Ui.Field<int>(home, "PreFormWidth") == home.Width);
                    Assert.Equal(5, Buttons(home).Length);
                }
            }, f => { Assert.IsType<MainMyNew>(f); f.Close(); });
        }

        [Fact]
        public void HomeScreenShowsTheChannelsFromTheServiceWithCachedIcons()
        {
            TestEnv.Connect("demo", "1234");
            // The icon cache is deleted first, so the icons counted below are downloaded anew.
            string icons = Path.Combine(TestEnv.Dir, "iconcache");
            if (Directory.Exists(icons))
                Directory.Delete(icons, true);
            using (StartForm form = Home())
            {
                // Channels appear in the service's order. The list is saved to cache/zidlist.xml,
                // and one icon per channel is stored with the form's ItemWidth as its width.
                Assert.Equal(new[] { "新闻", "黄页", "阅读", "帮助", "体育" }, Buttons(form).Select(b => b.Text));
                Assert.True(File.Exists(Path.Combine(TestEnv.Dir, "cache", "zidlist.xml")));
                Assert.Equal(5, Directory.GetFiles(icons).Length);
                Assert.Equal(Ui.Field<int>(form, "ItemWidth"), Image.FromFile(Directory.GetFiles(icons)[0]).Width);

                Buttons(form)[0].Focus();
                // OnKeyUp is protected, so reflection invokes it to send a Right key to the first
                // button; focus must then move to the second.
                typeof(Control).GetMethod("OnKeyUp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(Buttons(form)[0], new object[] { new KeyEventArgs(Keys.Right) });
                Assert.True(Buttons(form)[1].Focused);
            }
            // An icon that can't be had leaves its channel without the icon, not the screen empty.
            string cache = Path.Combine(TestEnv.Dir, "cache", "zidlist.xml");
            // Rewrites the cached list so one icon path leads to nothing; the second button then
            // has no background image, but all five buttons remain.
            File.WriteAllText(cache, File.ReadAllText(cache).Replace("/icon/2/", "/icon/none/"));
            using (StartForm form = Home())
            {
                Assert.Equal(5, Buttons(form).Length);
                Assert.Null(Buttons(form)[1].BackgroundImage);
            }
        }

        [Fact]
        public void HomeScreenCacheIsDroppedWhenLoggedOut()
        {
            TestEnv.Connect();
            string cache = Path.Combine(TestEnv.Dir, "cache", "zidlist.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(cache));
            // A cached list with one old channel is written while logged out; the home screen must
            // show the service's channels instead.
            File.WriteAllText(cache, "<Zendenex><Items><Item><ZID>9</ZID><ZName>旧的</ZName></Item></Items></Zendenex>");
            using (StartForm form = Home())
                Assert.Equal("新闻", Buttons(form)[0].Text);
        }

        [Fact]
        public void HomeScreenRetriesWhenTheServiceIsDown()
        {
            TestEnv.Connect("demo", "1234");
            // A free port is used as the API address, so every request fails.
            string down = "http://127.0.0.1:" + TestEnv.FreePort();
            TestEnv.WriteConfig("apiHeadURL", down);
            using (StartForm form = Home())
            {
                // The failed load shows one label and one retry button. Clicking it after the
                // address is restored loads the five channels.
                Assert.Equal("频道加载失败，请确认您的手机网络", form.Controls.OfType<AlphaLabel>().Single().Text);
                TestEnv.WriteConfig("apiHeadURL", TestEnv.Service.BaseUrl);
                form.Controls.OfType<Button>().Single().PerformClick();
                Ui.Until(() => Buttons(form).Length == 5);
                // Down again when the screen is rebuilt after logging out: that retry loads too.
                TestEnv.WriteConfig("apiHeadURL", down);
                // Logging out rebuilds the screen while the address is bad again, leaving a single
                // retry button. GetChildAtPoint confirms nothing covers it before it is clicked.
                Menu(form, "注销登录").PerformClick();
                TestEnv.WriteConfig("apiHeadURL", TestEnv.Service.BaseUrl);
                Button retry = form.Controls.OfType<Button>().Single();
                Assert.Same(retry, form.GetChildAtPoint(new Point(retry.Left + 5, retry.Top + 5)));
                retry.PerformClick();
                Ui.Until(() => Buttons(form).Length == 5);
            }
        }

        [Fact]
        public void UpdateNoticeIsShownOnceAndItsDownloadGoesToTheBrowser()
        {
            TestEnv.Connect();
            // The first notice is a plain message; accepting it records notice ID 1.
            Ui.Run(() => Home(notice: true).Dispose(), Ui.Message("欢迎使用，每天都有新内容。", DialogResult.OK));
            Assert.Equal("1", Registry.ReadValue("LastNotifyID"));
            // Clearing the last-check time lets the next start ask again. This time Yes on the
            // update message launches the browser on the update package, seen in the native stderr
            // output, and LastNotifyID stays 1.
            Registry.WriteValue("LastNotifyCheck", "");
            string launched = TestEnv.NativeStderr(() => Ui.Run(() => Home(notice: true).Dispose(), Ui.Message("新版本1.1已发布", DialogResult.Yes)));
            Assert.Equal("CreateProcess iexplore.exe " + TestEnv.Service.BaseUrl + "/files/update.cab\n", launched);
            Assert.Equal("1", Registry.ReadValue("LastNotifyID"));
        }

        [Fact]
        public void BackgroundRegistrationStoresTheNewAccount()
        {
            TestEnv.Connect();
            // With BackgroundAutoReg set to 1, the home screen registers an account by itself. A
            // login string is stored, along with a user name starting with wm and a six-character
            // password.
            TestEnv.WriteConfig("apiHeadURL", TestEnv.Service.BaseUrl, "BackgroundAutoReg", "1");
            using (Home())
            {
                Assert.NotEqual("", Registry.ReadLoginStr());
                Assert.StartsWith("wm", Registry.ReadValue("UserName"));
                Assert.Equal(6, Registry.ReadValue("Password").Length);
            }
        }

        [Fact]
        public void MenuFollowsTheLogin()
        {
            TestEnv.Connect();
            using (StartForm form = Home())
            {
                // Logged out, the channel-settings and latest-content items are disabled. After a
                // login through the menu they and account settings are enabled, and logging out
                // clears the login string and disables subscriptions again.
                Assert.False(Menu(form, "频道设置").Enabled);
                Assert.False(Menu(form, "最新内容").Enabled);
                Ui.Run(() => Menu(form, "登录注册").PerformClick(), Submit("U", "demo", "P", "1234"));
                Assert.True(Menu(form, "频道设置").Enabled);
                Assert.True(Menu(form, "账户设置").Enabled);
                Menu(form, "注销登录").PerformClick();
                Assert.Equal("", Registry.ReadLoginStr());
                Assert.NotNull(Menu(form, "登录注册"));
                Assert.False(Menu(form, "订阅管理").Enabled);
                // Cancelling the exit confirmation keeps the form open.
                Ui.Run(() => Menu(form, "退出程序").PerformClick(), Ui.Message("您确定要退出CalraRel吗?", DialogResult.Cancel));
                Assert.True(form.Visible);
            }
        }
    
        static Label Error(Form f)
        {
            // The red label on the shown tab carries both error and success messages.
            return Page(f).Controls.OfType<Label>().Single(l => l.ForeColor == Color.Red);
        }

        static void Tab(Form f, int index)
        {
            // Switching tabs runs the form's tab-change handling, which on some tabs opens a
            // confirmation.
            f.Controls.OfType<TabControl>().Single().SelectedIndex = index;
        }

        [Fact]
        public void AccountLogsIn()
        {
            TestEnv.Connect();
            using (UserLoginForm f = new UserLoginForm())
            {
                f.Show();
                // A wrong password shows an error and keeps the form open; the right one sets
                // IsLoad and stores the login string and user name.
                Submit("U", "demo", "P", "bad")(f);
                Assert.Equal("用户名或密码错误", Error(f).Text);
                Submit("U", "demo", "P", "1234")(f);
                Assert.True(f.IsLoad);
                Assert.NotEqual("", Registry.ReadLoginStr());
                Assert.Equal("demo", Registry.ReadValue("UserName"));
            }
        }

        [Fact]
        public void AccountRegistersAndRefusesATakenName()
        {
            TestEnv.Connect();
            using (UserLoginForm f = new UserLoginForm())
            {
                f.Show();
                // Pumping messages lets the form finish building before tab 1, registration, is
                // selected.
                Ui.Pump();
                Tab(f, 1);
                Submit("UserName", "demo", "PassWord", "x")(f);
                Assert.Equal("用户名“demo”已被使用", Error(f).Text);
                // A random six-character suffix keeps the new name from colliding with accounts
                // left by earlier runs.
                string name = "r" + Guid.NewGuid().ToString("N").Substring(0, 6);
                Submit("UserName", name, "PassWord", "pw")(f);
                Assert.True(f.IsLoad);
                Assert.Equal(name, Registry.ReadValue("UserName"));
            }
        }

        [Fact]
        public void AccountOneClickRegistrationShowsTheGeneratedPassword()
        {
            TestEnv.Connect();
            using (UserLoginForm f = new UserLoginForm())
            {
                f.Show();
                Ui.Pump();
                // With the service unreachable, the confirmation is first cancelled. A click on
                // the tab's button then leaves it enabled with its original caption.
                TestEnv.WriteConfig("apiHeadURL", "http://127.0.0.1:" + TestEnv.FreePort());
                Ui.Run(() => Tab(f, 2), Ui.Message("您确定要一键注册吗？", DialogResult.Cancel));
                Button2 button = Page(f).Controls.OfType<Button2>().Single();
                button.PerformClick();
                Assert.True(button.Enabled);
                Assert.Equal("一键注册", button.Text);
                TestEnv.WriteConfig("apiHeadURL", TestEnv.Service.BaseUrl);
                // Leaving and re-entering tab 2 asks again. Once confirmed, registration stores a
                // six-character password, and the first tab then shows both the password and the
                // generated user name.
                Tab(f, 0);
                Ui.Run(() => Tab(f, 2), Ui.Message("您确定要一键注册吗？", DialogResult.OK), Ui.Message("注册成功！"));
                string password = Registry.ReadValue("Password");
                Assert.Equal(6, password.Length);
                Tab(f, 0);
                Assert.Contains(password, Page(f).Controls.OfType<Label>().Select(l => l.Text));
                Assert.Contains(Registry.ReadValue("UserName"), Page(f).Controls.OfType<Label>().Select(l => l.Text));
            }
        }

        [Fact]
        public void AccountChangesPasswordAndNameAndSwitchesUser()
        {
            string name = "c" + Guid.NewGuid().ToString("N").Substring(0, 6);
            TestEnv.Connect();
            // A fresh account is registered through the API, and the session is connected as that
            // account with its name in the registry, so the form opens in account-settings mode.
            new API().ReturnUserRegInfo("UserName=" + name + "&PassWord=p1&");
            TestEnv.Connect(name, "p1");
            Registry.WriteValue("UserName", name);
            using (UserLoginForm f = new UserLoginForm())
            {
                f.Show();
                Ui.Pump();
                Assert.Equal("账户设置", f.Text);
                Tab(f, 2);
                Tab(f, 0);
                Tab(f, 1);
                // Tab 1 changes the password: the wrong current password is refused, and the right
                // one is confirmed in the red label.
                Submit("OldPassWord", "bad", "NewPassWord", "p2")(f);
                Assert.Equal("当前密码不正确", Error(f).Text);
                Submit("OldPassWord", "p1", "NewPassWord", "p2")(f);
                Assert.Equal("密码已修改", Error(f).Text);
                Tab(f, 2);
                // Tab 2 renames the login using the new password and updates the registry; tab 3
                // then switches to another account.
                Submit("PassWord", "p2", "NewUserName", name + "n")(f);
                Assert.Equal("登录名已改为：" + name + "n", Error(f).Text);
                Assert.Equal(name + "n", Registry.ReadValue("UserName"));
                Tab(f, 3);
                Submit("U", "demo", "P", "1234")(f);
                Assert.Equal("demo", Registry.ReadValue("UserName"));
                Assert.True(f.IsLoad);
            }
        }

        internal static ZIDList Channel(int zid)
        {
            API api = new API();
            // Channels with a ZID above 8 are read from the second page of the channel list, so
            // CurrentPage is set before the request.
            api.CurrentPage = zid > 8 ? 2 : 1;
            // Single throws unless exactly one channel on that page has the ZID.
            return api.ReturnZIDList(1).zidLists.Single(z => z.ZID == zid);
        }

        /// <summary>A channel's form, shown, with the list or search it opened.</summary>
        internal static ZForm Open(int zid)
        {
            ZForm form = new ZForm(Channel(zid));
            // BackMenuText sets the menu item the tests click to close the form.
            form.BackMenuText = "返回首页";
            form.Show();
            return form;
        }

        internal static T View<T>(Form form) where T : Control
        {
            TabControl tabs = form.Controls.OfType<TabControl>().SingleOrDefault();
            // With tabs, only the shown tab's controls are searched; otherwise the form's own.
            Control.ControlCollection controls = tabs == null ? form.Controls : tabs.TabPages[tabs.SelectedIndex].Controls;
            T view = null;
            // Takes the last visible control of that type, waiting until one exists.
            Ui.Until(() => (view = controls.OfType<T>().LastOrDefault(c => c.Visible)) != null);
            return view;
        }

        [Fact]
        public void ChannelOpensFromHomeWithItsTabs()
        {
            // Logged out, the tapped channel opens after the login.
            TestEnv.Connect();
            // Tapping a channel while logged out opens the login first; once that is submitted,
            // the channel's form opens and is closed.
            using (StartForm home = Home())
                Ui.Run(() => Ui.Click(Buttons(home)[1]), Submit("U", "demo", "P", "1234"), f => { Assert.Equal("黄页", f.Text); f.Close(); });
            TestEnv.Connect("demo", "1234");
            using (StartForm home = Home())
                Ui.Run(() => Ui.Click(Buttons(home)[0]), f =>
                {
                    TabControl tabs = f.Controls.OfType<TabControl>().Single();
                    // Channel 1 has four tabs and opens on the first. Tab 3 signs in and shows a
                    // message, and returning to tab 0 disposes the old list and builds a new one
                    // with the same rows.
                    Assert.Equal(new[] { "新闻", "搜索", "网页", "签到" }, tabs.TabPages.Cast<TabPage>().Select(t => t.Text));
                    Assert.Equal(0, tabs.SelectedIndex);
                    CList first = View<CList>(f);
                    Assert.Equal("国内", Rows(first)[0]);
                    Ui.Run(() => tabs.SelectedIndex = 3, Ui.Message("签到成功，您已签到"));
                    tabs.SelectedIndex = 0;
                    Assert.True(first.IsDisposed);
                    Assert.Equal("国内", Rows(View<CList>(f))[0]);
                    Menu(f, "返回首页").PerformClick();
                });
            // Channel 2 has no populated tab control, so its list sits on the form itself; the
            // back menu item disposes the form.
            ZForm single = Open(2);
            Assert.Null(single.Controls.OfType<TabControl>().SingleOrDefault(t => t.TabPages.Count > 0));
            Assert.Equal(new[] { "订票热线", "天气预报电话", "铁路网站" }, Rows(View<CList>(single)));
            Menu(single, "返回首页").PerformClick();
            Assert.True(single.IsDisposed);
        }

        [Fact]
        public void ContentListGoesIntoCategoriesPagesAndBack()
        {
            TestEnv.Connect("demo", "1234");
            using (ZForm f = Open(1))
            {
                CList list = View<CList>(f);
                // Tapping a category replaces the rows in place with a back row, the category's
                // rows and a show-more row, and fills the menu with the row actions.
                Assert.Equal(new[] { "国内", "国际", "专题", "我的收藏", "暂无内容" }, Rows(list));
                Assert.NotNull(Menu(f, "搜索"));
                Tap(list, "国内");
                Ui.Until(() => Rows(list)[0] == "返回上级");
                Assert.Equal(new[] { "返回上级", "北京新闻", "全国铁路客运量创新高", "天津港吞吐量增长", "上海举办国际进口博览会", "杭州西湖游客增多", "显示更多>>" }, Rows(list));
                Assert.Equal(new[] { "收藏", "下载", "原网页", "专题", "浏览" }, Menu(f, "菜单").MenuItems.Cast<MenuItem>().Select(m => m.Text));
                // Show more appends the next page, so three more rows appear from index 6; the
                // back row then restores the top level.
                Tap(list, "显示更多>>");
                Ui.Field<ListBox2>(list, "Lb").SelectedIndex = 2;
                Ui.Until(() => Rows(list).Length == 9);
                Assert.Equal(new[] { "全国冬小麦长势良好", "上海新建三所学校", "天津新建滨海公园" }, Rows(list).Skip(6));
                Tap(list, "返回上级");
                Ui.Until(() => Rows(list)[0] == "国内");
                // An empty category shows a message and leaves a single row tagged E.
                Ui.Run(() => { Tap(list, "暂无内容"); Ui.Until(() => Rows(list).Length == 1); }, Ui.Message("这个栏目还没有内容，请稍后再来。"));
                Assert.Equal("E", List(list).Items[0].Tag);
            }
        }

        [Fact]
        public void RowActionsRunByTheirType()
        {
            TestEnv.Connect("demo", "1234");
            using (ZForm f = Open(1))
            {
                CList list = View<CList>(f);
                Tap(list, "国内");
                Ui.Until(() => Rows(list)[0] == "返回上级");
                // Index 2 is the first news row. Clicking it opens a ShowWeb window, and the menu
                // actions then collect it, open its source page in ShowHtml, download it through
                // the browser and open a topic list in place.
                List(list).SelectedIndex = 2;
                Ui.Run(() => Ui.Click(List(list)), w => { Assert.IsType<ShowWeb>(w); Assert.Equal("全国铁路客运量创新高", w.Text); w.Close(); });
                Ui.Run(() => Menu(f, "收藏").PerformClick(), Ui.Message("已收藏：全国铁路客运量创新高"));
                Ui.Run(() => Menu(f, "原网页").PerformClick(), w => { Assert.IsType<ShowHtml>(w); Assert.Equal("铁路出行指南", w.Text); w.Close(); });
                List(list).SelectedIndex = 2;
                string launched = TestEnv.NativeStderr(() => Ui.Run(() => Menu(f, "下载").PerformClick(), Ui.Message("您将要打开手机浏览器下载文件")));
                Assert.Equal("CreateProcess iexplore.exe " + TestEnv.Service.BaseUrl + "/files/n1.txt\n", launched);
                Menu(f, "专题").PerformClick();
                Ui.Until(() => Rows(list).Contains("专题：年终盘点"));
                Assert.Equal("返回上级", Rows(list)[0]);
            }
            // A new form opens the favourites, which now hold the collected item; cancelling it
            // there is confirmed with a message.
            using (ZForm f = Open(1))
            {
                CList list = View<CList>(f);
                Tap(list, "我的收藏");
                Ui.Until(() => Rows(list).Contains("全国铁路客运量创新高"));
                List(list).SelectedIndex = 1;
                Ui.Run(() => Menu(f, "取消收藏").PerformClick(), Ui.Message("已取消收藏"));
            }
        }

        [Fact]
        public void ContactRowsDialAndOpenTheBrowser()
        {
            TestEnv.Connect("demo", "1234");
            using (ZForm f = Open(2))
            {
                CList list = View<CList>(f);
                // Dialling is reported on Console.Error, so stderr is captured into a StringWriter
                // and restored in finally even if the run fails.
                StringWriter dialled = new StringWriter();
                TextWriter stderr = Console.Error;
                Console.SetError(dialled);
                try { Ui.Run(() => Tap(list, "订票热线"), Ui.Message("您将要拨打号码：01012345678")); }
                finally { Console.SetError(stderr); }
                Assert.Equal("Dial 01012345678", dialled.ToString().Trim());
                // Browser launches go through the native layer, whose stderr output
                // TestEnv.NativeStderr collects and returns.
                string launched = TestEnv.NativeStderr(() => Ui.Run(() => Tap(list, "铁路网站"), Ui.Message("您将要打开手机浏览器访问")));
                Assert.Equal("CreateProcess iexplore.exe " + TestEnv.Service.BaseUrl + "/pages/rail.html\n", launched);
            }
        }
}
}
