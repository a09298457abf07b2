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
            if (!notice)
                Registry.WriteValue("LastNotifyCheck", DateTime.Now.ToString());
            StartForm form = new StartForm(arg);
            form.Show();
            Ui.Until(() => Buttons(form).Length > 0 || RetryShown(form));
            return form;
        }

        internal static AlphaImageButton[] Buttons(StartForm form)
        {
            return form.Controls.OfType<AlphaPanel>().SelectMany(p => p.Controls.OfType<AlphaImageButton>()).ToArray();
        }

        static bool RetryShown(StartForm form)
        {
            return form.Controls.OfType<Button>().Any(b => b.Visible && b.Text == "点此重新尝试连接网络");
        }

        internal static MenuItem Menu(Form form, string text)
        {
            Func<Menu.MenuItemCollection, MenuItem> find = null;
            find = items => items.Cast<MenuItem>().Select(m => m.Text == text ? m : find(m.MenuItems)).FirstOrDefault(m => m != null);
            return find(form.Menu.MenuItems);
        }

        /// <summary>An answer for UserLoginForm: fills the text boxes of the shown tab by their Tag and submits.</summary>
        internal static Action<Form> Submit(params string[] tagValues)
        {
            return f =>
            {
                Ui.Until(() => Page(f).Controls.OfType<Button2>().Any());
                for (int i = 0; i < tagValues.Length; i += 2)
                    Page(f).Controls.OfType<TextBox2>().Single(t => (string)t.Tag == tagValues[i]).Text = tagValues[i + 1];
                Page(f).Controls.OfType<Button2>().Single().PerformClick();
            };
        }

        internal static TabPage Page(Form f)
        {
            TabControl tabs = f.Controls.OfType<TabControl>().Single();
            return tabs.TabPages[tabs.SelectedIndex];
        }

        internal static ListBox2 List(Control c)
        {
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
            lb.SelectedIndex = lb.Items.ToList().FindIndex(i => i.Text == text);
            Ui.Click(lb);
        }

        [Fact]
        public void StartRunsOneInstance()
        {
            TestEnv.Connect();
            ProcessStartInfo start = new ProcessStartInfo("mono", "CalraRel.exe") { WorkingDirectory = TestEnv.Dir, UseShellExecute = false, RedirectStandardError = true };
            using (Process first = Process.Start(start))
            {
                try
                {
                    Ui.Until(() => first.HasExited || File.Exists("/tmp/coredll-event-CalraRelEvent"));
                    System.Threading.Thread.Sleep(1000);
                    using (Process second = Process.Start(start))
                        Assert.True(second.WaitForExit(20000));
                    Assert.False(first.HasExited);
                }
                finally
                {
                    first.Kill();
                }
            }
        }

        [Fact]
        public void HomeScreenShowsTheChannelsFromTheServiceWithCachedIcons()
        {
            TestEnv.Connect("demo", "1234");
            string icons = Path.Combine(TestEnv.Dir, "iconcache");
            if (Directory.Exists(icons))
                Directory.Delete(icons, true);
            using (StartForm form = Home())
            {
                Assert.Equal(new[] { "新闻", "黄页", "阅读", "帮助", "体育" }, Buttons(form).Select(b => b.Text));
                Assert.True(File.Exists(Path.Combine(TestEnv.Dir, "cache", "zidlist.xml")));
                Assert.Equal(5, Directory.GetFiles(icons).Length);
                Assert.Equal(Ui.Field<int>(form, "ItemWidth"), Image.FromFile(Directory.GetFiles(icons)[0]).Width);

                Buttons(form)[0].Focus();
                typeof(Control).GetMethod("OnKeyUp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(Buttons(form)[0], new object[] { new KeyEventArgs(Keys.Right) });
                Assert.True(Buttons(form)[1].Focused);
            }
        }

        [Fact]
        public void HomeScreenCacheIsDroppedWhenLoggedOut()
        {
            TestEnv.Connect();
            string cache = Path.Combine(TestEnv.Dir, "cache", "zidlist.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(cache));
            File.WriteAllText(cache, "<Zendenex><Items><Item><ZID>9</ZID><ZName>旧的</ZName></Item></Items></Zendenex>");
            using (StartForm form = Home())
                Assert.Equal("新闻", Buttons(form)[0].Text);
        }

        [Fact]
        public void HomeScreenRetriesWhenTheServiceIsDown()
        {
            TestEnv.Connect();
            TestEnv.WriteConfig("apiHeadURL", "http://127.0.0.1:" + TestEnv.FreePort());
            using (StartForm form = Home())
            {
                Assert.Equal("频道加载失败，请确认您的手机网络", form.Controls.OfType<AlphaLabel>().Single().Text);
                TestEnv.WriteConfig("apiHeadURL", TestEnv.Service.BaseUrl);
                form.Controls.OfType<Button>().Single().PerformClick();
                Ui.Until(() => Buttons(form).Length == 5);
            }
        }

        [Fact]
        public void UpdateNoticeIsShownOnceAndItsDownloadGoesToTheBrowser()
        {
            TestEnv.Connect();
            Ui.Run(() => Home(notice: true).Dispose(), Ui.Message("欢迎使用，每天都有新内容。", DialogResult.OK));
            Assert.Equal("1", Registry.ReadValue("LastNotifyID"));
            Registry.WriteValue("LastNotifyCheck", "");
            string launched = TestEnv.NativeStderr(() => Ui.Run(() => Home(notice: true).Dispose(), Ui.Message("新版本1.1已发布", DialogResult.Yes)));
            Assert.Equal("CreateProcess iexplore.exe " + TestEnv.Service.BaseUrl + "/files/update.cab\n", launched);
            Assert.Equal("1", Registry.ReadValue("LastNotifyID"));
        }

        [Fact]
        public void BackgroundRegistrationStoresTheNewAccount()
        {
            TestEnv.Connect();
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
                Assert.False(Menu(form, "频道设置").Enabled);
                Assert.False(Menu(form, "最新内容").Enabled);
                Ui.Run(() => Menu(form, "登录注册").PerformClick(), Submit("U", "demo", "P", "1234"));
                Assert.True(Menu(form, "频道设置").Enabled);
                Assert.True(Menu(form, "账户设置").Enabled);
                Menu(form, "注销登录").PerformClick();
                Assert.Equal("", Registry.ReadLoginStr());
                Assert.NotNull(Menu(form, "登录注册"));
                Assert.False(Menu(form, "订阅管理").Enabled);
                Ui.Run(() => Menu(form, "退出程序").PerformClick(), Ui.Message("您确定要退出CalraRel吗?", DialogResult.Cancel));
                Assert.True(form.Visible);
            }
        }
    }
}
