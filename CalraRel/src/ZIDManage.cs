/*
 * Shows a paged list of channels fetched over the network, with a loading panel in front until the
 * first page arrives. ZidListLoad builds the list box and the panel, then starts a thread running
 * GetCataList. That thread asks the API for page CurPage and posts the result or an error message
 * back through the invoker's BeginInvoke. scrollHandle turns each page into rows, appending when
 * _ClearLB is false, and adds a trailing "more" row while pages remain. A row click fetches the
 * next page, opens a detail form, or adds or removes the channel and reloads from page one,
 * depending on the CorpID setting.
 */
using DalnoVel;
using System;
using System.Drawing;
using System.Windows.Forms;
using CalraRel.ZList;
using OpenNETCF.Windows.Forms;
using System.Collections.Generic;

namespace CalraRel
{
    public class ZIDManage : System.Windows.Forms.Form
    {
        /// <summary>
        /// CurPage is the page the next fetch requests. GetCataList advances it only while the
        /// returned page is below TotalPages, and an add or delete resets it to 1.
        /// </summary>
        private int CurPage = 1; private int itemHeight = 34;
        /// <summary>
        /// When true, the next page replaces the list. Lb_Click sets it false before fetching more
        /// so that the new rows append.
        /// </summary>
        private bool _ClearLB = true;
        /// <summary>
        /// Holds every channel shown so far in row order. Channel rows come first and the nav row
        /// is always last, so a channel row's SelectedIndex also indexes zidLists.
        /// </summary>
        private ZIDListInfo _zidListInfo = new ZIDListInfo();
        private ListBox2 Lb = new ListBox2();
        private UISafeInvoker invoker = new UISafeInvoker();
        private int PreFormWidth;
        private ImageList _imageList = new ImageList();
        private int imgHeight = 30;
        private LoadingPanel loadingPnl;
        /// <summary>
        /// Subtracted from the form height to size the list.
        /// </summary>
        private int marginTop = 20;
        /// <summary>
        /// Holds the status of the last add or delete, exposed through IsLoad.
        /// </summary>
        private bool isLoad;
        /// <summary>
        /// A value of "0" turns rows into add/delete toggles; any other value opens a detail form.
        /// </summary>
        private string corpID = string.Empty;
        
        private ActionItem _actionItem = new ActionItem();

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;

        private System.ComponentModel.IContainer components;

        public ZIDManage()
        {
            if (this.Width > 320)//240x320设备开机默认为宽240高320，切换时会有变化
            {
                if (this.Height < 480)
                {
                    itemHeight = 32;
                    marginTop = 0;
                }
                else if (this.Height > 640)
                {
                    itemHeight = 29;
                    marginTop = 0;
                }
                else
                {
                    itemHeight = 34; marginTop = 0;
                }
            }
            else if (this.Width > 240)
            {
                itemHeight = 32;
                marginTop = 0;
                if (this.Height > 320) itemHeight = 38;
            }
            else
            {
                // At a width of at most 240, a height over 320 gives 39 with no margin and a
                // height under 240 gives 38 with a 25 px margin. A 240x320 start keeps 34 and the
                // 20 px field default.
                if (this.Height > 320)
                {
                    itemHeight = 39;
                    marginTop = 0;
                }
                if (this.Height < 240)
                {
                    itemHeight = 38;
                    marginTop = 25;
                }
            }
            InitializeComponent();
        }

        public bool IsLoad
        {
            get { return isLoad; }
            set { isLoad = value; }
        }

        private void ZIDManage_Load(object sender, EventArgs e)
        {
            ZidListLoad();
        }

        public void ZidListLoad()
        {
            corpID = DalnoVel.ConfigurationSettings.AppSettings["CorpID"].ToString();
            PreFormWidth = this.Width;
            Lb.Hide();
            this.Controls.Add(Lb);
            Lb.ShowScrollbar = true;

            Lb.ItemHeight = itemHeight;//设备竖排横排都存在ItemHeight<34的情况

            Lb.LineColor = Color.White;
            Lb.WrapText = false;//设false显示省略号
            Lb.Font = new Font("宋体", 9, FontStyle.Regular);
            Lb.Click += new EventHandler(Lb_Click);
            Lb.KeyUp += new KeyEventHandler(Lb_KeyUp);
            Lb.Width = this.Width;
            Lb.Height = this.Height - marginTop;
            // Order matters: scrollHandle uses index 1 for channel rows and index 2 for the "more"
            // row.
            _imageList.Images.Add(new Icon(GetType().Assembly.GetManifestResourceStream("CalraRel.Images.ICO.Star.ico"), imgHeight, imgHeight));
            _imageList.Images.Add(new Icon(GetType().Assembly.GetManifestResourceStream("CalraRel.Images.ICO.right.ico"), imgHeight, imgHeight));
            _imageList.Images.Add(new Icon(GetType().Assembly.GetManifestResourceStream("CalraRel.Images.ICO.row_down.ico"), imgHeight, imgHeight));
            _imageList.Images.Add(new Icon(GetType().Assembly.GetManifestResourceStream("CalraRel.Images.ICO.row_left.ico"), imgHeight, imgHeight));
            _imageList.ImageSize = new Size(imgHeight, imgHeight);
            Lb.ImageList = _imageList;
            Lb.Hide();
            loadingPnl = new LoadingPanel(this.Width, Height - 20);
            loadingPnl.RetryBtn.Click += new EventHandler(retryBtn_Click);
            loadingPnl.Show();
            this.Controls.Add(loadingPnl);
            // The network call runs off the UI thread. GetCataList touches no control directly and
            // hands everything back through invoker.
            System.Threading.Thread t = new System.Threading.Thread(GetCataList);
            t.Start();
        }

        private void Lb_KeyUp(object sender, KeyEventArgs e)
        {
            // The Enter key acts as a row click.
            if (e.KeyCode == Keys.Return)
            {
                Lb_Click(Lb, null);
            }
        }

        /// <summary>
        /// Retry keeps the current CurPage and _ClearLB, so a failed "more" fetch retries the same
        /// page in append mode.
        /// </summary>
        private void retryBtn_Click(object sender, EventArgs e)
        {
            loadingPnl.StatusLb.Text = "正在重试……";
            loadingPnl.RetryBtn.Visible = false;
            System.Threading.Thread t = new System.Threading.Thread(GetCataList);
            t.Start();
        }

        /// <summary>
        /// A null result counts as a network failure and posts the message string as sender to
        /// ErrorStatusLb. Otherwise CurPage moves on before the rows are built: page 1 of 3 leaves
        /// CurPage at 2, while page 3 of 3 leaves it at 3.
        /// </summary>
        private void GetCataList()
        {
            API myAPI = new API();
            myAPI.CurrentPage = CurPage;
            ZIDListInfo zidListInfo = myAPI.ReturnZIDList(1);
            if (zidListInfo == null)
            {
                if (invoker != null)
                {
                    EventHandler del = new EventHandler(ErrorStatusLb);
                    invoker.BeginInvoke(del, "内容清单加载失败，请确认您的手机网络是否正常", EventArgs.Empty);
                }
                return;
            }
            if (zidListInfo.pageInfo.CurrentPage < zidListInfo.pageInfo.TotalPages) CurPage++;

            if (invoker != null)
            {
                EventHandler del = new EventHandler(scrollHandle);
                invoker.BeginInvoke(del, zidListInfo, EventArgs.Empty);
            }
        }

        /// <summary>
        /// sender is the message text. If a "more" fetch left a LOADING row last, that row reverts
        /// to a NAV row showing the message, so clicking it fetches again.
        /// </summary>
        private void ErrorStatusLb(object sender, EventArgs e)
        {
            try
            {
                string msg = (string)sender;

                if (Lb.Items.Count > 0 && Lb.SelectedIndex > 0 && Lb.Items[Lb.Items.Count - 1].Tag.ToString() == "LOADING")//则是在加载更多频道的情况下
                {
                    Lb.Items[Lb.Items.Count - 1].Text = msg;
                    Lb.Items[Lb.Items.Count - 1].Tag = "NAV";
                }
                loadingPnl.StatusLb.Text = msg;
                loadingPnl.RetryBtn.Visible = true;
            }
            catch (Exception)
            { }
        }

        private void scrollHandle(object sender, EventArgs e)
        {
            try
            {
                // sender carries the fetched ZIDListInfo. A false status shows ReturnCode and
                // returns, offering the retry as a failed load does.
                ZIDListInfo zidListInfo = (ZIDListInfo)sender;
                if (!zidListInfo.statusInfo.Status)
                {
                    MessageBox.Show(zidListInfo.statusInfo.ReturnCode, "频道设置", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2);
                    ErrorStatusLb(zidListInfo.statusInfo.ReturnCode, EventArgs.Empty); return;
                }
                // The bitmap only supplies a Graphics for measuring text, and Lb.Width - 20 is the
                // wrap width passed to GetStringLine.
                Bitmap map = new Bitmap(Lb.Width - 20, Lb.Height);
                Lb.BeginUpdate();
                Lb.ItemHeight = itemHeight;//不加这句，反复返回时，ItemHeight会变大的，不知为什么
                if (_ClearLB)
                {
                    Lb.Items.Clear();
                    _zidListInfo = new ZIDListInfo();
                }
                // The LOADING placeholder is dropped before appending so that rows stay aligned
                // with _zidListInfo.zidLists.
                if (Lb.Items.Count > 0 && Lb.SelectedIndex > 0 && Lb.Items[Lb.Items.Count - 1].Tag.ToString() == "LOADING")
                {
                    Lb.Items.RemoveAt(Lb.Items.Count - 1);
                }
                foreach (ZIDList zidList in zidListInfo.zidLists)
                {
                    _zidListInfo.zidLists.Add(zidList);
                    ListItem Item = new ListItem();
                    string rowText = string.Empty;
                    // With CorpID "0" each row names the action a click will perform on the
                    // channel's current state.
                    if (corpID != "0") { rowText = zidList.ZName; } else { if (zidList.IsSelected) rowText = zidList.ZName + " - 删除"; else rowText = zidList.ZName + " - 添加"; }

                    // The first wrapped line is followed by a newline and the remaining lines are
                    // joined with no separator, so lines A, B and C become "A\nBC".
                    List<string> strLines = SFun.GetStringLine(Graphics.FromImage(map), Lb.Font, Lb.Width - 20, rowText);
                    if (strLines.Count > 1)
                    {
                        Item.Text = strLines[0] + "\n";
                        for (int j = 1; j < strLines.Count; j++)
                        {
                            Item.Text += strLines[j];
                        }
                    }
                    else
                    {
                        Item.Text = strLines[0];
                    }
                    // Tag "L" marks a channel row for Lb_Click.
                    Item.Tag = "L";
                    Item.ImageIndex = 1;
                    Lb.Items.Add(Item);
                }
                // The first row is selected only on a fresh list; appending leaves the selection
                // where the user clicked.
                if (_ClearLB)
                {
                    if (Lb.Items.Count > 0)
                    {
                        Lb.SelectedIndex = 0;
                    }
                }
                // The nav row is added only while more pages remain, and only the last row can
                // carry it.
                if (zidListInfo.pageInfo.CurrentPage < zidListInfo.pageInfo.TotalPages)
                {
                    ListItem navItem = new ListItem("显示更多>>");
                    navItem.Font = new Font("宋体", 12, FontStyle.Bold);
                    navItem.Tag = "NAV";
                    navItem.ImageIndex = 2;
                    Lb.Items.Add(navItem);
                }
                Lb.EndUpdate();
                Lb.Show();
                Lb.Focus();
                // Any exception while building rows is swallowed by the catch below, leaving the
                // list as it stood.
                loadingPnl.Hide();
            }
            catch (Exception)
            { }
        }

        private void Lb_Click(object sender, EventArgs e)
        {
            if (Lb.SelectedIndex != -1)
            {
                if (Lb.Items == null || Lb.SelectedIndex >= Lb.Items.Count) { return; }
                // Turning the row's Tag into LOADING means a second click matches neither NAV nor
                // L and does nothing until the page arrives.
                if (Lb.SelectedIndex == Lb.Items.Count - 1 && Lb.Items[Lb.SelectedIndex].Tag.ToString() == "NAV")
                {
                    _ClearLB = false;
                    Lb.Items[Lb.SelectedIndex].Text = "正在获取数据，请稍后………";
                    Lb.Items[Lb.SelectedIndex].Tag = "LOADING";
                    System.Threading.Thread t = new System.Threading.Thread(GetCataList);
                    t.Start();
                }
                else if (Lb.Items[Lb.SelectedIndex].Tag != null && Lb.Items[Lb.SelectedIndex].Tag.ToString() == "L")
                {
                    // The row index is used directly on zidLists, which relies on the alignment
                    // kept by scrollHandle.
                    int index = Lb.SelectedIndex;
                    bool IsSelected = _zidListInfo.zidLists[index].IsSelected;
                    int zid = _zidListInfo.zidLists[index].ZID;
                    if (corpID != "0")//非免费用户
                    {
                        // The detail form is modal, and this form's title shows the channel name
                        // while it is open and a fixed title afterwards.
                        using (ZList.ZForm myZForm = new ZList.ZForm(_zidListInfo.zidLists[Lb.SelectedIndex]))
                        {
                            myZForm.Text = _zidListInfo.zidLists[Lb.SelectedIndex].ZName;
                            myZForm.BackMenuText = "返回";
                            this.Text = myZForm.Text;
                            myZForm.ShowDialog();
                            this.Text = "更多频道";
                        }
                    }
                    else
                    {
                        // A delete asks for confirmation first, calls the API synchronously on the
                        // UI thread, then reloads the list from page 1.
                        if (IsSelected)//如果该频道已存在，则删除
                        {
                            DialogResult dr = MessageBox.Show("您确定要删除此频道吗？", "频道设置", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                            if (dr == DialogResult.OK)
                            {
                                API api = new API();
                                StatusInfo statusInfo = api.ReturnZIDDelete(zid);
                                isLoad = statusInfo.Status;
                                if (isLoad)
                                {
                                    MessageBox.Show("删除成功", "频道设置", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                                }
                                else
                                {
                                    MessageBox.Show(statusInfo.ReturnCode, "频道设置", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                                }
                                Lb.Hide();
                                loadingPnl.Show();
                                _ClearLB = true; CurPage = 1;
                                System.Threading.Thread t = new System.Threading.Thread(GetCataList);
                                t.Start();
                            }
                        }
                        else
                        {
                            // An add runs without confirmation, passing zid as both the first and
                            // third argument, and then reloads from page 1 as a delete does.
                            API api = new API();
                            StatusInfo statusInfo = api.ReturnZIDAdd(zid, 0, zid);
                            isLoad = statusInfo.Status;
                            if (isLoad)
                            {
                                MessageBox.Show("添加成功", "频道设置", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                            }
                            else
                            {
                                MessageBox.Show(statusInfo.ReturnCode, "频道设置", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                            }
                            Lb.Hide();
                            loadingPnl.Show();
                            _ClearLB = true; CurPage = 1;
                            System.Threading.Thread t = new System.Threading.Thread(GetCataList);
                            t.Start();
                        }
                    }
                }
            }
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();

            this.SuspendLayout();

            this.mainMenu1.MenuItems.Add(this.menuItem1);

            this.menuItem1.Text = "返回首页";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Menu = this.mainMenu1;
            this.Name = "ZIDManage";
            this.Load += new System.EventHandler(this.ZIDManage_Load);
            this.ResumeLayout(false);

        }
    }
}
