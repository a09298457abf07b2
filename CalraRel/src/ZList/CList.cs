/*
 * Shows a paged list of categories and content entries fetched from a remote API inside a form or
 * tab page, and turns taps and menu picks into navigation or actions. Load builds the list box and
 * a loading panel and starts GetCataList on a worker thread. That thread calls the API with the
 * current action, parameter string and page, then posts the result through the UI invoker to
 * scrollHandle, or posts an error message to ErrorStatusLb. scrollHandle rebuilds or appends rows
 * tagged BACK, L, C, NAV or E, mirrors the data in _basiccata so a row index can be mapped back to
 * its entry, and rebuilds the form's action menu. Lb_Click, mi_Click and ActionSet change the
 * shared state (_actionItem, cataParam, CurPage, _ClearLB, hasBack, backTag, listCount) and then
 * start another fetch, open a dialog or swap in a Search control, so that state must be set before
 * each fetch thread starts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using System.Threading;
using DalnoVel;

using System.Windows.Forms;
using OpenNETCF.Windows.Forms;
using OpenNETCF.Drawing;

namespace CalraRel.ZList
{
    /// <summary>
    /// A Panel that owns one list box and one loading panel. The loading panel covers the area
    /// while a fetch runs and shows errors, and the list is shown once scrollHandle has filled it.
    /// </summary>
    public class CList : Panel
    {

        /// <summary>
        /// Row height handed to the list box; it is read in Load and again on each successful
        /// scrollHandle, so ItemHeight should be set before Load.
        /// </summary>
        private int itemHeight;

        /// <summary>
        /// Width seen at the last layout pass; OnPaint compares it with the current Width so
        /// children are resized only when the width changes.
        /// </summary>
        private int PreFormWidth = 0;


        /// <summary>
        /// Covers the list during fetches and shows the status text and retry button on failure; it
        /// is created in Load, so it is null until then.
        /// </summary>
        private LoadingPanel loadingPnl = null;


        /// <summary>
        /// Copy of the shown rows' data in display order, with categories first and content entries
        /// after them, plus the list-level actions and back data. Taps and menu clicks subtract the
        /// BACK row and the category count from the list index to find the matching entry here.
        /// </summary>
        private ContentListInfo _basiccata = new ContentListInfo();

        private ListBox2 Lb = new ListBox2();

        /// <summary>
        /// Posts work from the fetch threads onto the UI thread; Dispose sets it to null, and
        /// GetCataList checks for that before posting.
        /// </summary>
        UISafeInvoker invoker = new UISafeInvoker();

        /// <summary>
        /// The owning form's menu. Item 0 is relabelled 返回 once another control is stacked on the
        /// host, and item 1, when present, holds the action entries that each successful fetch
        /// removes and rebuilds.
        /// </summary>
        private Menu _zendenexMenu;

        /// <summary>
        /// Host form; when its first control is a TabControl, back navigation and Search controls
        /// work on the selected tab page instead of the form itself.
        /// </summary>
        private Form _flowForm;

        /// <summary>
        /// Icons are added in a fixed order in Load, and row ImageIndex values depend on it: 1 for
        /// category and content rows, 2 for the show-more row, 3 for the back row.
        /// </summary>
        private ImageList _imageList = new ImageList();

        /// <summary>
        /// Icon size in pixels, used for both width and height.
        /// </summary>
        private int imgHeight = 32;


        /// <summary>
        /// Tab page index saved when ActionSet puts a Search control on a TabControl; ActionSet
        /// later counts that page's controls to decide the menu label.
        /// </summary>
        private int tabPageIndex = 0;
        /// <summary>
        /// Action whose ZID and ActionID GetCataList sends; a type 1 action replaces it, and local
        /// back restores it from backActionItem.
        /// </summary>
        private ActionItem _actionItem = new ActionItem();
        /// <summary>
        /// Action to return to after ActionSet opens a nested list while the current data has no
        /// server-side back.
        /// </summary>
        private ActionItem backActionItem = new ActionItem();

        /// <summary>
        /// Parameter string sent with every fetch; it is built by GetActionParam, taken from a
        /// category row's ActionParam, or taken from the server's BackParam.
        /// </summary>
        private string cataParam = string.Empty;
        /// <summary>
        /// Decides what going back does: list reloads backActionItem, while form removes CList
        /// controls from the host and shows the Search control there. Compared in lower case, so
        /// List and list act the same.
        /// </summary>
        private string backTag = string.Empty;
        /// <summary>
        /// When it is form and the nested list depth falls to zero, going back also removes this
        /// control from its tab page.
        /// </summary>
        private string backParam = string.Empty;
        /// <summary>
        /// Written on the fetch thread and shown as the form caption once scrollHandle finishes.
        /// </summary>
        private string title = string.Empty;


        /// <summary>
        /// Only Width is taken from the form. Height is not set here; Load sizes the list and
        /// loading panel from whatever Height is then.
        /// </summary>
        public CList(ActionItem actionItem, Form formForm)
        {
            _flowForm = formForm;
            // Action entries for the rows are added to this menu, not to a menu of the panel.
            _zendenexMenu = formForm.Menu;
            this.Width = formForm.Width;

            _actionItem = actionItem;
            // Computed once here; later navigation overwrites it before each new fetch.
            cataParam = GetActionParam(_actionItem);



        }

        public string BackParam
        {
            get { return backParam; }
            set { backParam = value; }
        }
        public string BackTag
        {
            get { return backTag; }
            set { backTag = value; }
        }

        public int ItemHeight
        {
            get { return itemHeight; }
            set { itemHeight = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        /// <summary>
        /// 1-based page number sent to the API. Lb_Click raises it for show-more, and ErrorStatusLb
        /// lowers it again when that fetch fails; both happen only when totalPages is above zero.
        /// </summary>
        private int CurPage = 1;

        /// <summary>
        /// True means the next scrollHandle replaces all rows and _basiccata; false means it
        /// appends the new page below the current rows. Only the show-more row sets it to false.
        /// </summary>
        private bool _ClearLB = true;
        /// <summary>
        /// Depth of nested lists opened by top-level type 1 actions, starting at 1. Going back with
        /// backTag list lowers it, and at 0 with BackParam form this control removes itself from
        /// the tab page.
        /// </summary>
        private int listCount = 1;
        private bool hasBack = false;
        /// <summary>
        /// Local back history, set after ActionSet opens a nested list or by the host. While true,
        /// a BACK row is shown and back reloads backActionItem instead of using the server's
        /// BackParam.
        /// </summary>
        public bool HasBack
        {
            get { return hasBack; }
            set { hasBack = value; }
        }

        /// <summary>
        /// Set only when the server reports more than one page, so it stays 0 for single-page lists
        /// and the CurPage adjustments are skipped. Loading a different list does not reset it.
        /// </summary>
        private int totalPages = 0;
        /// <summary>
        /// Action count of the last row that was checked for menu entries in the current
        /// scrollHandle; a row whose count equals it adds nothing, so rows sharing one action set
        /// do not repeat their entries.
        /// </summary>
        private int count = 0;


        /// <summary>
        /// Builds the list and loading panel and starts the first fetch; Width, Height and
        /// ItemHeight are read here, so they should be set before the call.
        /// </summary>
        public void Load()
        {
            // Disposes every child control already on the panel before the list and loading panel
            // are added again.
            foreach (Control ctrl in this.Controls)

            {
                ctrl.Dispose();
            }
            // Recording the width here keeps OnPaint from resizing again until the width really
            // changes.
            PreFormWidth = this.Width;
            Lb.ShowScrollbar = true;
            Lb.ItemHeight = this.itemHeight;
            Lb.LineColor = System.Drawing.Color.White;
            Lb.WrapText = false;
            // Text wrapping in scrollHandle measures with this font, so the wrap points depend on
            // it.
            Lb.Font = new System.Drawing.Font("宋体", 9, System.Drawing.FontStyle.Regular);
            Lb.Click += new EventHandler(Lb_Click);
            Lb.KeyUp += new KeyEventHandler(Lb_KeyUp);
            Lb.Width = this.Width;
            Lb.Height = this.Height;


            // Icons are read from embedded resources; the order of these four Add calls fixes the
            // ImageIndex values used by scrollHandle.
            _imageList.Images.Add(new Icon(this.GetType().Assembly.GetManifestResourceStream("CalraRel.Images.ICO.Star.ico"), imgHeight, imgHeight));
            _imageList.Images.Add(new Icon(this.GetType().Assembly.GetManifestResourceStream("CalraRel.Images.ICO.right.ico"), imgHeight, imgHeight));
            _imageList.Images.Add(new Icon(this.GetType().Assembly.GetManifestResourceStream("CalraRel.Images.ICO.row_down.ico"), imgHeight, imgHeight));
            _imageList.Images.Add(new Icon(this.GetType().Assembly.GetManifestResourceStream("CalraRel.Images.ICO.row_left.ico"), imgHeight, imgHeight));
            _imageList.ImageSize = new System.Drawing.Size(imgHeight, imgHeight);
            Lb.ImageList = _imageList;

            // The list stays hidden until scrollHandle has filled it, while the loading panel
            // covers the area.
            Lb.Hide();

            // The loading panel is 20 pixels shorter than the panel, and OnPaint keeps that offset
            // on resize.
            loadingPnl = new LoadingPanel(this.Width, this.Height - 20);
            // A retry after a failed fetch repeats the request with the same state.
            loadingPnl.RetryBtn.Click += new EventHandler(retryBtn_Click);
            loadingPnl.Show();
            this.Controls.Add(loadingPnl);
            this.Controls.Add(Lb);
            {

                // The network call runs on its own thread so the UI stays responsive; the result
                // comes back through invoker.
                Thread thread = new Thread(new ThreadStart(GetCataList));

                thread.Start();
            }


        }

        

        /// <summary>
        /// Joins the action's parameter string and its SourceID into one query string. For
        /// ActionParam type=2 and SourceID 15 the result is type=2&amp;SourceID=15; with an empty
        /// ActionParam it is &amp;SourceID=15, and with both empty it is an empty string.
        /// </summary>
        private string GetActionParam(ActionItem actionItem)
        {
            string actionParam = string.Empty;

            if (actionItem.ActionParam != string.Empty)
            {
                actionParam = actionItem.ActionParam;
            }
            if (actionItem.SourceID != string.Empty)
            {
                actionParam = actionParam + "&SourceID=" + actionItem.SourceID;
            }
            return actionParam;
        }

        /// <summary>
        /// Resizes the list and loading panel on the first paint after a width change, keeping the
        /// loading panel 20 pixels shorter than the panel.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The empty catch swallows any failure here, such as loadingPnl still being null
            // before Load; PreFormWidth then stays unchanged, so the resize is tried again on the
            // next paint.
            try
            {
                if (PreFormWidth != this.Width)
                {
                    Lb.Width = this.Width;
                    Lb.Height = this.Height;
                    loadingPnl.Width = this.Width;
                    loadingPnl.Height = this.Height-20;
                    PreFormWidth = this.Width;
                }

            }
            catch (System.Exception)
            {
            }
          
        }

        /// <summary>
        /// Runs the action whose ActionName equals the clicked menu text, searching the selected
        /// row's actions first and the list-level actions after them.
        /// </summary>
        private void mi_Click(Object sender, EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;

            // Starts empty, so with no usable selection only the list-level actions are searched.
            List<ActionItem> ais = new List<ActionItem>();

            if (Lb.SelectedIndex != -1)
            {
                if (Lb.SelectedIndex < Lb.Items.Count)
                {
                    if (Lb.Items[Lb.SelectedIndex].Tag != null)
                    {
                        // BACK and NAV rows have no actions of their own; if the list has none
                        // either, there is nothing to run, so the user is told and the method
                        // stops.
                        if (Lb.Items[Lb.SelectedIndex].Tag.ToString().ToLower() == "nav" || Lb.Items[Lb.SelectedIndex].Tag.ToString().ToLower() == "back")
                        {
                            if (_basiccata.actionItems.Count == 0)
                            {
                                MessageBox.Show("不能对导航键进行其他操作", "错误", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button2);
                                return;
                            }
                        }
                        // Maps the row index to a category index. With a BACK row at index 0, list
                        // row 3 maps to lItems[2].
                        if (Lb.Items[Lb.SelectedIndex].Tag.ToString() == "L")
                        {
                            int selectedIndex = Lb.SelectedIndex;
                            if (this._basiccata.HasBack || hasBack)
                            {
                                selectedIndex--;
                            }
                            ais = _basiccata.lItems[selectedIndex].actionItems;
                        }
                        else if (Lb.Items[Lb.SelectedIndex].Tag.ToString() == "C")
                        {
                            // Item rows follow the category rows.
                            int selectedIndex = Lb.SelectedIndex - _basiccata.lItems.Count;
                            // Example: with a BACK row and 4 category rows, list row 7 maps to
                            // cItems[7 - 4 - 1], which is cItems[2].
                            if (this._basiccata.HasBack || hasBack)
                            {
                                selectedIndex--;
                            }
                            ais = _basiccata.cItems[selectedIndex].actionItems;
                        }
                    }
                    
                    
                }
                

            }
            // List-level actions are searched after the row's own actions.
            if (_basiccata.actionItems != null && _basiccata.actionItems.Count > 0)
            {
                if (ais != null && ais.Count > 0)
                {
                    // Copying first keeps the list-level actions out of the row's stored
                    // actionItems; otherwise they would pile up there on every later click.
                    ais = new List<ActionItem>(ais);
                    foreach (ActionItem ai in _basiccata.actionItems)
                    {
                        ais.Add(ai);
                    }
                }
                else
                {
                    ais = _basiccata.actionItems;
                }

            }
            // Every action whose name equals the menu text runs, so two actions with the same name
            // both run.
            if (ais != null && ais.Count > 0)
            {
                foreach (ActionItem ai in ais)
                {
                    if (mi.Text == ai.ActionName)
                    {
                        this.ActionSet(ai);
                    }
                }
            }


        }
        /// <summary>
        /// Enter on the list acts like a tap on the selected row.
        /// </summary>
        private void Lb_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                Lb_Click(Lb, null);
            }
        }

        /// <summary>
        /// Repeats the last fetch with the state left unchanged, meaning the same action,
        /// parameter, page and _ClearLB, after a failure.
        /// </summary>
        private void retryBtn_Click(object sender, EventArgs e)
        {
            {
                loadingPnl.StatusLb.Text = "正在重试……";
                loadingPnl.RetryBtn.Visible = false;

                Thread thread = new Thread(new ThreadStart(GetCataList));

                thread.Start();
            }
        }

        /// <summary>
        /// Runs on a worker thread. It fetches one page for the current action, parameter and page,
        /// then hands the result or an error message to the UI thread. It reads the shared fields
        /// directly, so callers set them before starting the thread.
        /// </summary>
        private void GetCataList()
        {
            API api = new API();

            ContentListInfo cl = api.ReturnContentList(_actionItem.ZID, _actionItem.ActionID, cataParam, CurPage);
            // A null result counts as a failed fetch. The message travels as the sender argument,
            // and ErrorStatusLb casts it back to a string.
            if (cl == null)
            {
                if (invoker != null)
                {
                    EventHandler handle = new EventHandler(ErrorStatusLb);
                    invoker.BeginInvoke(handle, "内容清单加载失败，请确认您的手机网络是否正常", EventArgs.Empty);
                }
                return;
            }
            // Only multi-page results update totalPages, so the page count of an earlier list
            // survives a later single-page list.
            if (cl.pageInfo.TotalPages > 1)
                totalPages = cl.pageInfo.TotalPages;
            if (invoker != null)
            {
                // The title is stored before posting so that scrollHandle's caption write sees it.
                title = cl.Title;
                EventHandler handle = new EventHandler(scrollHandle);
                // The content list travels as the sender argument and is cast back in
                // scrollHandle.
                invoker.BeginInvoke(handle, cl, EventArgs.Empty);

            }
        }


        /// <summary>
        /// Runs on the UI thread after a failed fetch, with the message as sender. If the failure
        /// came from a show-more request, the LOADING row becomes a NAV row showing the message and
        /// the page increment is undone; the loading panel then shows the message and the retry
        /// button.
        /// </summary>
        private void ErrorStatusLb(object sender, EventArgs e)
        {
            try
            {
                string msg = (string)sender;
                if (Lb.Items.Count > 0)
                {
                    // The LOADING row exists only after a show-more tap, and a selection past the
                    // first row is also required here.
                    if (Lb.SelectedIndex > 0 && Lb.Items[Lb.Items.Count - 1].Tag.ToString() == "LOADING")
                    {
                        // The bitmap only supplies a Graphics object for measuring text; the
                        // message is wrapped to the list width minus 55 pixels.
                        Bitmap drawBits = new Bitmap(Lb.Width - 55, Lb.Height);
                        List<string> msgContent = DalnoVel.SFun.GetStringLine(Graphics.FromImage(drawBits), Lb.Font, Lb.Width - 55, msg);
                        // Lines after the first are joined with no separator, so the text holds at
                        // most one line break; lines A, B and C become A\nBC.
                        if (msgContent.Count > 1)
                        {
                            Lb.Items[Lb.Items.Count - 1].Text = msgContent[0] + "\n";
                            for (int i = 1; i < msgContent.Count; i++)
                            {
                                Lb.Items[Lb.Items.Count - 1].Text += msgContent[i];
                            }
                        }
                        else
                            Lb.Items[Lb.Items.Count - 1].Text = msgContent[0];
                        // Tagged NAV again so that a tap on it, as the last row, asks for the same
                        // page once more.
                        Lb.Items[Lb.Items.Count - 1].Tag = "NAV";
                        // Undoes Lb_Click's increment so a retry requests the page that failed.
                        if (totalPages > 0)
                            CurPage--;
                    }
                }
                // The status and retry button are on the loading panel, which stays visible only
                // while the list is hidden.
                loadingPnl.StatusLb.Text = msg;
                loadingPnl.RetryBtn.Visible = true;

            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Runs on the UI thread with the fetched ContentListInfo as sender and turns it into rows.
        /// A false status or an empty result replaces all rows with one E row and calls BackForm;
        /// otherwise rows are replaced or appended according to _ClearLB, and the action menu is
        /// rebuilt.
        /// </summary>
        private void scrollHandle(object sender, EventArgs e)
        {
            try
            {
                ContentListInfo cl = (ContentListInfo)sender;
                // The bitmap is used only to measure text; category and content rows wrap at the
                // list width minus 55, the back row at the list width minus 58.
                Bitmap drawBits = new Bitmap(Lb.Width - 20, Lb.Height);
                // Each exit path below calls EndUpdate, and so does the catch block.
                Lb.BeginUpdate();
                // A false status carries the server's message in ReturnCode, which is shown in a
                // message box and also as the only row.
                if (cl.statusInfo.Status == false)
                {
                    MessageBox.Show(cl.statusInfo.ReturnCode, cl.Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    Lb.Items.Clear();
                    OpenNETCF.Windows.Forms.ListItem item = new OpenNETCF.Windows.Forms.ListItem();
                    // Line breaks in the server text are removed before wrapping, so only the
                    // measured wrap points split the text.
                    List<string> itemContent = DalnoVel.SFun.GetStringLine(Graphics.FromImage(drawBits), Lb.Font, Lb.Width - 55, cl.statusInfo.ReturnCode.Replace("\r\n", ""));
                    if (itemContent.Count > 1)
                    {
                        item.Text = itemContent[0] + "\n";
                        for (int i = 1; i < itemContent.Count; i++)
                        {
                            item.Text += itemContent[i];
                        }
                    }
                    else
                        item.Text = itemContent[0];
                    // An E row ignores taps when it is the last row, which it always is here.
                    item.Tag = "E";

                    Lb.Items.Add(item);
                    Lb.EndUpdate();
                    Lb.Show();
                    loadingPnl.Hide();
                    // With local back history this returns to the previous list or view after the
                    // error; without it, nothing more happens.
                    this.BackForm();
                }
                else
                {
                    // With neither categories nor content, the server's Comment is shown in a
                    // message box and used as the row text; without a Comment a fixed no-content
                    // text is used instead.
                    if (cl.lItems.Count == 0 && cl.cItems.Count == 0)
                    {
                        string noContentMessage = string.Empty;


                        if (cl.Comment != string.Empty)
                        {
                            MessageBox.Show(cl.Comment, cl.Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                            noContentMessage = cl.Comment;
                        }
                        else
                        {
                            noContentMessage = "没有最新内容";
                        }
                        Lb.Items.Clear();
                        OpenNETCF.Windows.Forms.ListItem item = new OpenNETCF.Windows.Forms.ListItem();
                        List<string> itemContent = DalnoVel.SFun.GetStringLine(Graphics.FromImage(drawBits), Lb.Font, Lb.Width - 55, noContentMessage.Replace("\r\n", ""));
                        if (itemContent.Count > 1)
                        {
                            item.Text = itemContent[0] + "\n";
                            for (int i = 1; i < itemContent.Count; i++)
                            {
                                item.Text += itemContent[i];
                            }
                        }
                        else if (itemContent.Count > 0)
                            item.Text = itemContent[0];
                        else
                            item.Text = string.Empty;
                        item.Tag = "E";
                        Lb.Items.Add(item);
                        Lb.EndUpdate();
                        Lb.Show();
                        loadingPnl.Hide();
                        // Same back step as for a failed status; the return skips the row building
                        // below.
                        this.BackForm();
                        return;
                    }
                    else
                    {
                        // Resets the menu check for this batch of rows.
                        count = 0;
                        Lb.ItemHeight = itemHeight;
                        // A full reload starts the rows and _basiccata over and keeps only the
                        // server's title and back data. In append mode both keep their earlier
                        // contents, and the new rows go below.
                        if (_ClearLB)
                        {
                            Lb.Items.Clear();
                            _basiccata = new ContentListInfo();
                            _basiccata.Title = cl.Title;
                            _basiccata.HasBack = cl.HasBack;
                            _basiccata.BackParam = cl.BackParam;

                            // Server-side or local back history adds a BACK row at index 0; the
                            // index mapping in Lb_Click and mi_Click subtracts one under the same
                            // condition.
                            if (cl.HasBack || this.hasBack)
                            {
                                OpenNETCF.Windows.Forms.ListItem item =
                                    new OpenNETCF.Windows.Forms.ListItem("返回上级");
                                List<string> msgContent = DalnoVel.SFun.GetStringLine(Graphics.FromImage(drawBits), Lb.Font, Lb.Width - 20 - 38, "返回上级");
                                if (msgContent.Count > 1)
                                {
                                    item.Text = msgContent[0] + "\n";
                                    for (int i = 1; i < msgContent.Count; i++)
                                    {
                                        item.Text += msgContent[i];
                                    }
                                }
                                else
                                    item.Text = msgContent[0];
                                item.Tag = "BACK";
                                // Image 3 is the fourth icon loaded in Load.
                                item.ImageIndex = 3;
                                Lb.Items.Insert(0, item);
                            }
                        }

                        // In append mode this placeholder sits where the new page's rows begin.
                        if (Lb.Items.Count > 0)
                        {
                            // Removes the trailing "LOADING" placeholder row, only when the selection
                            // is not the first row.
                            if (Lb.SelectedIndex > 0 && Lb.Items[Lb.Items.Count - 1].Tag.ToString() == "LOADING")
                            {
                                Lb.Items.RemoveAt(Lb.Items.Count - 1);
                            }
                        }
                        // Item 1 is the action menu from the previous fetch and is dropped so the
                        // loops below can rebuild it, leaving item 0 alone. In append mode the
                        // rebuilt menu reflects only the new page.
                        if (_zendenexMenu.MenuItems.Count > 1)
                        {
                            _zendenexMenu.MenuItems.RemoveAt(1);
                        }
                        foreach (LItem l in cl.lItems)
                        {

                            // Stored in the same order as the rows, so the index mapping can find
                            // it later.
                            _basiccata.lItems.Add(l);

                            OpenNETCF.Windows.Forms.ListItem item = new OpenNETCF.Windows.Forms.ListItem();
                            List<string> joinMessage = DalnoVel.SFun.GetStringLine(Graphics.FromImage(drawBits), Lb.Font, Lb.Width - 55, l.CataName);
                            if (joinMessage.Count > 1)
                            {
                                item.Text = joinMessage[0] + "\n";
                                for (int i = 1; i < joinMessage.Count; i++)
                                {
                                    item.Text += joinMessage[i];
                                }
                            }
                            else
                                item.Text = joinMessage[0];
                            item.Tag = "L";
                            // Category rows use image 1, as content rows do; only the tag tells
                            // them apart.
                            item.ImageIndex = 1;
                            Lb.Items.Add(item);
                            // Entries are added only when this row's action count differs from the
                            // last count checked. Rows with 2, 2 and 3 actions add entries for the
                            // first and third row only.
                            if (l.actionItems.Count > 0 && count != l.actionItems.Count)
                            {
                                count = l.actionItems.Count;
                                // One non-default action becomes a top-level entry. Two actions
                                // with the first one default add only the second. Any other set
                                // with more than one action goes into a submenu, where
                                // AddActionMenuItem skips the default ones. A single default
                                // action adds nothing.
                                if (!l.actionItems[0].DefaultAction && count == 1)
                                {
                                    AddMenuItems(l.actionItems[0]
                                        );
                                }
                                else if (l.actionItems[0].DefaultAction && count - 1 == 1)
                                {
                                    AddMenuItems(l.actionItems[1]);
                                }
                                else if (count > 1)
                                {
                                    AddMenuItems(l.actionItems);
                                }
                            }


                        }
                        // Content rows follow all category rows of this page.
                        foreach (CItem c in cl.cItems)
                        {
                            _basiccata.cItems.Add(c);
                            OpenNETCF.Windows.Forms.ListItem item = new OpenNETCF.Windows.Forms.ListItem();
                            // Line breaks in the title are removed before wrapping.
                            List<string> joinMessage = DalnoVel.SFun.GetStringLine(Graphics.FromImage(drawBits), Lb.Font, Lb.Width - 55, c.Title.Replace("\r\n",""));
                            if (joinMessage.Count > 1)
                            {
                                item.Text = joinMessage[0]+"\n";
                                for (int i = 1; i < joinMessage.Count; i++)
                                {
                                    item.Text += joinMessage[i];
                                }
                            }
                            else if (joinMessage.Count > 0)
                                item.Text = joinMessage[0];
                            else
                                item.Text = string.Empty;
                            item.Tag = "C";
                            item.ImageIndex = 1;
                            Lb.Items.Add(item);
                            // Same menu rules as for category rows, sharing the same count.
                            if (c.actionItems.Count > 0 && count != c.actionItems.Count)
                            {
                                count = c.actionItems.Count;
                                if (count == 1 && !c.actionItems[0].DefaultAction)
                                {
                                    AddMenuItems(c.actionItems[0]
                                        );
                                }
                                else if (count - 1 == 1 && c.actionItems[0].DefaultAction)
                                {
                                    AddMenuItems(c.actionItems[1]);
                                }
                                else if (count > 1)
                                {
                                    AddMenuItems(c.actionItems);
                                }
                            }
                        }
                        // List-level actions are stored for mi_Click and follow the same menu
                        // rules as the row actions, but without the count check.
                        if (cl.actionItems != null && cl.actionItems.Count > 0)
                        {
                            _basiccata.actionItems = cl.actionItems;
                            if (cl.actionItems.Count == 1 && !cl.actionItems[0].DefaultAction)
                            {
                                AddMenuItems(cl.actionItems[0]);
                            }
                            else if (cl.actionItems.Count - 1 == 1 && cl.actionItems[0].DefaultAction)
                            {
                                AddMenuItems(cl.actionItems[1]);
                            }
                            else if (cl.actionItems.Count > 1)
                            {
                                AddMenuItems(cl.actionItems);
                            }
                        }


                        // Only a full reload moves the selection to the first row; after an append
                        // the selection is not reset here.
                        if (_ClearLB)
                        {
                            if (Lb.Items.Count > 0)
                                Lb.SelectedIndex = 0;
                        }



                        // A show-more row is added while pages remain; a tap on it fetches the
                        // next page and appends it.
                        if (cl.pageInfo.CurrentPage < cl.pageInfo.TotalPages)
                        {
                            OpenNETCF.Windows.Forms.ListItem item = new OpenNETCF.Windows.Forms.ListItem("显示更多>>");
                            // This row has its own larger bold font, unlike the list default.
                            item.Font = new System.Drawing.Font("宋体", 12, System.Drawing.FontStyle.Bold);
                            item.Tag = "NAV";
                            item.ImageIndex = 2;
                            Lb.Items.Add(item);
                        }


                        {
                            Lb.EndUpdate();
                            Lb.Show();
                            Lb.Focus();
                            loadingPnl.Hide();
                            // Shows the title written by the fetch thread as the form caption.
                            _flowForm.Text = title;
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Any failure while building rows goes through the same path as a failed fetch,
                // after the update batch has been closed.
                string errorMsg = ex.Message;
                Lb.EndUpdate();
                ErrorStatusLb(errorMsg, EventArgs.Empty);
            }
        }

        /// <summary>
        /// After an error or an empty list, steps back when local back history exists. Inside a
        /// TabControl with backTag list, it reloads the previous action and may drop this control
        /// once the nesting reaches zero. Otherwise, with backTag form, it removes CList controls
        /// from the hosting tab page or form and shows the Search controls there.
        /// </summary>
        private void BackForm()
        {
            try
            {
                if (hasBack)
                {
                    // Tab hosting is recognised only when the TabControl is the form's first
                    // control.
                    if (_flowForm.Controls[0] is TabControl)
                    {
                        if (backTag.ToLower() == "list")
                        {
                            // One nesting level is left before the previous action is reloaded.
                            listCount--;
                            Lb.Hide();
                            loadingPnl.Show();
                            // Restores the saved action and its parameters, and the reload
                            // replaces all rows.
                            _actionItem = backActionItem;
                            cataParam = GetActionParam(backActionItem);
                            this._ClearLB = true;


                            Thread thread = new Thread(new ThreadStart(GetCataList));

                            thread.Start();

                            // Depth 0 with BackParam form leaves no list to return to, so CList
                            // controls are removed from the current tab page and any Search
                            // control there is shown again.
                            if (listCount == 0 && backParam.ToLower() == "form")
                            {
                                TabControl tabControl1 = (TabControl)_flowForm.Controls[0];
                                TabPage currentPage = tabControl1.TabPages[tabControl1.SelectedIndex];
                                // Only acted on when the page holds more than one control.
                                if (currentPage.Controls.Count > 1)
                                {
                                    foreach (Control ctrl in currentPage.Controls)
                                    {
                                        if (backParam.ToLower() == "form")
                                        {
                                            if (ctrl is CList)
                                            {
                                                currentPage.Controls.Remove(ctrl);
                                            }
                                            if (ctrl is Search)
                                            {
                                                ctrl.Show();
                                            }
                                        }
                                    }
                                }
                            }
                            else if (listCount == 1 && backParam == string.Empty)
                            {
                                // Back at the top list with no BackParam, local back history ends,
                                // so later back taps use the server's BackParam instead.
                                hasBack = false;
                            }
                        }
                        else
                        {
                            // A backTag other than list only has an effect when it is form: CList
                            // controls leave the current tab page and Search controls are shown.
                            TabControl tabControl1 = (TabControl)_flowForm.Controls[0];
                            TabPage currentPage = tabControl1.TabPages[tabControl1.SelectedIndex];
                            if (currentPage.Controls.Count > 1)
                            {
                                foreach (Control ctrl in currentPage.Controls)
                                {
                                    if (backTag.ToLower() == "form")
                                    {
                                        if (ctrl is CList)
                                        {
                                            currentPage.Controls.Remove(ctrl);
                                        }
                                        if (ctrl is Search)
                                        {
                                            ctrl.Show();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without a TabControl the same removal works on the form's own controls,
                        // and only when there is more than one.
                        if (_flowForm.Controls.Count > 1)
                        {
                            foreach (Control ctrl in _flowForm.Controls)
                            {
                                if (backTag.ToLower() == "form")
                                {
                                    if (ctrl is CList)
                                    {
                                        _flowForm.Controls.Remove(ctrl);
                                    }
                                    if (ctrl is Search)
                                    {
                                        ctrl.Show();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// While the menu has at most one top-level item, the action becomes item 1 itself. Once
        /// item 1 exists, the action is added as its child, including when item 1 is a single
        /// action entry added earlier in the same fetch.
        /// </summary>
        private void AddMenuItems(ActionItem actionItem)
        {
            try
            {
                MenuItem mi1 = new MenuItem();
                mi1.Text = actionItem.ActionName;
                // The click is resolved by matching this text against action names in mi_Click.
                mi1.Click += new EventHandler(this.mi_Click);
                if (_zendenexMenu.MenuItems.Count == 1 || _zendenexMenu.MenuItems.Count == 0)
                {
                    _zendenexMenu.MenuItems.Add(mi1);
                }
                else
                {
                    MenuItem mi = _zendenexMenu.MenuItems[1];
                    mi.MenuItems.Add(mi1);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Creates item 1 as a submenu labelled 菜单 when it does not exist yet; otherwise the
        /// entries go under the existing item 1.
        /// </summary>
        private void AddMenuItems(List<ActionItem> actionItems)
        {
            try
            {
                if (_zendenexMenu.MenuItems.Count == 1 || _zendenexMenu.MenuItems.Count == 0)
                {
                    MenuItem mi1 = new MenuItem();
                    _zendenexMenu.MenuItems.Add(mi1);
                    mi1.Text = "菜单";
                    AddActionMenuItem(actionItems,mi1);
                }
                else
                {
                    MenuItem mi = _zendenexMenu.MenuItems[1];
                    AddActionMenuItem(actionItems, mi);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Adds one child per non-default action. Default actions are never listed; a tap on a
        /// content row runs them instead.
        /// </summary>
        private void AddActionMenuItem(List<ActionItem> actionItems,MenuItem miAction)
        {
            if (actionItems != null && actionItems.Count > 0)
            {
                MenuItem mai;
                foreach (ActionItem ai in actionItems)
                {
                    if (!ai.DefaultAction)
                    {
                        mai = new MenuItem();
                        mai.Text = ai.ActionName;
                        miAction.MenuItems.Add(mai);
                        mai.Click += new EventHandler(this.mi_Click);
                    }

                }
            }
        }

        /// <summary>
        /// Dispatches a tap or Enter by the selected row's tag. E is ignored, NAV loads the next
        /// page, BACK goes back, L opens a sub-category, and C acts on its content type or default
        /// action.
        /// </summary>
        private void Lb_Click(object sender, EventArgs e)
        {
            
            if (Lb.SelectedIndex != -1)
            {
                if (Lb.SelectedIndex < Lb.Items.Count)
                {
                    // E and NAV are acted on only as the last row; elsewhere they fall through to
                    // the tag checks below, where neither matches. LOADING and BACKING rows also
                    // match nothing, so taps during a fetch do nothing.
                    if (Lb.SelectedIndex == Lb.Items.Count - 1 && Lb.Items[Lb.SelectedIndex].Tag.ToString() == "E")
                    {
                        return;
                    }
                    else if (Lb.SelectedIndex == Lb.Items.Count - 1 && Lb.Items[Lb.SelectedIndex].Tag.ToString() == "NAV")
                    {

                        // The page advances only for lists known to have several pages.
                        if (totalPages > 0)
                        {
                            CurPage++;
                        }
                        // Append mode, so scrollHandle adds the next page below the current rows.
                        this._ClearLB = false;
                        // This placeholder is removed by scrollHandle on success or turned back
                        // into NAV by ErrorStatusLb on failure.
                        Lb.Items[Lb.SelectedIndex].Text = "正在获取数据，请稍后………";
                        Lb.Items[Lb.SelectedIndex].Tag = "LOADING";
                        Thread thread = new Thread(new ThreadStart(GetCataList));

                        thread.Start();


                    }
                    else
                    {

                        if (Lb.Items[Lb.SelectedIndex].Tag.ToString() == "BACK")
                        {
                            // Back resets the menu check and returns to page 1 before any branch
                            // below runs.
                            count = 0;
                            CurPage = 1;
                            // Local back history follows the same steps as BackForm, and most
                            // branches return early.
                            if (hasBack)
                            {
                                if (_flowForm.Controls[0] is TabControl)
                                {
                                    if (backTag.ToLower() == "list")
                                    {
                                        // Same as the list case in BackForm: one level up, then
                                        // the saved action is restored and reloaded.
                                        listCount--;
                                        Lb.Hide();
                                        loadingPnl.Show();
                                        _actionItem = backActionItem;
                                        cataParam = GetActionParam(backActionItem);
                                        this._ClearLB = true;
                                        Thread thread = new Thread(new ThreadStart(GetCataList));

                                        thread.Start();

                                        if (listCount == 0 && backParam.ToLower() == "form")
                                        {
                                            TabControl tabControl1 = (TabControl)_flowForm.Controls[0];
                                            TabPage currentPage = tabControl1.TabPages[tabControl1.SelectedIndex];
                                            if (currentPage.Controls.Count > 1)
                                            {
                                                foreach (Control ctrl in currentPage.Controls)
                                                {
                                                    if (backParam.ToLower() == "form")
                                                    {
                                                        if (ctrl is CList)
                                                        {
                                                            currentPage.Controls.Remove(ctrl);
                                                        }
                                                        if (ctrl is Search)
                                                        {
                                                            ctrl.Show();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (listCount == 1 && backParam == string.Empty)
                                        {
                                            hasBack = false;
                                        }
                                        // Returns because a fetch thread has already started, so
                                        // the shared reload below must not start another.
                                        return;
                                    }
                                    else
                                    {
                                        TabControl tabControl1 = (TabControl)_flowForm.Controls[0];
                                        TabPage currentPage = tabControl1.TabPages[tabControl1.SelectedIndex];
                                        if (currentPage.Controls.Count > 1)
                                        {
                                            foreach (Control ctrl in currentPage.Controls)
                                            {
                                                if (backTag.ToLower() == "form")
                                                {
                                                    if (ctrl is CList)
                                                    {
                                                        currentPage.Controls.Remove(ctrl);
                                                    }
                                                    if (ctrl is Search)
                                                    {
                                                        ctrl.Show();
                                                    }
                                                }
                                            }
                                        }
                                        // Leaving for the form needs no reload.
                                        return;
                                    }
                                }
                                else
                                {
                                    // Without a TabControl, CList controls are removed from the
                                    // form only when it holds more than one control.
                                    if (_flowForm.Controls.Count > 1)
                                    {
                                        foreach (Control ctrl in _flowForm.Controls)
                                        {
                                            if (backTag.ToLower() == "form")
                                            {
                                                if (ctrl is CList)
                                                {
                                                    _flowForm.Controls.Remove(ctrl);
                                                }
                                                if (ctrl is Search)
                                                {
                                                    ctrl.Show();
                                                }
                                            }
                                        }
                                        return;
                                    }
                                    else
                                    {
                                        // The form holds only this control, so it stays. The saved
                                        // action is restored, local back history ends, and the
                                        // shared reload below runs.
                                        if (backActionItem != null)
                                        {
                                            this._actionItem = backActionItem;
                                        }
                                        cataParam = GetActionParam(_actionItem);
                                        hasBack = false;
                                    }
                                }
                            }
                            else
                            {
                                // Without local history the current action is reloaded with the
                                // server's back parameter; the BACKING tag keeps further taps on
                                // this row inert.
                                Lb.Items[Lb.SelectedIndex].Text = "正在获取数据，请稍后………";
                                Lb.Items[Lb.SelectedIndex].Tag = "BACKING";
                                this.CurPage = 1;
                                cataParam = _basiccata.BackParam;
                            }
                            // Shared reload for every case that reaches here: all rows are
                            // replaced by a fetch on a worker thread.
                            this._ClearLB = true;
                            Lb.Hide();
                            loadingPnl.Show();
                            Thread reloadThread = new Thread(new ThreadStart(GetCataList));

                            reloadThread.Start();


                        }
                        else
                        {

                            if (Lb.Items[Lb.SelectedIndex].Tag != null)
                            {
                                if (Lb.Items[Lb.SelectedIndex].Tag.ToString() == "L")
                                {
                                    // Same mapping as in mi_Click: one less when a BACK row is
                                    // present.
                                    int selectedIndex = Lb.SelectedIndex;
                                    if (this._basiccata.HasBack || hasBack)
                                    {
                                        selectedIndex--;
                                    }
                                    // A sub-category reuses the current action and changes only
                                    // the parameters, from its first page.
                                    cataParam = this._basiccata.lItems[selectedIndex].ActionParam;
                                    // A sub-category always starts on page 1 and replaces all
                                    // rows.
                                    this.CurPage = 1;
                                    this._ClearLB = true;
                                    Lb.Hide();
                                    loadingPnl.Show();
                                    Thread thread = new Thread(new ThreadStart(GetCataList));

                                    thread.Start();
                                }
                                else if (Lb.Items[Lb.SelectedIndex].Tag.ToString() == "C")
                                {
                                    // Example: with no BACK row and 5 category rows, list row 6
                                    // maps to cItems[1].
                                    int selectedIndex = Lb.SelectedIndex - _basiccata.lItems.Count;

                                    if (this._basiccata.HasBack || hasBack)
                                    {
                                        selectedIndex--;
                                    }
                                    // Content type 10 calls the number in WebLink through the
                                    // phone API after the user confirms. Type 11 passes WebLink to
                                    // WMCore.OpenPIE after confirmation. Any other type runs the
                                    // entry's default actions.
                                    if (_basiccata.cItems[selectedIndex].ContentType == "10")
                                    {
                                        if (DialogResult.OK == MessageBox.Show("您将要拨打号码：" + _basiccata.cItems[selectedIndex].WebLink
                                            , "电话拨打确认"
                                            , MessageBoxButtons.OKCancel
                                            , MessageBoxIcon.Question
                                            , MessageBoxDefaultButton.Button1
                                            ))
                                        {
                                            Microsoft.WindowsMobile.Telephony.Phone p = new Microsoft.WindowsMobile.Telephony.Phone();
                                            p.Talk(_basiccata.cItems[selectedIndex].WebLink);
                                        }
                                    }
                                    else if (_basiccata.cItems[selectedIndex].ContentType == "11")
                                    {
                                        if (DialogResult.OK == MessageBox.Show("您将要打开手机浏览器访问：" + _basiccata.cItems[selectedIndex].WebLink
                                            , "浏览器打开确认"
                                            , MessageBoxButtons.OKCancel
                                            , MessageBoxIcon.Question
                                            , MessageBoxDefaultButton.Button1
                                            ))
                                        {
                                            WMCore.OpenPIE(_basiccata.cItems[selectedIndex].WebLink);
                                        }

                                    }
                                    else if (_basiccata.cItems[selectedIndex].actionItems != null && _basiccata.cItems[selectedIndex].actionItems.Count > 0)
                                    {
                                        // Each default action runs through ActionSet; a tap does
                                        // not run the non-default ones.
                                        foreach (ActionItem ai in _basiccata.cItems[selectedIndex].actionItems)
                                        {
                                            if (ai.DefaultAction)
                                            {
                                                ActionSet(ai);
                                            }
                                            else
                                            {
                                                MenuItem mi = new MenuItem();
                                                mi.Text = ai.ActionName;

                                            }
                                        }
                                    } 
                                }
                            }
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Carries out one action by its ActionType code. When another control then shares the
        /// host, menu item 0 is renamed 返回. The catch at the end swallows every failure.
        /// </summary>
        private void ActionSet(ActionItem ai)
        {
            API api = new API();

            try
            {
                switch (ai.ActionType)
                {
                    // Type 1 opens another list in this control. The previous action is saved for
                    // back only when the current data has no server-side back, and only then does
                    // the nesting depth grow.
                    case "1":
                        if (!this._basiccata.HasBack)
                        {
                            this.backActionItem = _actionItem;
                            this._actionItem = ai;
                            hasBack = true;
                            listCount++;
                        }
                        this.CurPage = 1;
                        this._ClearLB = true;
                        this.cataParam = GetActionParam(ai);
                        this._actionItem = ai;
                        // Makes back reload backActionItem.
                        this.backTag = "List";
                        Lb.Hide();
                        loadingPnl.Show();
                        Thread thread = new Thread(new ThreadStart(GetCataList));

                        thread.Start();
                        break;
                    // Types 2 and 11 show a modal ShowWeb window owned by the form, and using
                    // disposes it once ShowDialog returns.
                    case "2":
                    case "11":
                        using (ShowWeb sw = new ShowWeb(ai))
                        {
                            sw.Owner = _flowForm;
                            sw.ShowDialog();
                        }
                        break;
                    // Type 3 puts a Search control, sized like this list, on the current tab page
                    // or the form, then hides this list; backTag becomes list.
                    case "3":
                        backTag = "list";
                        Search s = new Search(ai,_flowForm);
                        if (_flowForm.Controls.Count > 0)
                        {
                            if (_flowForm.Controls[0] is TabControl)
                            {
                                // The tab index is kept for the menu check after the switch.
                                tabPageIndex = ((TabControl)_flowForm.Controls[0]).SelectedIndex;
                                ((TabControl)_flowForm.Controls[0]).TabPages[tabPageIndex].Controls.Add(s);
                            }
                            else
                            {
                                _flowForm.Controls.Add(s);
                            }

                        }
                        else
                        {
                            _flowForm.Controls.Add(s);
                        }
                        s.Width = this.Width;
                        s.Height = this.Height;
                        s.Load();
                        s.Focus();
                        this.Hide();
                        s.Show();
                        break;
                    // Type 4 calls the API synchronously on the UI thread. A result with follow-up
                    // actions runs each one by the same type codes. A result without them shows
                    // its message and, on success, reloads the current list with unchanged state.
                    case "4":
                        ActionResult ar = api.ReturnActionResult(ai.ZID, ai.ActionID, ai.SourceID, ai.ActionParam, null);
                        if (ar != null)
                        {

                            if (ar.actionItems != null && ar.actionItems.Count > 0)
                            {
                                foreach (ActionItem ai1 in ar.actionItems)
                                {
                                    switch (ai1.ActionType)
                                    {
                                        case "1":
                                            // Unlike the top-level type 1 case, listCount does not
                                            // grow here.
                                            if (!this._basiccata.HasBack)
                                            {
                                                this.backActionItem = _actionItem;
                                                this._actionItem = ai1;
                                                hasBack = true;
                                            }
                                            this.CurPage = 1;
                                            this._ClearLB = true;
                                            this.cataParam = GetActionParam(ai1);
                                            this._actionItem = ai1;
                                            this.backTag = "List";
                                            Lb.Hide();
                                            loadingPnl.Show();
                                            Thread listThread = new Thread(new ThreadStart(GetCataList));

                                            listThread.Start();
                                            break;
                                        case "2":
                                        case "11":
                                            using (ShowWeb sw = new ShowWeb(ai1))
                                            {
                                                sw.Owner = _flowForm;
                                                sw.ShowDialog();
                                            }
                                            break;
                                        case "3":
                                            backTag = "list";
                                            Search s1 = new Search(ai1,_flowForm);
                                            if (_flowForm.Controls.Count > 0)
                                            {
                                                if (_flowForm.Controls[0] is TabControl)
                                                {
                                                    tabPageIndex = ((TabControl)_flowForm.Controls[0]).SelectedIndex;
                                                    ((TabControl)_flowForm.Controls[0]).TabPages[tabPageIndex].Controls.Add(s1);
                                                }
                                                else
                                                {
                                                    _flowForm.Controls.Add(s1);
                                                }

                                            }
                                            else
                                            {
                                                _flowForm.Controls.Add(s1);
                                            }
                                            s1.Width = this.Width;
                                            s1.Height = this.Height;
                                            s1.Load();
                                            s1.Focus();
                                            this.Hide();
                                            s1.Show();
                                            break;
                                        case "4":
                                            // A follow-up type 4 action is run the same way, but
                                            // its own follow-up actions are not processed.
                                            ActionResult ar1 = api.ReturnActionResult(ai1.ZID, ai1.ActionID, ai1.SourceID, ai1.ActionParam, null);
                                            if (ar1.statusInfo.Status)
                                            {
                                                // The message box caption comes from the
                                                // ZendenexName app setting.
                                                MessageBox.Show(ar1.statusInfo.ReturnCode, ConfigurationSettings.AppSettings["ZendenexName"].ToString(), MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button2);
                                                Lb.Hide();
                                                loadingPnl.Show();
                                                Thread thread1 = new Thread(new ThreadStart(GetCataList));

                                                thread1.Start();
                                            }
                                            else
                                            {
                                                MessageBox.Show(ar1.statusInfo.ReturnCode, ConfigurationSettings.AppSettings["ZendenexName"].ToString(), MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button2);
                                            }
                                            break;
                                        case "10":
                                            // Follow-up type 10 opens ShowHtml for that action's
                                            // SourceID.
                                            using (ShowHtml sh = new ShowHtml(ai1.SourceID))
                                            {
                                                sh.Owner = _flowForm;
                                                sh.ShowDialog();
                                            }
                                            break;
                                        default:
                                            break;

                                    }
                                }
                            }
                            else
                            {
                                if (ar.statusInfo.Status)
                                {
                                    MessageBox.Show(ar.statusInfo.ReturnCode, ConfigurationSettings.AppSettings["ZendenexName"].ToString(), MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button2);
                                    Lb.Hide();
                                    loadingPnl.Show();
                                    Thread reloadThread = new Thread(new ThreadStart(GetCataList));

                                    reloadThread.Start();
                                }
                                else
                                {
                                    MessageBox.Show(ar.statusInfo.ReturnCode, ConfigurationSettings.AppSettings["ZendenexName"].ToString(), MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button2);
                                }
                            }
                        }
                        break;
                    // Type 10 shows ShowHtml for the action's SourceID as a modal dialog, disposed
                    // by using.
                    case "10":
                        using (ShowHtml sh = new ShowHtml(ai.SourceID))
                        {
                            sh.Owner = _flowForm;
                            sh.ShowDialog();
                        }

                        break;
                    // Type 102 passes SourceID to WMCore.OpenPIE after the user confirms.
                    case "102":
                        if (DialogResult.OK == MessageBox.Show("您将要打开手机浏览器下载文件"
                            , "浏览器打开确认"
                            , MessageBoxButtons.OKCancel
                            , MessageBoxIcon.Question
                            , MessageBoxDefaultButton.Button1
                            ))
                        {
                            WMCore.OpenPIE(ai.SourceID);
                        }
                        break;
                    default:
                        break;
                }
                // More than one control on the tab page at tabPageIndex, or on the form, means
                // something is stacked, so item 0 reads 返回. Only type 3 actions update
                // tabPageIndex, so it starts at 0.
                if (_flowForm.Controls.Count > 0 && _flowForm.Controls[0] is TabControl)
                {
                    int tabPageControlCount = ((TabControl)_flowForm.Controls[0]).TabPages[tabPageIndex].Controls.Count;
                    if (tabPageControlCount > 1)
                    {
                        _zendenexMenu.MenuItems[0].Text = "返回";
                    }
                }
                else if (_flowForm.Controls.Count > 1)
                {
                    _zendenexMenu.MenuItems[0].Text = "返回";
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Releases the list items, list, invoker, loading panel and image list before base
        /// disposal. Because invoker becomes null, a fetch thread that finishes later skips posting
        /// its result.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                _basiccata = null;
                // Each list item is disposed before the collection is cleared.
                foreach (OpenNETCF.Windows.Forms.ListItem items in Lb.Items)
                {
                    items.Dispose();
                }
                Lb.Items.Clear();
                Lb.Dispose();
                invoker.Dispose();
                invoker = null;
                loadingPnl.Dispose();
                _imageList.Dispose();
                base.Dispose(disposing);

            }
            catch (System.Exception)
            {
            }
        }



    }

}
