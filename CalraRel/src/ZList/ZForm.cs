/*
 * Shows the actions of one ZIDList in a form. With more than one action item, each item becomes a
 * tab page whose content is built on demand; with one item, the action is built directly onto the
 * form. The constructor picks a list row height and top margin from the form size. Load creates
 * the pages, builds the default one through SetTab and then sets loaded, so later tab changes
 * rebuild the selected page. SetTab adds list and search views as controls, opens web and HTML
 * views as modal dialogs, and sends extension actions to the server before dispatching on the
 * items that come back.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using DalnoVel;

namespace CalraRel.ZList
{
    /// <summary>
    /// Form that hosts either a tab control (several actions) or a single view (one action). Layout
    /// and behaviour branch on actionItemList.Count &gt; 1 throughout, so that count must not
    /// change after construction.
    /// </summary>
    public class ZForm : System.Windows.Forms.Form
    {
        #region 变量

        /// <summary>
        /// The action list that drives the form. InitializeComponent reads its ZName and item
        /// count, so the parameterized constructor assigns it before calling InitializeComponent.
        /// </summary>
        private DalnoVel.ZIDList _zidList = new DalnoVel.ZIDList();
        /// <summary>
        /// Stays false until Load has built the default tab, so tab selection changes raised during
        /// Load do not rebuild pages.
        /// </summary>
        private bool loaded = false;

        /// <summary>
        /// Most recently created list view; each list action replaces the reference with a new
        /// instance.
        /// </summary>
        private CList clist;
        /// <summary>
        /// Most recently created search view, replaced the same way as clist.
        /// </summary>
        private Search search;
        /// <summary>
        /// Width at the last layout check; timer_Tick compares it with the current width to detect
        /// a resize.
        /// </summary>
        private int PreFormWidth;

        /// <summary>
        /// Running page position while Load adds tab pages, used to record which page is the
        /// default.
        /// </summary>
        private int index = 0;
        /// <summary>
        /// Index of the active tab page. The Back handler uses it to find the page whose controls
        /// it walks back through.
        /// </summary>
        private int setindex = 0;

        /// <summary>
        /// Height kept free above a list view: clist.Height = form height - marginTop. The
        /// constructor overrides this default for most form sizes.
        /// </summary>
        private int marginTop = 20;
        /// <summary>
        /// Row height given to list views. Like marginTop, it is chosen by the constructor from the
        /// form size.
        /// </summary>
        private int itemHeight = 36;

        private string corpID = string.Empty;
        private string backMenuText = string.Empty;

        #endregion

        #region 构造函数

        /// <summary>
        /// Creates a form from the default empty ZIDList, so the constructor's size-based layout
        /// tuning is skipped.
        /// </summary>
        public ZForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the list first, then builds the controls, then picks marginTop and itemHeight
        /// from the resulting Width and Height.
        /// </summary>
        public ZForm(ZIDList zidList)
        {
            _zidList = zidList;

            InitializeComponent();

            // Tabbed layout: width bands >320, >240, else, then height bands. For example, 480x800
            // gives marginTop 30 and itemHeight 34. A 240x320 form matches no branch, because 240
            // is not >240, 320 is not >320 and 320 is not <240, so it keeps the field defaults of
            // 20 and 36.
            if (_zidList.actionItemList.Count > 1) //只重设分页应用的高度
            {
                if (this.Width > 320)
                {
                    if (this.Height > 640)
                    {
                        marginTop = 30;
                        itemHeight = 34;
                    }
                    else if (this.Height > 480)
                    {
                        marginTop = 32;
                        itemHeight = 32;
                    }
                    else if (this.Height > 320)
                    {
                        marginTop = 38;
                        itemHeight = 29;
                    }
                    else
                    {
                        marginTop = 30;
                        itemHeight = 32;
                    }
                }
                else if (this.Width > 240)
                {
                    if (this.Height > 320)
                    {
                        itemHeight = 39;
                        marginTop = 24;
                    }
                    else
                    {
                        itemHeight = 38;
                        marginTop = 24;
                    }
                }
                else if (this.Height > 320)
                {
                    itemHeight = 37;
                    marginTop = 20;
                }
                else if(this.Height<240)
                {
                    itemHeight = 35;
                    marginTop = 20;
                }

            }
            else
            {
                // Single-view layout: marginTop is always 0, so a list or search view fills the
                // full form height. For example, 240x320 falls to the Height > 240 branch and gets
                // itemHeight 34.
                if (this.Width > 320)
                {
                    if (this.Height > 640)
                    {
                        marginTop = 0;
                        itemHeight = 29;
                    }
                    else if (this.Height > 480)
                    {
                        marginTop = 0;
                        itemHeight = 34;
                    }
                    else
                    {
                        marginTop = 0;
                        itemHeight = 32;
                    }
                }
                else if (this.Width > 240)
                {
                    if (this.Height > 320)
                    {
                        itemHeight = 38;
                        marginTop = 0;
                    }
                    else
                    {
                        itemHeight = 36;
                        marginTop = 0;
                    }
                }
                else if (this.Height > 320)
                {
                    itemHeight = 35;
                    marginTop = 0;
                }
                else if (this.Height > 240)
                {
                    itemHeight = 34;
                    marginTop = 0;
                }
                else
                {
                    itemHeight = 38;
                    marginTop = 0;
                }
            }
        }

        #endregion

        #region 属性

        /// <summary>
        /// Text shown on the Back menu item when no deeper view is open. Load applies it, and the
        /// Back handler restores it when a page returns to a single control.
        /// </summary>
        public string BackMenuText
        {
            get { return backMenuText; }
            set { backMenuText = value; }
        }

        #endregion

        #region 事件

        /// <summary>
        /// Each tab page holds a stack of controls whose last entry is the visible one. Back
        /// disposes the top entry and shows the one below it. When only the root remains, Back
        /// closes the form.
        /// </summary>
        private void MIBackMain_Click(object sender, EventArgs e)
        {
            // With a single action there is no tab page to walk back through, so Back always
            // closes the form.
            if (_zidList.actionItemList.Count > 1)
            {
                int k = tabControl.TabPages[setindex].Controls.Count;

                if (k > 1)
                {
                    // Disposing the top entry removes it, and k - 2 is the new top. For example,
                    // with 3 controls, index 2 is disposed and index 1 is shown.
                    tabControl.TabPages[setindex].Controls[k - 1].Dispose();

                    tabControl.TabPages[setindex].Controls[k - 2].Show();

                    // Once only the page's first control remains, the menu item shows the plain
                    // back text again.
                    if (tabControl.TabPages[setindex].Controls.Count == 1)
                    {
                        this.MIBackMain.Text = this.BackMenuText;
                    }

                    //恢复打开地址菜单项
                    if (Menu.MenuItems.Count > 1)
                    {
                        Menu.MenuItems[1].Enabled = true;
                    }
                }
                else
                {
                    Close();
                }
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Fills the form once its handle exists. Tab pages are created here rather than in the
        /// constructor, and loaded is set last so that tab events fired while adding pages are
        /// ignored.
        /// </summary>
        private void ZForm_Load(object sender, EventArgs e)
        {
            this.MIBackMain.Text = this.BackMenuText; //返回菜单文字

            // Reads the CorpID setting into corpID.
            corpID = DalnoVel.ConfigurationSettings.AppSettings["CorpID"].ToString();

            // Each action becomes one tab page: ActionName is the caption and ActionID the page
            // name. Pages keep list order, so page i matches actionItemList[i], which SetTab
            // relies on.
            if (_zidList.actionItemList.Count > 1)  //分页应用
            {
                this.Controls.Add(this.tabControl);

                foreach (ActionItem ai in _zidList.actionItemList)
                {
                    TabPage tp = new TabPage();

                    tp.BackColor = Color.Red;
                    tp.ForeColor = Color.Yellow;
                    tp.Text = ai.ActionName;
                    tp.Name = ai.ActionID;

                    this.tabControl.TabPages.Add(tp);

                    // If several items are flagged as default, the last one wins. If none is
                    // flagged, setindex stays 0 and the first page is built.
                    if (ai.DefaultAction)
                    {
                        setindex = index;
                    }

                    index++;
                }

                SetTab(setindex);

                // Index 0 is already selected, so it needs no change. Any other index raises
                // SelectedIndexChanged, which rebuilds nothing until loaded is set.
                if (setindex > 0)
                {
                    this.tabControl.SelectedIndex = setindex;
                }
            }
            else  //非分页应用
            {
                // The single action sits at index 0 because setindex starts at 0.
                SetTab(setindex);
            }


            // Records the width after layout, so timer_Tick reacts only to later width changes.
            PreFormWidth = Width;
            loaded = true;
        }

        /// <summary>
        /// Resizes the tab control when the form width changes: it becomes 20 pixels narrower than
        /// the form and as tall as it. Exceptions are caught and dropped, leaving the previous size
        /// in place.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (PreFormWidth != Width)
                {
                    tabControl.Width = Width - 20;
                    tabControl.Height = Height;

                    PreFormWidth = Width;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Rebuilds the newly selected page from scratch: any controls already on it are disposed
        /// and SetTab loads it again. Every visit to a tab therefore reloads its content.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                int index = ((TabControl)sender).SelectedIndex;

                // Adding the pages during Load selects the first one; Load fills the default tab itself.
                if (!loaded) return;
                // Recording the selection lets Back act on the page now shown.
                setindex = index;

                if (tabControl.TabPages[index].Controls.Count > 0)
                {					
                    // Layout is suspended while the page is emptied, so removing several controls
                    // does not trigger a layout pass for each one.
                    tabControl.TabPages[index].SuspendLayout();					
					
                    // The controls are copied out before Clear, so they can still be disposed
                    // after they leave the page's collection.
                    System.Collections.ArrayList views = new System.Collections.ArrayList(tabControl.TabPages[index].Controls);
                    tabControl.TabPages[index].Controls.Clear();

                    foreach (System.Windows.Forms.Control ctrl in views)
                    {
                        ctrl.Dispose();
                    }
					
					tabControl.TabPages[index].ResumeLayout();
                }

                // After the clear above, this test always holds for a page that just had controls,
                // as well as for one that started empty.
                if (tabControl.TabPages[index].Controls.Count == 0) //如果长度为0 ，从服务器新加载
                {
                    if (zendenexMenu.MenuItems.Count == 2) //如果WebBrowser (打开地址)菜单激活,清除
                    {
                        // Menu item 1 is removed so the rebuilt page starts with only the Back
                        // item.
                        zendenexMenu.MenuItems.RemoveAt(1);
                    }	
					
                    SetTab(index);
                }

            }
            catch (Exception ex)
            {
            }
        }        

        #endregion

        /// <summary>
        /// Builds the view for actionItemList[zindex]; zindex must be a valid index into that list.
        /// In tabbed mode, views are added to tab page zindex; otherwise they go straight onto the
        /// form. ActionTypes not listed in a switch produce nothing.
        /// </summary>
        private void SetTab(int zindex)
        {
            API api = new API();

            ActionItem currentActionItem = new ActionItem();

            currentActionItem = _zidList.actionItemList[zindex];

            if (_zidList.actionItemList.Count > 1)//分页应用
            {
                switch (currentActionItem.ActionType)
                {
                    case "1"://列表应用
                        // 新增listApp
                        clist = new CList(currentActionItem,this);
                        this.tabControl.TabPages[zindex].Controls.Add(clist);
                        clist.Width = this.Width;
                        // The list is as wide as the form and marginTop shorter than it.
                        clist.Height = this.Height - marginTop;//菜单栏高度

                        // This test repeats the enclosing branch's condition, so it always holds
                        // here.
                        if (_zidList.actionItemList.Count > 1)
                        {
                            clist.ItemHeight = itemHeight;
                        }

                        // Load fills the list after it is sized and placed on the page. Focus
                        // follows so that keys reach the list rather than the menu.
                        clist.Load();
                        //因为有底部的菜单项，所以需要有Focus()
                        clist.Focus();

                        break;

                    case "2": //url应用
                    case "11":
                        // A modal dialog: SetTab waits until it closes, then the using block
                        // disposes it. Nothing is added to the page, so the page stays empty.
                        using (ShowWeb sw = new ShowWeb(currentActionItem))
                        {
                            sw.Owner = this;
                            sw.ShowDialog();
                        }

                        break;

                    case "3":  //查询应用
                        search = new Search(currentActionItem,this);

                        this.tabControl.TabPages[zindex].Controls.Add(search);
                        // The search view takes the page's whole client area, unlike the list,
                        // which subtracts marginTop.
                        search.Size = this.tabControl.TabPages[zindex].ClientSize;//tabControl高度

                        search.Load();
                        search.Focus();

                        break;

                    // An extension action calls the server first. A null result shows nothing.
                    // Returned sub-items choose which view to open by their own ActionType, and
                    // each view is built from its sub-item.
                    case "4":   //扩展应用
                        // A synchronous server call. The UI waits for it, and the last argument is
                        // passed as null.
                        ActionResult ar = api.ReturnActionResult
                                           (currentActionItem.ZID, currentActionItem.ActionID,
                                                   currentActionItem.SourceID, currentActionItem.ActionParam, null);

                        if (ar == null)
                        {
                            break;
                        }

                        // When items come back, each one is built in turn. With no items, only the
                        // status is reported: the return code is shown with no icon on success and
                        // with the error icon on failure.
                        if (ar.actionItems != null && ar.actionItems.Count > 0)
                        {
                            foreach (ActionItem ai in ar.actionItems) //扣应返回一个ActionItem
                            {
                                string subAction = ai.ActionType;

                                switch (subAction)
                                {
                                    case "1"://列表应用
                                        // 新增listApp
                                        clist = new CList(ai,this);
                                        this.tabControl.TabPages[zindex].Controls.Add(clist);
                                        clist.Width = this.Width;
                                        clist.Height = this.Height - marginTop;

                                        if (_zidList.actionItemList.Count > 1)
                                        {
                                            clist.ItemHeight = itemHeight;
                                        }

                                        clist.Load();
                                        clist.Focus();

                                        break;
                                    case "2": //url应用
                                    case "11":
                                        using (ShowWeb sw = new ShowWeb(ai))
                                        {
                                            sw.Owner = this;
                                            sw.ShowDialog();
                                        }

                                        break;
                                    case "3":  //查询应用

                                        search = new Search(ai,this);

                                        this.tabControl.TabPages[zindex].Controls.Add(search);
                                        search.Size = this.tabControl.TabPages[zindex].ClientSize;//tabControl高度

                                        search.Load();
                                        search.Focus();

                                        break;

                                    // A nested extension item calls the server with its own
                                    // parameters and reports that call's status.
                                    case "4":  //同上，扩展应用
                                        ActionResult ar1 = api.ReturnActionResult
                                                           (ai.ZID, ai.ActionID,
                                                                   ai.SourceID, ai.ActionParam, null);

                                        if (ar1.statusInfo.Status)
                                        {
                                            MessageBox.Show(ar1.statusInfo.ReturnCode, _zidList.ZName,
                                                 MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button2);
                                        }
                                        else
                                        {
                                            MessageBox.Show(ar1.statusInfo.ReturnCode, _zidList.ZName,
                                                 MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button2);
                                        }

                                        break;
                                    case "10":  //html
                                        // For HTML, only the item's SourceID is passed to the
                                        // dialog, not the whole item.
                                        using (ShowHtml sw = new ShowHtml(ai.SourceID))
                                        {
                                            sw.Owner = this;
                                            sw.ShowDialog();
                                        }

                                        break;
                                }
                            }
                        }
                        else
                        {
                            if (ar.statusInfo.Status)
                            {
                                MessageBox.Show(ar.statusInfo.ReturnCode, _zidList.ZName,
                                    MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button2);
                            }
                            else
                            {
                                MessageBox.Show(ar.statusInfo.ReturnCode, _zidList.ZName,
                                     MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button2);
                            }
                        }

                        break;
                    case "10":  //html
                        // In tabbed mode HTML opens as a modal dialog. In single-view mode the
                        // same type embeds a browser instead.
                        using (ShowHtml sw = new ShowHtml(currentActionItem.SourceID))
                        {
                            sw.Owner = this;
                            sw.ShowDialog();
                        }
                        break;
                }
            }
            else//单页应用
            {
                // Single-view mode follows the same dispatch, but views are added to the form
                // itself. Because marginTop is 0 here, the list and search views fill the form
                // height.
                switch (currentActionItem.ActionType)
                {
                    case "1"://列表应用
                        // 新增listApp
                        clist = new CList(currentActionItem,this);
                        this.Controls.Add(clist);
                        clist.Width = this.Width;
                        clist.Height = this.Height - marginTop;

                        clist.ItemHeight = itemHeight;

                        clist.Load();
                        //因为有底部的菜单项，所以需要有Focus()
                        clist.Focus();

                        break;

                    case "2": //url应用
                    case "11":
                        using (ShowWeb sw = new ShowWeb(currentActionItem))
                        {
                            sw.Owner = this;
                            sw.ShowDialog();
                        }

                        break;

                    case "3":  //查询应用
                        search = new Search(currentActionItem,this);

                        this.Controls.Add(search);
                        search.Width = this.Width;
                        search.Height = this.Height - marginTop;

                        search.Load();
                        search.Focus();

                        break;

                    case "4": //扩展应用	

                        ActionResult ar = api.ReturnActionResult
                                            (currentActionItem.ZID, currentActionItem.ActionID,
                                                currentActionItem.SourceID, currentActionItem.ActionParam, null);

                        if (ar == null)
                        {
                            break;
                        }

                        if (ar.actionItems != null && ar.actionItems.Count > 0)
                        {
                            foreach (ActionItem ai in ar.actionItems)
                            {
                                switch (ai.ActionType)
                                {
                                    case "1"://列表应用
                                        // 新增listApp
                                        clist = new CList(ai,this);
                                        this.Controls.Add(clist);
                                        clist.Width = this.Width;
                                        // This list takes the full form height without subtracting
                                        // marginTop. Since marginTop is 0 in this mode, the size
                                        // matches the other list cases.
                                        clist.Height = this.Height;

                                        clist.ItemHeight = itemHeight;

                                        clist.Load();
                                        clist.Focus();

                                        break;
                                    case "2": //url应用
                                    case "11":
                                        using (ShowWeb sw = new ShowWeb(ai))
                                        {
                                            sw.Owner = this;
                                            sw.ShowDialog();
                                        }

                                        break;
                                    case "3":  //查询应用
                                        search = new Search(ai,this);

                                        this.Controls.Add(search);
                                        search.Width = this.Width;
                                        search.Height = this.Height - marginTop;

                                        search.Load();
                                        search.Focus();

                                        break;

                                    case "4":  //同上，扩展应用
                                        ActionResult ar1 = api.ReturnActionResult
                                                           (ai.ZID, ai.ActionID,
                                                                   ai.SourceID, ai.ActionParam, null);

                                        // In single-view mode both outcomes show the return code
                                        // with no icon, so success and failure look the same apart
                                        // from the text.
                                        if (ar1.statusInfo.Status)
                                        {
                                            MessageBox.Show(ar1.statusInfo.ReturnCode, _zidList.ZName,
                                                 MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button2);
                                        }
                                        else
                                        {
                                            MessageBox.Show(ar1.statusInfo.ReturnCode, _zidList.ZName,
                                                 MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button2);
                                        }

                                        break;
                                    case "10":  //html
                                        using (ShowHtml sw = new ShowHtml(ai.SourceID))
                                        {
                                            sw.Owner = this;
                                            sw.ShowDialog();
                                        }

                                        break;
                                }
                            }
                        }
                        else
                        {
                            // As above, a bare status result shows its return code without an icon
                            // in either case.
                            if (ar.statusInfo.Status)
                            {
                                MessageBox.Show(ar.statusInfo.ReturnCode, _zidList.ZName,
                                    MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button2);
                            }
                            else
                            {
                                MessageBox.Show(ar.statusInfo.ReturnCode, _zidList.ZName,
                                    MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button2);
                            }
                        }
                        break;

                    case "10"://Browser
                        // Type 10 here embeds a browser that covers the whole form instead of
                        // opening a dialog.
                        WebBrowser wb = new WebBrowser();
                        wb.Width = this.Width;
                        wb.Height = this.Height;
                        this.Controls.Add(wb);

                        // The value read under UserName replaces the {0} placeholder in the raw
                        // SourceID. The result is URL-unescaped and then passed to
                        // Encrypt.DecodeBase64 to get the address.
                        string loginName = Registry.ReadValue("UserName");
                        string uriString =
                            Encrypt.DecodeBase64(Uri.UnescapeDataString(currentActionItem.SourceID.Replace("{0}", loginName)));

                        // An empty decoded address leaves the browser blank rather than
                        // navigating.
                        if (string.Empty != uriString)
                        {
                            wb.Navigate(new Uri(uriString));
                        }

                        break;                        
                }
            }
        }

        #region 自动变量+程序生成

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released first; the base class disposal runs last, after the
            // form's own teardown.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // DisposeAll releases the form's own controls, so it runs once, when disposing.
            if (disposing && !IsDisposed)
            {
                DisposeAll();
            }

            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// The form's main menu; InitializeComponent assigns it to Menu, so Menu and zendenexMenu
        /// refer to the same object.
        /// </summary>
        private System.Windows.Forms.MainMenu zendenexMenu;
        /// <summary>
        /// Back item and first entry of the main menu, handled by MIBackMain_Click.
        /// </summary>
        private System.Windows.Forms.MenuItem MIBackMain;
        /// <summary>
        /// Holds one page per action. It is always created, but it is added to the form only when
        /// there is more than one action.
        /// </summary>
        private System.Windows.Forms.TabControl tabControl;

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.zendenexMenu = new System.Windows.Forms.MainMenu();
            this.MIBackMain = new System.Windows.Forms.MenuItem();

            this.SuspendLayout();

            this.zendenexMenu.MenuItems.Add(MIBackMain);
            this.MIBackMain.Click += new System.EventHandler(this.MIBackMain_Click);

            this.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular);

            this.Menu = zendenexMenu;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.MinimizeBox = false;
            this.ClientSize = new System.Drawing.Size(this.Width, this.Height);
            this.Name = "ZForm";
            this.Text = this._zidList.ZName;
            this.Load += new System.EventHandler(this.ZForm_Load);

            this.tabControl = new System.Windows.Forms.TabControl();

            if (_zidList.actionItemList.Count > 1)
            {
                this.Controls.Add(this.tabControl);
            }

            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular);
            this.tabControl.Width = this.Width;

            if (this.Width > 320)
            {
                this.tabControl.Height = this.Height -
                        (int)(SFun.GetStringHeight(this.Width, "s", this.tabControl.Font) * 1.8);
            }
            else if (this.Width == 320 && this.Height > 320)
            {
                this.tabControl.Height = this.Height -
                        (int)(SFun.GetStringHeight(this.Width, "s", this.tabControl.Font) * 2.7);
            }
            else
            {
                this.tabControl.Height = this.Height -
                        SFun.GetStringHeight(this.Width, "s", this.tabControl.Font) * 2;
            }

            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Releases the menu, the action list reference and every tab page with its controls, then
        /// the tab control itself. Menu and tab fields are set to null afterwards, so nothing may
        /// use them once this has run.
        /// </summary>
        private void DisposeAll()
        {
            this.SuspendLayout();

            this.zendenexMenu.Dispose();
            this.zendenexMenu = null;

            this.MIBackMain.Dispose();
            this.MIBackMain = null;

            this._zidList = null;

            // The selection handler is detached first, so a selection change raised while pages
            // are removed does not rebuild a tab.
            this.tabControl.SelectedIndexChanged -= new System.EventHandler(this.tabControl_SelectedIndexChanged);

            foreach (TabPage tp in this.tabControl.TabPages)
            {
                foreach (System.Windows.Forms.Control ctrl in tp.Controls)
                {
                    ctrl.Dispose();
                }

                tp.Dispose();
            }

            // Pages are disposed one by one, then the collection is cleared before the tab control
            // itself is disposed.
            this.tabControl.TabPages.Clear();

            this.tabControl.Dispose();
            this.tabControl = null;
            
            // Layout resumes without a layout pass, because the form is being torn down.
            this.ResumeLayout(false);
        }

        #endregion

        #endregion
    }

}
