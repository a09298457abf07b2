/*
 * Shows a pageable list of channels, each of which can be added or removed, with a loading panel
 * covering the list while data is fetched. ZidListLoad builds the list box and panel, then starts
 * a worker thread running GetCataList. GetCataList fetches one page and marshals the result
 * through the invoker to scrollHandle, or a failure message to ErrorStatusLb. Clicking a trailing
 * "NAV" item appends the next page. Clicking a channel row calls the add or delete API, then
 * reloads from page one. CurPage, _ClearLB and _zidListInfo are shared between the UI handlers and
 * the worker threads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DalnoVel;
using System.Threading;

namespace CalraRel
{
    /// <summary>
    /// 频道设置
    /// </summary>
    public class ZIDManageNew : Panel
    {

        /// <summary>
        /// The page the next GetCataList call requests. GetCataList advances it only when the
        /// returned page is not the last, and Lb_Click resets it to 1 after an add or delete.
        /// </summary>
        private int CurPage = 1;
        private int itemHeight=34;
        private int PreFormWidth;
        /// <summary>
        /// When true, the next scrollHandle replaces the list contents. When false, it appends
        /// them. A "more" click sets it to false and an add or delete sets it back to true.
        /// </summary>
        private bool _ClearLB = true;
        /// <summary>
        /// Holds every channel shown in Lb, in the same order as the rows. Lb_Click uses
        /// Lb.SelectedIndex directly as an index into zidLists, so the two lists must stay aligned.
        /// </summary>
        private ZIDListInfo _zidListInfo = new ZIDListInfo();
        private LoadingPanel loadingPnl;
        private OpenNETCF.Windows.Forms.ListBox2 Lb = new OpenNETCF.Windows.Forms.ListBox2();
        private UISafeInvoker invoker = new UISafeInvoker();
        private ImageList _imageList = new ImageList();
        private int imgHeight = 32;
        private bool isLoad = false;
        private ActionItem _actionItem = new ActionItem();
        

        public ZIDManageNew()
        {
            // 该调用是设计器所必需的。
            InitializeComponent();

        }
        public ZIDManageNew(System.ComponentModel.IContainer container)
        {
            ///
            /// 必需的 Windows.Forms 类合成设计器支持
            ///
            container.Add(this);

            InitializeComponent();
        }

        /// <summary>
        /// 加载频道列表
        /// </summary>
        public void ZidListLoad()
        {
            // Must be called once, after the panel has its final size, because the list box and
            // loading panel are sized from Width and Height here.
            PreFormWidth = this.Width;

            Lb.Hide();
            this.Controls.Add(Lb);
            Lb.ShowScrollbar = true;
            Lb.ItemHeight = itemHeight;
            Lb.LineColor = Color.White;
            Lb.WrapText = false;
            Lb.Font = new Font("宋体", 9, FontStyle.Regular);
            Lb.Click += new EventHandler(Lb_Click);
            Lb.KeyUp += new KeyEventHandler(Lb_KeyUp);
            Lb.Width = this.Width;
            Lb.Height = this.Height - 20;

            // ImageList indices are 0 Star, 1 right, 2 row_down and 3 row_left. Channel rows use 1
            // and the "more" row uses 2.
            _imageList.Images.Add(new Icon(this.GetType().Assembly.GetManifestResourceStream("CalraRel.Images.ICO.Star.ico"), imgHeight, imgHeight));
            _imageList.Images.Add(new Icon(this.GetType().Assembly.GetManifestResourceStream("CalraRel.Images.ICO.right.ico"), imgHeight, imgHeight));
            _imageList.Images.Add(new Icon(this.GetType().Assembly.GetManifestResourceStream("CalraRel.Images.ICO.row_down.ico"), imgHeight, imgHeight));
            _imageList.Images.Add(new Icon(this.GetType().Assembly.GetManifestResourceStream("CalraRel.Images.ICO.row_left.ico"), imgHeight, imgHeight));
            
            _imageList.ImageSize = new Size(imgHeight, imgHeight);
            Lb.ImageList = _imageList;
            Lb.Hide();
            loadingPnl = new LoadingPanel(this.Width, this.Height - 20);
            loadingPnl.RetryBtn.Click += new EventHandler(retryBtn_Click);
            loadingPnl.Show();
            this.Controls.Add(loadingPnl);
            // The fetch runs off the UI thread. GetCataList must not touch controls directly and
            // goes through the invoker instead.
            Thread th = new Thread(GetCataList);
            th.Start();
        }

        void Lb_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)  // 如果按下的是回车键 
            {
                // The Enter key reuses the click logic, so keyboard selection behaves like a tap.
                Lb_Click(Lb, null);
            }
        }


        void retryBtn_Click(object sender, EventArgs e)
        {
            // Retries the same CurPage, because a failed fetch never advanced it.
            loadingPnl.StatusLb.Text= "正在重试……";
            loadingPnl.RetryBtn.Visible = false;
            Thread th = new Thread(GetCataList);
            th.Start();
        }

        /// <summary>
        /// 获取清单信息
        /// </summary>
        private void GetCataList()
        {
            API api = new API();
            api.CurrentPage = CurPage;
            // A null result means the call failed outright. A non-null result can still carry a
            // failed status, which scrollHandle checks.
            ZIDListInfo info = api.ReturnZIDList(1);
            if (info == null)
            {
                if (invoker != null)
                {
                    EventHandler method = new EventHandler(ErrorStatusLb);
                    invoker.BeginInvoke(method, "内容清单加载失败，请确认您的手机网络是否正常", EventArgs.Empty);
                }
                return;
            }

            // The increment happens before the UI is updated. For example, CurrentPage 1 of
            // TotalPages 3 makes CurPage 2, so the next "more" click fetches page 2. On page 3 of
            // 3, CurPage is left unchanged.
            if (info.pageInfo.CurrentPage < info.pageInfo.TotalPages)
            {
                CurPage++;
            }

            if (invoker != null)
            {
                EventHandler method = new EventHandler(scrollHandle);
                // The page info object travels as the sender argument, and scrollHandle casts it
                // back.
                invoker.BeginInvoke(method, info, EventArgs.Empty);
            }
        }



        /// <summary>
        /// 加载失败时状态显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ErrorStatusLb(object sender, EventArgs e)
        {
            try
            {
                // The sender is the message text rather than a control, as passed by GetCataList
                // and scrollHandle.
                string ReturnCode = (string)sender;
                // If a "more" request was pending, the loading row becomes a NAV row again showing
                // the error. Clicking it then retries the append.
                if (Lb.Items.Count > 0 && Lb.SelectedIndex > 0 && Lb.Items[Lb.Items.Count - 1].Tag.ToString() == "LOADING")
                {
                    Lb.Items[Lb.Items.Count - 1].Text = ReturnCode;
                    Lb.Items[Lb.Items.Count - 1].Tag = "NAV";
                }

                loadingPnl.StatusLb.Text = ReturnCode;
                loadingPnl.RetryBtn.Visible = true;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 无缝滚动处理方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void scrollHandle(object sender, EventArgs e)
        {
            try
            {
                ZIDListInfo info = (ZIDListInfo)sender;
                if (!info.statusInfo.Status)
                {
                    MessageBox.Show(info.statusInfo.ReturnCode, "频道设置", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button2);
                    ErrorStatusLb(info.statusInfo.ReturnCode, EventArgs.Empty);
                    return;
                }

                // This bitmap only provides a Graphics object for measuring text widths. It is
                // sized to the list's usable width minus 20.
                Bitmap TempPic = new Bitmap(Lb.Width - 20, Lb.Height);
                Lb.BeginUpdate();
                Lb.ItemHeight = itemHeight;

                // A fresh load discards both the rows and the parallel channel list, so the
                // indices restart at 0 together.
                if (_ClearLB)
                {
                    Lb.Items.Clear();
                    _zidListInfo = new ZIDListInfo();
                }
                // Removes the "loading" placeholder from an append before adding the new rows.
                // This keeps the last row as the only NAV row and keeps the row indices aligned
                // with zidLists.
                if (Lb.Items.Count > 0 && Lb.SelectedIndex > 0 && Lb.Items[Lb.Items.Count - 1].Tag.ToString() == "LOADING")
                {
                    Lb.Items.RemoveAt(Lb.Items.Count - 1);
                }

                foreach (ZIDList zidlist in info.zidLists)
                {
                    _zidListInfo.zidLists.Add(zidlist);

                    OpenNETCF.Windows.Forms.ListItem li = new OpenNETCF.Windows.Forms.ListItem();

                    string rowText = string.Empty;
                    // The row label shows the action a click will take: delete when the channel is
                    // already selected, add otherwise.
                    if (zidlist.IsSelected)
                    {
                        rowText = zidlist.ZName +" - 删除";
                    }
                    else { rowText = zidlist.ZName + " - 添加"; }
                    List<string> strLines = SFun.GetStringLine(Graphics.FromImage(TempPic), Lb.Font, Lb.Width - 20, rowText);
                    if (strLines.Count > 1)
                    {
                        // Only the first wrapped line gets a line break, and the rest are joined
                        // directly. For example, lines "a", "b", "c" give "a\nbc".
                        li.Text = strLines[0] + "\n";
                        for (int i = 1; i < strLines.Count; i++)
                        {
                            li.Text += strLines[i];
                        }
                    }
                    else
                    {
                        li.Text = strLines[0];
                    }

                    // The tag "L" marks a channel row. Lb_Click relies on this tag to distinguish
                    // channel rows from NAV and LOADING rows.
                    li.Tag = "L";
                    li.ImageIndex = 1;
                    Lb.Items.Add(li);
                }
                if (_ClearLB && Lb.Items.Count > 0)
                    Lb.SelectedIndex = 0;

                // The "more" row is added only when further pages exist, so the last page shows no
                // NAV row.
                if (info.pageInfo.CurrentPage < info.pageInfo.TotalPages)
                {
                    OpenNETCF.Windows.Forms.ListItem li = new OpenNETCF.Windows.Forms.ListItem("显示更多>>");
                    li.Font = new Font("宋体", 12, FontStyle.Bold);
                    li.Tag = "NAV";
                    li.ImageIndex = 2;
                    Lb.Items.Add(li);
                }
                Lb.EndUpdate();
                Lb.Show();
                Lb.Focus();
                // Reached only on success. After a failed status the loading panel stays up with
                // its retry button.
                loadingPnl.Hide();
            }
            catch(Exception){}
        }



        /// <summary>
        /// 列表框处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lb_Click(object sender, EventArgs e)
        {
            if (Lb.SelectedIndex != -1 && Lb.SelectedIndex < Lb.Items.Count)
            {
                // Only the last row can be a NAV row. Flipping it to LOADING here also stops a
                // second click from starting another fetch.
                if (Lb.SelectedIndex == Lb.Items.Count - 1 && Lb.Items[Lb.SelectedIndex].Tag.ToString() == "NAV")
                {
                    _ClearLB = false;
                    Lb.Items[Lb.SelectedIndex].Text = "正在获取数据，请稍后………";
                    Lb.Items[Lb.SelectedIndex].Tag = "LOADING";
                    Thread th = new Thread(GetCataList);
                    th.Start();
                    return;
                }
                if (Lb.Items[Lb.SelectedIndex].Tag != null && Lb.Items[Lb.SelectedIndex].Tag.ToString() == "L")
                {
                    int index = Lb.SelectedIndex;
                    // SelectedIndex maps straight into zidLists because the channel rows come
                    // first and in the same order as that list.
                    bool isSelected = _zidListInfo.zidLists[index].IsSelected;
                    int zid = _zidListInfo.zidLists[index].ZID ;
                    if (isSelected)
                    {
                        DialogResult result = MessageBox.Show("您确定要删除此频道吗？", "组件设置", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                        if (result == DialogResult.OK)
                        {
                           ///删除操作
                            StatusInfo info = new API().ReturnZIDDelete(zid);
                            isLoad = info.Status;
                            MessageBox.Show(info.ReturnCode, "组件设置", MessageBoxButtons.OK, MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
                        }

                    }
                    else
                    {
                        ///添加操作
                        StatusInfo info = new API().ReturnZIDAdd(zid, 0,zid);
                        isLoad = info.Status;
                        MessageBox.Show(info.ReturnCode, "组件设置", MessageBoxButtons.OK, MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
                    }
                    // Whether the dialog was confirmed or cancelled, the list is hidden and
                    // reloaded from page one.
                    Lb.Hide();
                    loadingPnl.Show();
                    // Resetting both values makes the reload replace the whole list and start from
                    // the first page.
                    _ClearLB = true; CurPage = 1;
                    Thread th = new Thread(GetCataList);
                    th.Start();
                }
            }
        }


        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Disposes the designer container, then the panel's own controls through the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
