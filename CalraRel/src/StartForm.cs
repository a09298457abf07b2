/*
 * Shows the app's start screen: a splash with a status line while a worker thread fetches the
 * channel list, checks for update notices and can auto-register, then a scrollable grid of icon
 * buttons, one per channel, with a logo, background and settings menu. StartForm_Load sizes the
 * layout from the screen and starts GetZIDList. The worker reports back through invoker, and
 * LoadOK removes the splash and calls InitializeNewComponent, which builds the menu and calls
 * RepeatLoadZIDList to lay out the grid. The worker and the UI thread share _zidLists, loginStr
 * and the three notice fields. isLoad tells RepeatLoadZIDList to refetch instead of reusing
 * _zidLists, and index tracks the focused button for keypad moves and scrolling.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Reflection;
using OpenNETCF.Windows.Forms;
using OpenNETCF.Drawing.Imaging;
using AlphaMobileControls;
using DalnoVel;
using CalraRel.ZList;
using Microsoft.WindowsMobile.PocketOutlook;
using System.IO;
using System.Threading;


namespace CalraRel
{
    public class StartForm : AlphaForm
    {
        /// <summary>
        /// ID returned by the notice check. It is written to the registry as LastNotifyID once the
        /// user dismisses the notice for good, and the notice is shown only when this is above
        /// zero.
        /// </summary>
        private int GetLastNotifyID = 0;
        /// <summary>
        /// Text of the first notice item, set on the worker thread and read by
        /// InitializeNewComponent on the UI thread. It is cleared after it has been shown, so a
        /// rebuild after rotation doesn't show it again.
        /// </summary>
        private string NotifyTxt = "";
        /// <summary>
        /// Trimmed download address of the notice. When it is empty the notice gets OK/Cancel;
        /// otherwise it gets Yes/No/Cancel, with Yes opening it.
        /// </summary>
        private string DownURL = "";

        /// <summary>
        /// Marshals status updates from the GetZIDList thread to the UI thread. LoadOK disposes it
        /// and sets it to null, so every use checks for null, and retryBtn_Click creates it again.
        /// </summary>
        private UISafeInvoker invoker = new UISafeInvoker();
        /// <summary>
        /// Channels from the last fetch. Each button's Tag is its zero-based position in this list.
        /// </summary>
        private List<ZIDList> _zidLists;
        /// <summary>
        /// Start argument, "New" or "Login", consumed once by InitializeNewComponent to open that
        /// dialog straight away.
        /// </summary>
        private string _arg = "";
        /// <summary>
        /// One-based position of the focused channel button. It equals the button's child index in
        /// pnl, because the logo is moved to index 0.
        /// </summary>
        private int index = 1;
        /// <summary>
        /// Scroll step in pixels used for keypad navigation, set in RepeatLoadZIDList from the item
        /// width and margin.
        /// </summary>
        private int items;
        /// <summary>
        /// Horizontal gap between buttons, derived in StartForm_Load from the form width and
        /// ItemWidth.
        /// </summary>
        private int ItemMarginLeft;

        /// <summary>
        /// Form width at the last layout. OnPaint compares against it to rebuild the grid after the
        /// width changes.
        /// </summary>
        private int PreFormWidth;

        private int ButtonWidth;
        private int ButtonHeight;
        /// <summary>
        /// Spacing that grows with screen size (5, 8 or 15) and feeds into ButtonWidth and
        /// ButtonHeight.
        /// </summary>
        private int ItemMarginBottom = 5;

        private int ItemLabelHeight = 10;
        /// <summary>
        /// Icon edge length in pixels. It is also used for the "WxH" size string substituted into
        /// each icon URL.
        /// </summary>
        private int ItemWidth = 48;
        
        private ZIDManage fm;
        
        private string currentPath = string.Empty;
        private string corpID = string.Empty;
        private string softName = string.Empty;

        /// <summary>
        /// When true, the next RepeatLoadZIDList call fetches the list again and resets focus to
        /// the first button. RepeatLoadZIDList clears it after each layout.
        /// </summary>
        private bool isLoad;

        /// <summary>
        /// Logo resource size (64, 96 or 128). It picks both the top logo image and the "MenuTop"
        /// config key that gives the grid's first row offset.
        /// </summary>
        private int topLogoSize = 64;
        private int ZIDMarginTop = 5;
        private int logoMarginLeft;
        private int logoWidth;
        private int logoHeight;

        /// <summary>
        /// Login string read from the registry. An empty value means logged out; it gates channel
        /// opening and the enabled state of menu items.
        /// </summary>
        private string loginStr = "";
        /// <summary>
        /// Holds the encoded background bitmap handed to AlphaImage.CreateFromStream.
        /// InitializeComponent fills it for the splash, and RepeatLoadZIDList replaces it with a
        /// new stream for each grid background.
        /// </summary>
        private MemoryStream ms = new MemoryStream();

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem MISetting;
        public System.Windows.Forms.MenuItem miUserOption;
        private System.Windows.Forms.MenuItem miLogin;
        private System.Windows.Forms.MenuItem MIExit;
        private System.Windows.Forms.MenuItem MIMyOption;
        private System.Windows.Forms.MenuItem MIMyZendenex;
        private System.Windows.Forms.MenuItem MINotifyOption;
        private System.Windows.Forms.MenuItem MICallPhone;
        private System.Windows.Forms.MenuItem MIZIDManage;
        private System.Windows.Forms.MenuItem MIManageDZ;
        private AlphaMobileControls.AlphaPictureBox LogoPB;
        private AlphaMobileControls.AlphaPanel pnl;
        private System.ComponentModel.IContainer components;
        private AlphaMobileControls.AlphaLabel StatusLb;
        private System.Windows.Forms.Button retryBtn;
        private AlphaMobileControls.AlphaPictureBox bgpb;

        #region System Component

        public StartForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps arg for InitializeNewComponent, which opens the matching dialog once the grid is
        /// built.
        /// </summary>
        public StartForm(string arg)
        {
            this._arg = arg;
            InitializeComponent();
        }

        /// <summary>
        /// Chooses sizes from the screen, measures the logo, then starts the list fetch on a
        /// background thread so the splash stays responsive.
        /// </summary>
        private void StartForm_Load(object sender, EventArgs e)
        {
            corpID = ConfigurationSettings.AppSettings["CorpID"].ToString();
            softName = ConfigurationSettings.AppSettings["ZendenexName"].ToString();
            PreFormWidth = this.Width;
            // Three size tiers: above 320 wide, above 240 wide, and the field defaults (logo 64,
            // item 48, bottom margin 5) otherwise.
            if (this.Width > 320) {
                topLogoSize = 128;
                ZIDMarginTop = 15;
                ItemMarginBottom = 15;
                if (this.Height > 640) {
                    ItemWidth = 128;
                } else {
                    ItemWidth = 96;
                }
                if (corpID == "5") {
                    ItemWidth = 64;
                }
            } else if (this.Width > 240) {
                topLogoSize = 96;
                ZIDMarginTop = 10;
                ItemWidth = 64;
                ItemMarginBottom = 8;
            }
            
            // Splits the space left by three icons into four gaps and keeps 70% of one. For a
            // 240-wide form with 48-pixel items: (240 - 144) / 4 = 24, and 24 * 0.7 = 16.8, which
            // truncates to 16.
            ItemMarginLeft = (int)(((this.Width - (ItemWidth * 3)) / 4) * 0.7);

            // Button size wraps the icon, the label and the margins. At 240 wide: ButtonWidth = 48
            // + 10 + 5 * 2 = 68 and ButtonHeight = 68 + 10 = 78; when corpID is "5" the margin
            // counts three times instead of two.
            ButtonWidth = ItemWidth + ItemLabelHeight + ItemMarginBottom * 2;
            if (corpID == "5") {
                ButtonWidth = ItemWidth + ItemLabelHeight + ItemMarginBottom * 3;
            }
            ButtonHeight = ButtonWidth + ItemMarginBottom * 2;
            // If the logo resource can't be read, fixed fallback sizes are set and the method
            // returns early, so loginStr isn't read and the list thread isn't started.
            try {
                Bitmap m = new Bitmap(GetType().Assembly.GetManifestResourceStream("CalraRel.Images.top" + topLogoSize + ".png"));
                logoWidth = m.Width;
                logoHeight = m.Height;
            } catch (Exception) {
                logoWidth = 180;
                logoHeight = 40;
                return;
            }
            // Centres the logo horizontally.
            logoMarginLeft = (this.Width - logoWidth) / 2;
            
            this.loginStr = DalnoVel.Registry.ReadLoginStr();
            Thread m_th = new Thread(GetZIDList);
            m_th.Start();
        }
        #endregion

        #region 初始载入首页软键
        private void GetCacheFiles()
        {
            // Resolves the folder holding the running assembly. The cache and icon cache folders
            // are created under it.
            currentPath = System.IO.Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
        }

        /// <summary>
        /// Runs on a worker thread. It fetches the channel list (using a cached XML file), records
        /// any update notice, optionally auto-registers, and then posts LoadOK, or ErrorStatusLb on
        /// failure. It touches controls only through invoker.
        /// </summary>
        private void GetZIDList()
        {
            this.GetCacheFiles();
                         
            API api = new API();
            string direct = currentPath + @"\cache\";
            if (!Directory.Exists(direct)) {
                try {
                    Directory.CreateDirectory(direct);
                } catch (Exception) { }
            }
            api.CacheFile = currentPath + @"\cache\zidlist.xml";
            // With no saved login, the cached list is deleted so the list is fetched fresh instead
            // of reusing a list cached for an earlier login.
            if (loginStr == string.Empty) {
                File.Delete(api.CacheFile);
            }
            api.CacheTime = 24 * 60;
            ZIDListInfo zidListInfo = api.ReturnZIDList(0, 0);
            api.ResetCache();
            // A null result is taken as a network failure; the message goes to the UI thread as
            // the event sender and the retry button is shown.
            if (zidListInfo == null) {
                if (invoker != null) {
                    invoker.BeginInvoke(new EventHandler(this.ErrorStatusLb), "频道加载失败，请确认您的手机网络", EventArgs.Empty);
                }
            } else {
                if (zidListInfo.statusInfo.Status) {
                    this._zidLists = zidListInfo.zidLists;

                    //Icon Cache

                    direct = currentPath + @"\iconcache\";
                    if (!Directory.Exists(direct)) {
                        try {
                            Directory.CreateDirectory(direct);
                        } catch (Exception) { }
                    }
                    // Posts one status message per channel name. The icon files themselves are
                    // downloaded later, in RepeatLoadZIDList.
                    foreach (ZIDList zid in _zidLists) {
                        if (invoker != null) {
                            invoker.BeginInvoke(new EventHandler(this.ChangeStatusLb), "正在缓存频道图标：" + zid.ZName, EventArgs.Empty);
                        }
                    }
                    string LastNotifyCheck = Registry.ReadValue("LastNotifyCheck");
                    // Checks for notices at most once every 24 hours, using the time stored under
                    // LastNotifyCheck; an empty value means it has never been checked.
                    if (LastNotifyCheck == "" || SFun.GetQueryDateTime(LastNotifyCheck).AddHours(24) < System.DateTime.Now) {
                        if (invoker != null) {
                            invoker.BeginInvoke(new EventHandler(this.ChangeStatusLb), "正在检测软件更新提示", EventArgs.Empty);
                        }
                        string CurrentVersion = ConfigurationSettings.AppSettings["SoftVersion"].ToString();
                        int LastNotifyID = SFun.GetQueryInt(Registry.ReadValue("LastNotifyID"));
                        // Sends the current version and the last dismissed notice ID, so notices
                        // already dismissed can be left out. Only the first returned item is kept.
                        NotifyInfo notifyInfo = api.ReturnNotifyInfo(CurrentVersion, LastNotifyID);
                        if (notifyInfo != null && notifyInfo.NotifyItems.Count > 0) {
                            NotifyTxt = notifyInfo.NotifyItems[0].NotifyTxt;
                            DownURL = notifyInfo.NotifyItems[0].DownURL.Trim();
                            GetLastNotifyID = notifyInfo.NewLastID;
                        }
                        Registry.WriteValue("LastNotifyCheck", DateTime.Now.ToString());
                    }
                    // When the BackgroundAutoReg config flag is "1", a non-empty login from the
                    // auto-registration call replaces the saved credentials and login string
                    // before the grid is built.
                    if (ConfigurationSettings.AppSettings["BackgroundAutoReg"].ToString() == "1") {
                        AutoRegStatusInfo autoReg = api.ReturnAutoLoginInfo();
                        if (autoReg != null && !String.IsNullOrEmpty(autoReg.LoginStr)) {
                            this.loginStr = autoReg.LoginStr;
                            DalnoVel.Registry.WriteValue("UserName", autoReg.UserName);
                            DalnoVel.Registry.WriteValue("Password", autoReg.PassWord);
                            DalnoVel.Registry.WriteLoginStr(loginStr);
                        }
                    }
                    if (invoker != null) {
                        invoker.BeginInvoke(new EventHandler(this.LoadOK), null, EventArgs.Empty);
                    }
                } else {
                    //错误登录状态
                    try {
                        File.Delete(api.CacheFile);
                    } catch { }
                    if (invoker != null) {
                        invoker.BeginInvoke(new EventHandler(this.ErrorStatusLb), zidListInfo.statusInfo.ReturnCode, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread through invoker; the message arrives as the sender argument.
        /// </summary>
        private void ChangeStatusLb(object sender, EventArgs e)
        {
            this.StatusLb.Text = (string)sender;
        }

        private void ErrorStatusLb(object sender, EventArgs e)
        {
            this.StatusLb.Text = (string)sender;
            retryBtn.Visible = true;
        }

        /// <summary>
        /// Switches from splash to main screen on the UI thread. It drops the invoker, detaches the
        /// splash's retry button and Load handler, then builds the grid from the _zidLists the
        /// worker stored.
        /// </summary>
        private void LoadOK(object sender, EventArgs e)
        {
            invoker.Dispose();
            invoker = null;
            retryBtn.Click -= new System.EventHandler(this.retryBtn_Click);
            retryBtn = null;
            this.Load -= new System.EventHandler(this.StartForm_Load);
            InitializeNewComponent();
        }

        /// <summary>
        /// Restarts the fetch on a new worker thread. The invoker is recreated first because LoadOK
        /// may already have disposed it when the retry button came from a failed RepeatLoadZIDList.
        /// </summary>
        private void retryBtn_Click(object sender, EventArgs e)
        {
            if (invoker == null) {
                invoker = new UISafeInvoker();
            }
            retryBtn.Visible = false;
            StatusLb.Text = "正在载入频道清单……";
            Thread m_th = new Thread(GetZIDList);
            m_th.Start();
        }
        #endregion
        #region 首页界面
        
        /// <summary>
        /// Detects a width change, such as a screen rotation, during painting and rebuilds the
        /// whole screen to the new width. Any exception from the rebuild is swallowed.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            try {
                if (PreFormWidth != this.Width) {
                    InitializeNewComponent();
                    PreFormWidth = this.Width;
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// Builds the main screen: disposes every existing control, creates a fresh menu shaped by
        /// config and login state, lays out the grid, then handles the start argument and any
        /// pending notice. It runs after LoadOK and again after each width change.
        /// </summary>
        private void InitializeNewComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartForm));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.MISetting = new MenuItem();
            this.miUserOption = new MenuItem();
            this.MIMyOption = new MenuItem();
            this.MIMyZendenex = new System.Windows.Forms.MenuItem();
            this.MINotifyOption = new System.Windows.Forms.MenuItem();
            this.MIExit = new MenuItem();
            this.MIZIDManage = new System.Windows.Forms.MenuItem();
            this.MIManageDZ = new System.Windows.Forms.MenuItem();
            this.miLogin = new System.Windows.Forms.MenuItem();
            this.MICallPhone = new System.Windows.Forms.MenuItem();
            this.LogoPB = new AlphaMobileControls.AlphaPictureBox();
            this.pnl = new AlphaMobileControls.AlphaPanel();
            this.SuspendLayout();

            // Iterates over a copy because disposing a control removes it from Controls, which
            // would change the collection during enumeration.
            foreach (Control c in new System.Collections.ArrayList(this.Controls)) {
                c.Dispose();
            }
            #region MainMenu

            // Config flags ("1" to include) decide which menu items exist; SetSettingMenu then
            // sets the login item's text and enables or disables the others.
            if (ConfigurationSettings.AppSettings["HasNew"].ToString() == "1") {
                mainMenu1.MenuItems.Add(MIMyZendenex);
            }
            mainMenu1.MenuItems.Add(MISetting);

            MISetting.MenuItems.Add(MIManageDZ);
            if (ConfigurationSettings.AppSettings["HasOption"].ToString() == "1") {
                MISetting.MenuItems.Add(MIMyOption);
            }
            if (DalnoVel.Registry.ReadValue("HasChecker") == "1") {
                MISetting.MenuItems.Add(MINotifyOption);
            }
            if (ConfigurationSettings.AppSettings["HasUser"].ToString() == "1"){
                MISetting.MenuItems.Add(miUserOption);
            }
            MISetting.MenuItems.Add(MIZIDManage);
            MISetting.MenuItems.Add(miLogin);
            SetSettingMenu();
            miUserOption.Text = "账户设置";
            miUserOption.Click += new System.EventHandler(this.MIUserLogin_Click);
            MISetting.MenuItems.Add(MIExit);
            
            MISetting.Text = "菜单";
            MIZIDManage.Text = "频道设置";
            if (corpID != "0") {
                MIZIDManage.Text = "更多频道";
            }
            MIZIDManage.Click += new System.EventHandler(this.MIZIDManage_Click);
            MIManageDZ.Text = DalnoVel.ConfigurationSettings.AppSettings["DzManageName"].ToString();
            MIManageDZ.Click += new System.EventHandler(this.MIManageDZ_Click);
            MIMyOption.Text = DalnoVel.ConfigurationSettings.AppSettings["ZendenexName"].ToString() + "设置";
            MIMyOption.Click += new System.EventHandler(this.MIAllSetting_Click);

            MIMyZendenex.Text = DalnoVel.ConfigurationSettings.AppSettings["DzNewName"].ToString();
            MIMyZendenex.Click += new System.EventHandler(this.MIMyZendenex_Click);
            MICallPhone.Text = "打电话";
            MICallPhone.Click += new System.EventHandler(this.MICallPhone_Click);

            miLogin.Click += new System.EventHandler(this.MILogin_Click);

            MIExit.Text = "退出程序";
            MIExit.Click += new System.EventHandler(this.MIExit_Click);
            MINotifyOption.Text = "通知设置";
            MINotifyOption.Click += new System.EventHandler(this.MINotifyOption_Click);
            
            #endregion
            
            this.Menu = this.mainMenu1;
            this.Name = "ZListForm";
            this.Text = DalnoVel.ConfigurationSettings.AppSettings["ZendenexName"].ToString() + " " + DalnoVel.ConfigurationSettings.AppSettings["VersionName"].ToString();
            // Each handler is removed before it is added again, so repeated rebuilds leave exactly
            // one subscription.
            this.Deactivate -= new System.EventHandler(this.ZListForm_Deactivate);
            this.Deactivate += new System.EventHandler(this.ZListForm_Deactivate);
            this.Activated -= new EventHandler(this.ZListForm_Activated);
            this.Activated += new EventHandler(this.ZListForm_Activated);
            this.Closing -= new System.ComponentModel.CancelEventHandler(this.ZListForm_Closing);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ZListForm_Closing);

            RepeatLoadZIDList();

            // The argument is cleared before use, so a rebuild after rotation doesn't open the
            // dialog again.
            string arg = this._arg;
            this._arg = "";
            if (arg == "New") {
                using (MainMyNew fm = new MainMyNew()) {
                    fm.Owner = this;
                    this.Text = fm.Text;
                    fm.ShowDialog();
                    this.Text = softName;
                }
            } else if (arg == "Login") {
                using (UserLoginForm fu = new UserLoginForm()) {
                    fu.Owner = this;
                    this.Text = fu.Text;
                    fu.ShowDialog();
                    this.Text = softName;
                    this.isLoad = fu.IsLoad;
                }
                if (this.isLoad) {
                    RefreshStartForm();
                    SetSettingMenu();
                }
            }
            // With no download address, OK dismisses the notice for good by storing its ID. With
            // an address, Yes opens it, No just closes, and Cancel stores the ID so it isn't shown
            // again.
            if (this.NotifyTxt != "" && this.GetLastNotifyID > 0) {
                if (this.DownURL == "") {
                    if (MessageBox.Show(this.NotifyTxt + "\r\n（选择确定不再显示此提示）", ConfigurationSettings.AppSettings["ZendenexName"].ToString() + "提醒",
                        MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1) == DialogResult.OK) {
                        Registry.WriteValue("LastNotifyID", this.GetLastNotifyID.ToString());
                    }
                } else {
                    DialogResult dlgResult = MessageBox.Show(this.NotifyTxt + "\r\n（选择“是”下载更新包，选择“否”暂时不下载，选择“取消”不再提醒）", ConfigurationSettings.AppSettings["ZendenexName"].ToString() + "提醒",
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                    if (dlgResult == DialogResult.Yes) {
                        WMCore.OpenPIE(this.DownURL);
                    } else if (dlgResult == DialogResult.Cancel) {
                        Registry.WriteValue("LastNotifyID", this.GetLastNotifyID.ToString());
                    }
                }
                this.NotifyTxt = "";
            }
            ControlGetFocus();
        }

        #endregion
        #region 载入ZID List
        /// <summary>
        /// Lays out the channel grid, background and logo inside pnl, and restores the scroll
        /// position for index. When isLoad is set it fetches the list again first; if that returns
        /// null it shows a new status label and retry button instead of the grid.
        /// </summary>
        private void RepeatLoadZIDList()
        {
            try {
                if (this.isLoad) {
                    this.index = 1;
                    ZIDListInfo zidListInfo;
                    API api = new API();
                    zidListInfo = api.ReturnZIDList(0, 0);
                    new API().ResetCache();
                    if (zidListInfo == null) {

                        this.StatusLb = new AlphaLabel();
                        this.StatusLb.Location = new System.Drawing.Point(10, 5);
                        this.StatusLb.Size = new System.Drawing.Size(this.Width - 20, 40);
                        this.StatusLb.Name = "StatusLb";
                        this.StatusLb.Text = "频道加载失败，请确认您的手机网络";
                        this.retryBtn = new Button();
                        this.retryBtn.Size = new System.Drawing.Size(152, 20);
                        this.retryBtn.Location = new Point(10, 25);
                        this.retryBtn.Text = "点此重新尝试连接网络";
                        this.Controls.Add(this.retryBtn);
                        this.Controls.Add(this.StatusLb);
                        this.retryBtn.Visible = true;
                        this.retryBtn.Click += new System.EventHandler(this.retryBtn_Click);
                        return;
                    } else {
                        this._zidLists = zidListInfo.zidLists;
                    }
                }

                // Rows start at the MenuTop offset from config for the current logo size, so the
                // first row sits below the logo.
                int itemX = ItemMarginLeft;
                int itemY = SFun.GetQueryInt(ConfigurationSettings.AppSettings["MenuTop" + topLogoSize]);
                
                string directImg = System.IO.Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath) + @"\iconcache\";
                int i = 0;
                try {        
                    foreach (ZIDList zid in _zidLists) {
                        string localFile = string.Empty;
                        // The icon cache file name is the MD5 of the icon URL with the size filled
                        // in, with any "/" removed so it stays a single file name. An existing
                        // file is reused, and nothing is downloaded again.
                        localFile = directImg + Encrypt.EncryptMD5(zid.ZIMG.Replace("{0}", @ItemWidth + @"x" + @ItemWidth)).Replace("/", "");
                        if (!File.Exists(localFile)) {
                            try {
                                using (WebIF zif = new WebIF(string.Format(zid.ZIMG, @ItemWidth + @"x" + @ItemWidth))) {
                                    Byte[] buffer = zif.WebBytes;

                                    // An empty response writes no file, so the button is left
                                    // without an icon and the download is tried again on the next
                                    // layout.
                                    if (buffer.Length > 0) {
                                        using (FileStream fs = new FileStream(localFile, FileMode.Create)) {
                                            fs.Write(buffer, 0, buffer.Length);
                                            fs.Close();
                                        }
                                    }
                                    buffer = null;
                                }
                            } catch (Exception) {
                                //not server: the button goes without its icon, tried again next load
                            }
                        }

                        AlphaImageButton smb = new AlphaImageButton();

                        if (File.Exists(localFile)) {
                            smb.BackgroundImage = AlphaImage.CreateFromFile(localFile);
                        }
                        smb.ImgWidth = ItemWidth;
                        smb.Location = new System.Drawing.Point(itemX, itemY);
                        smb.Text = SFun.Left(zid.ZName, 8);
                        // The text offset is half the icon width, and names longer than five
                        // characters get 7 extra pixels of height.
                        smb.YMargin = ItemWidth / 2;
                        int itemHeight = 0;
                        if (zid.ZName.Length > 5) {
                            itemHeight = ButtonHeight + 7;
                        } else {
                            itemHeight = ButtonHeight;
                        }
                        smb.Size = new Size(ButtonWidth, itemHeight);
                        this.Font = new Font("宋体", 6.5f, FontStyle.Regular);
                        smb.PushBorder = true;
                        smb.BorderColor = ConfigurationSettings.GetColor("mainFocusColor");
                        // The Tag holds the zero-based list position; menu_Click turns it into the
                        // one-based index.
                        smb.Tag = i;
                        smb.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.menu_Click);
                        smb.Click += new System.EventHandler(this.menu_Click);
                        this.pnl.Controls.Add(smb);
                        // At this point pnl holds only buttons, so Controls[i] is the button just
                        // added.
                        this.pnl.Controls[i].KeyUp += new KeyEventHandler(this.KeyUp_keyEventArg);

                        i++;
                        // Wraps when a further item and its margins wouldn't fit. At 240 wide with
                        // margin 16: x = 16, then 80, then 144; next 144 + 96 + 32 = 272 > 240, so
                        // the next button starts a new row. That gives three per row.
                        if (itemX + ItemWidth * 2 + ItemMarginLeft * 2 > this.Width) {
                            itemX = ItemMarginLeft;
                            itemY += itemHeight;
                        } else {
                            itemX = itemX + ItemWidth + ItemMarginLeft;
                        }
                    }
                } catch (Exception) {
                    return;
                }

                this.pnl.Width = this.Width;
                // When the count is a multiple of three, itemY has already moved past the last
                // row, so only half a button is added; otherwise the partial last row needs a full
                // button height plus half.
                if (i % 3 == 0) {
                    pnl.Height = itemY + ButtonWidth / 2;
                } else {
                    this.pnl.Height = itemY + ButtonWidth + ButtonWidth / 2;
                }
                // The panel is at least as tall as the form; taller content turns on form
                // scrolling.
                if (this.pnl.Height <= this.Height) {
                    this.pnl.Height = this.Height;
                } else {
                    this.AutoScroll = true;
                }

                // Set Background
                System.Drawing.Size imgSize = new Size(this.Width, this.pnl.Height);
                IBitmapImage ibi = OpenNETCF.Drawing.Imaging.ImageUtils.CreateThumbnail(GetType().Assembly.GetManifestResourceStream("CalraRel.Images.bg.png"), imgSize);
                Bitmap bm = OpenNETCF.Drawing.Imaging.ImageUtils.IBitmapImageToBitmap(ibi);

                ms = new MemoryStream();
                bm.Save(ms, ImageFormat.Bmp);
                this.bgpb.Dispose();
                this.bgpb = new AlphaPictureBox();
                this.bgpb.Width = this.Width;
                this.bgpb.Height = this.pnl.Height;
                this.bgpb.Location = new System.Drawing.Point(0, 0);
                this.bgpb.Image = AlphaImage.CreateFromStream(ms);

                this.pnl.Location = new System.Drawing.Point(0, 0);
                this.pnl.Controls.Add(this.bgpb);
                // Moving the background to the back and the logo to the front puts the logo at
                // child index 0 and the buttons at 1..n, which ControlGetFocus relies on.
                this.bgpb.SendToBack();

                LogoPB.Image = AlphaImage.CreateFromResource("CalraRel.Images.top" + topLogoSize + ".png");
                LogoPB.Name = "LogoPB";
                LogoPB.Size = new System.Drawing.Size(logoWidth, logoHeight);
                LogoPB.Location = new System.Drawing.Point(logoMarginLeft, ZIDMarginTop);

                this.pnl.Controls.Add(LogoPB);
                LogoPB.BringToFront();

                // Landscape uses a scroll step 1.3 times larger. The formula scrolls down by the
                // rows above index, at 80% of a step per row; for example, portrait with step 64
                // and index 7 gives (7 / 3 + 1) * 64 * 8 / 10 = 153 pixels.
                if (this.Width > this.Height) {
                    items = (int)((ItemWidth + ItemMarginLeft) * 1.3);
                    
                    if (index / 3 > 1 && index % 3 == 0) {
                        this.AutoScrollPosition = new Point(0, -this.AutoScrollPosition.Y + items * (index / 3) * 8 / 10);
                    } else if (index / 3 >= 1 && index % 3 >= 1) {
                        this.AutoScrollPosition = new Point(0, -this.AutoScrollPosition.Y + items * (index / 3 + 1) * 8 / 10);
                    } else {
                        this.AutoScrollPosition = new Point(0, 0);
                    }
                } else {
                    items = ItemWidth + ItemMarginLeft;

                    if (index / 3 > 1 && index % 3 == 0) {
                        this.AutoScrollPosition = new Point(0, -this.AutoScrollPosition.Y + items * (index / 3) * 8 / 10);
                    } else if (index / 3 >= 1 && index % 3 >= 1) {
                        this.AutoScrollPosition = new Point(0, -this.AutoScrollPosition.Y + items * (index / 3 + 1) * 8 / 10);
                    } else {
                        this.AutoScrollPosition = new Point(0, 0);
                    }
                }
                // Clearing isLoad makes later rebuilds, such as on rotation, reuse _zidLists
                // without fetching again.
                this.isLoad = false;
                this.ResumeLayout(false);
                this.Controls.Add(this.pnl);
                this.pnl.Show();
            } catch (Exception) {
            }
            
        }

        /// <summary>
        /// Moves the one-based index with the keypad in a three-column grid and scrolls by one step
        /// when focus crosses a row boundary. Moving past either end goes back to the first button
        /// at the top.
        /// </summary>
        private void KeyUp_keyEventArg(object sender, KeyEventArgs e)
        {
            try {
                switch (e.KeyCode) {
                    case System.Windows.Forms.Keys.Left:
                        this.index--;
                        if (this.index < 1) {
                            this.index = 1;
                            this.AutoScrollPosition = new Point(0, 0);
                        } else {
                            // Stepping left from the start of a row (for example 4 to 3) lands on
                            // the previous row, so the view scrolls up one step.
                            if (this.index % 3 == 0) {
                                this.AutoScrollPosition = new Point(0, -this.AutoScrollPosition.Y - this.items);
                            }
                        }
                        break;
                    case System.Windows.Forms.Keys.Right:
                        this.index++;
                        if (this.index > _zidLists.Count) {
                            this.index = 1;
                            this.AutoScrollPosition = new Point(0, 0);
                        } else {
                            // Stepping right onto a new row's first item (4, 7, ...) scrolls down
                            // one step.
                            if (this.index - 1 != 0 && (this.index - 1) % 3 == 0) {
                                this.AutoScrollPosition = new Point(0, -this.AutoScrollPosition.Y + this.items);
                            }
                        }
                        break;
                    case System.Windows.Forms.Keys.Up:
                        this.index = this.index - 3;
                        if (this.index < 1) {
                            this.index = 1;
                            this.AutoScrollPosition = new Point(0, 0);
                        } else {
                            //Up
                            this.AutoScrollPosition = new Point(0, -this.AutoScrollPosition.Y - this.items);
                        }
                        break;
                    case System.Windows.Forms.Keys.Down:
                        this.index = this.index + 3;
                        if (this.index > _zidLists.Count) {
                            this.index = 1;
                            this.AutoScrollPosition = new Point(0, 0);
                        } else {
                            this.AutoScrollPosition = new Point(0, -this.AutoScrollPosition.Y + this.items);
                        }
                        break;
                }
                ControlGetFocus();
            } catch (Exception) { }
        }

        /// <summary>
        /// Focuses the child of pnl at index; because the logo is at index 0, this is the button at
        /// that one-based position. Errors, such as an index with no control, are swallowed.
        /// </summary>
        private void ControlGetFocus()
        {
            try {
                this.pnl.Controls[this.index].Focus();
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Opens the tapped channel. If no one is logged in it shows the login dialog first and
        /// continues only when login succeeded and SetSettingMenu has read the new login string.
        /// </summary>
        private void menu_Click(object sender, EventArgs e)
        {
            try {
                this.loginStr = DalnoVel.Registry.ReadLoginStr();
                this.index = SFun.GetQueryInt(((AlphaImageButton)sender).Tag) + 1;
                // The channel is captured before any login, because a successful login rebuilds
                // the grid and resets index to 1.
                ZIDList tapped = _zidLists[index - 1];  // 登录后首页重建，index回到1
                if (this.loginStr == "") {
                    using (UserLoginForm fu = new UserLoginForm()) {
                        fu.Owner = this;
                        this.Text = fu.Text;
                        fu.ShowDialog();
                        this.isLoad = fu.IsLoad;
                        this.Text = softName;
                    }
                    if (this.isLoad) {
                        SetSettingMenu();
                        RefreshStartForm();
                    }
                    ControlGetFocus();
                }
                if (this.loginStr != "") {
                    using (ZForm fm = new ZForm(tapped)) {
                        fm.Owner = this;
                        fm.BackMenuText = "返回首页";
                        this.Text = fm.Text;
                        fm.ShowDialog();
                        this.Text = softName;
                    }
                    ControlGetFocus();

                }
            } catch (Exception) { }
        }

        private void MIMyZendenex_Click(object sender, EventArgs e)
        {
            using (MainMyNew fm = new MainMyNew()) {
                fm.Owner = this;
                this.Text = fm.Text;
                fm.ShowDialog();
                this.Text = softName;
            }
            ControlGetFocus();

        }

        private void MINotifyOption_Click(object sender, EventArgs e)
        {
            using (Notify no = new Notify()) {
                no.Owner = this;
                this.Text = no.Text;
                no.ShowDialog();
                this.Text = softName;
            }
            ControlGetFocus();
        }

        private void MIManageDZ_Click(object sender, EventArgs e)
        {
            using (ManageDZ no = new ManageDZ()) {
                no.Owner = this;
                this.Text = no.Text;
                no.ShowDialog();
                this.Text = softName;
            }
            ControlGetFocus();
        }

        /// <summary>
        /// Asks for confirmation, then closes the form and exits the application.
        /// </summary>
        private void MIExit_Click(object sender, EventArgs e)
        {
            try {
                DialogResult dlgResult = MessageBox.Show("您确定要退出" + softName + "吗?", softName,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (dlgResult == DialogResult.OK) {
                    base.Close();
                    Application.Exit();
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// Branches on the item's current text, which SetSettingMenu sets from login state. Logout
        /// clears the stored login, user name and password and sets isLoad so the grid is fetched
        /// again; in both cases the menu and grid are then rebuilt.
        /// </summary>
        private void MILogin_Click(object sender, EventArgs e)
        {
            try {
                MenuItem mi = (MenuItem)sender;
                if (mi.Text == "登录注册") {
                    using (UserLoginForm fu = new UserLoginForm()) {
                        fu.Owner = this;
                        this.Text = fu.Text;
                        fu.ShowDialog();
                        this.isLoad = fu.IsLoad;
                        this.Text = softName;
                    }
                } else if (mi.Text == "注销登录") {
                    DalnoVel.Registry.WriteLoginStr(string.Empty);
                    DalnoVel.Registry.WriteValue("UserName", string.Empty);
                    DalnoVel.Registry.WriteValue("Password", string.Empty);
                    this.isLoad = true;
                }
                SetSettingMenu();
                RefreshStartForm();
                ControlGetFocus();
            } catch (Exception) { }
        }

        private void StartForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try {
                foreach (Control c in this.Controls) {
                    c.Dispose();
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// Opens the account dialog and rebuilds the menu and grid when it reports a change through
        /// IsLoad.
        /// </summary>
        private void MIUserLogin_Click(object sender, EventArgs e)
        {
            using (UserLoginForm fu = new UserLoginForm()) {
                fu.Owner = this;
                this.Text = fu.Text;
                fu.ShowDialog();
                this.isLoad = fu.IsLoad;
                this.Text = softName;
            }
            if (this.isLoad) {
                SetSettingMenu();
                RefreshStartForm();
            }
            ControlGetFocus();
        }

        private void ZListForm_Activated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the grid: disposes the form's Panel controls, replaces the logo and panel,
        /// deletes the cached list file under currentPath\cache when that folder has any entries,
        /// then runs RepeatLoadZIDList.
        /// </summary>
        private void RefreshStartForm()
        {
            try {
                foreach (Control c in this.Controls) {
                    if (c is Panel) {
                        c.Dispose();
                    }
                }
                string zidListXmlFilePath = String.Empty;
                LogoPB = new AlphaPictureBox();
                this.pnl = new AlphaPanel();
                if (this.currentPath != string.Empty) {
                    DirectoryInfo d = new DirectoryInfo(this.currentPath);
                    zidListXmlFilePath = this.currentPath + @"\cache\zidlist.xml";
                    if (d.GetFiles().Length + d.GetDirectories().Length != 0) {
                        File.Delete(zidListXmlFilePath);
                    }
                }
                DalnoVel.API api = new DalnoVel.API();
                api.CacheFile = zidListXmlFilePath;
                RepeatLoadZIDList();
            } catch (Exception) {
            }

        }

        private void ZListForm_Deactivate(object sender, EventArgs e)
        {
        }

        private void MIAllSetting_Click(object sender, EventArgs e)
        {
            using (MainOption fm = new MainOption()) {
                fm.Owner = this;
                this.Text = fm.Text;
                fm.ShowDialog();
                this.Text = softName;
            }
            ControlGetFocus();
        }

        /// <summary>
        /// Opens channel management with the menu item's current text as its title; the grid is
        /// rebuilt only when the dialog reports changes.
        /// </summary>
        private void MIZIDManage_Click(object sender, EventArgs e)
        {
            using (fm = new ZIDManage()) {
                fm.Text = MIZIDManage.Text;
                fm.Owner = this;
                this.Text = fm.Text;
                fm.ShowDialog();
                this.isLoad = fm.IsLoad;
                this.Text = softName;
            }

            if (this.isLoad) {
                RefreshStartForm();
            }
            ControlGetFocus();
        }

        /// <summary>
        /// Closing the main screen ends the whole application.
        /// </summary>
        private void ZListForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            base.Close();
            Application.Exit();
        }

        /// <summary>
        /// Despite its name, this sends a fixed SMS to one recipient through Pocket Outlook with a
        /// delivery report requested; any failure is ignored.
        /// </summary>
        private void MICallPhone_Click(object sender, EventArgs e)
        {
            try {
                SmsMessage sms = new SmsMessage();
                sms.Body = "welcome to SYNETO!";
                sms.To.Add(new Recipient("contact", "13000000000"));
                sms.RequestDeliveryReport = true;
                sms.Send();
            } catch (Exception) {
            } 
        }

        /// <summary>
        /// Reads the saved login string again, sets the login item's text (which MILogin_Click
        /// branches on), and enables the account-dependent items only when logged in.
        /// </summary>
        private void SetSettingMenu()
        {
            this.loginStr = DalnoVel.Registry.ReadLoginStr();
            if (this.loginStr != "") {
                miLogin.Text = "注销登录";
                miUserOption.Enabled = true;
                MINotifyOption.Enabled = true;
                MIMyZendenex.Enabled = true;
                MIMyOption.Enabled = true;
                MIZIDManage.Enabled = true;
                MIManageDZ.Enabled = true;
            } else {
                miLogin.Text = "登录注册";
                miUserOption.Enabled = false;
                MINotifyOption.Enabled = false;
                MIMyZendenex.Enabled = false;
                MIMyOption.Enabled = false;
                MIZIDManage.Enabled = false;
                MIManageDZ.Enabled = false;
            }
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Disposes the designer container, if there is one, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the splash screen: a background scaled to the form when it is wider than 240
        /// (otherwise the small image as is), a loading status label and a hidden retry button, and
        /// then attaches the Load and Closing handlers. If the background resource can't be read it
        /// returns early, and nothing after that point is set up.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartForm));
            this.Menu = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.ControlBox = true;
            this.StatusLb = new AlphaMobileControls.AlphaLabel();
            this.retryBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            Bitmap bgBitmap;
            try {
                if (this.Width > 240) {
                    System.Drawing.Size bgSize = new Size(this.Width, this.Height);
                    IBitmapImage bgImage = OpenNETCF.Drawing.Imaging.ImageUtils.CreateThumbnail(GetType().Assembly.GetManifestResourceStream("CalraRel.Images.enter320.png"), bgSize);
                    bgBitmap = OpenNETCF.Drawing.Imaging.ImageUtils.IBitmapImageToBitmap(bgImage);
                } else {
                    bgBitmap = new Bitmap(GetType().Assembly.GetManifestResourceStream("CalraRel.Images.enter.png"));
                }
            } catch (Exception) {
                return;
            }
            bgBitmap.Save(ms, ImageFormat.Bmp);
            this.bgpb = new AlphaMobileControls.AlphaPictureBox();
            this.bgpb.Width = this.Width;
            this.bgpb.Height = this.Height;
            this.bgpb.Location = new System.Drawing.Point(0, 0);
            this.bgpb.Image = AlphaImage.CreateFromStream(ms);
            // 
            // StatusLb
            // 
            this.StatusLb.Location = new System.Drawing.Point(10, 5);
            this.StatusLb.Size = new System.Drawing.Size(this.Width - 20, 40);
            this.StatusLb.Text = "正在载入频道清单……";
            this.StatusLb.Name = "StatusLb";
            this.StatusLb.ForeColor = ConfigurationSettings.GetColor("LoadingTextColor");
            // 
            // retryBtn
            // 
            this.retryBtn.Name = "retryBtn";
            this.retryBtn.Size = new System.Drawing.Size(152, 20);
            this.retryBtn.Location = new System.Drawing.Point(10, 25);
            this.retryBtn.TabIndex = 2;
            this.retryBtn.Text = "点此重新尝试连接网络";
            this.retryBtn.Visible = false;
            this.retryBtn.Click += new System.EventHandler(this.retryBtn_Click);
            // 
            // StartForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.bgpb);
            this.Controls.Add(this.retryBtn);
            this.Controls.Add(this.StatusLb);
            this.bgpb.SendToBack();
            this.MinimizeBox = false;
            this.Name = "StartForm";
            this.Text = DalnoVel.ConfigurationSettings.AppSettings["ZendenexName"].ToString() + " " + DalnoVel.ConfigurationSettings.AppSettings["VersionName"].ToString();
            this.Load += new System.EventHandler(this.StartForm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.StartForm_Closing);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
