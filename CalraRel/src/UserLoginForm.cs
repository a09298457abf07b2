/*
 * Account form with two tab layouts chosen by whether a login string is stored. Signed out, it
 * offers login, registration and one-tap registration; signed in, it offers account details,
 * password change, rename and switching user. SetTab builds each page's controls on demand into
 * shared fields, and the page being left is emptied and its controls disposed when the selection
 * changes. Every submit button goes to btnLogin_Click, which turns the tagged text boxes into a
 * form string, calls the matching DalnoVel.API method, and records the result in Registry and
 * lblError.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Windows.Forms;
using DalnoVel;

namespace CalraRel
{
    /// <summary>
    /// 用户操作界面
    /// </summary>
    public class UserLoginForm : Form
    {
        // 登录字符串
        string loginStr=string.Empty;
        /// <summary>
        /// Layout offsets in pixels: marginRight is both the title's X and the gap taken off when
        /// input widths are computed, and marginTop is both the title's Y and the vertical gap
        /// between rows.
        /// </summary>
        private const int marginLeft = 5;
        private const int marginRight = 15;
        private const int marginTop = 10;

        private System.ComponentModel.IContainer components = null;
        private MainMenu mainMenu1;
        private MenuItem MIBackMainForm;
        private TabControl tabControlNav;
        private TabPage tabPageLogin;
        private TabPage tabPageRegister;
        private TabPage tabPageEditPassword;
        private TabPage tabPageEditName;
        private TabPage tabPageAutoReg;
        private TabPage tabPageLoginOut;

        /// <summary>
        /// Shared control fields that every SetTab reassigns; their names don't fix their roles,
        /// since lblEmail and lblPhone show the user name and password on signed-in pages, and
        /// txtName holds the old password on the password page and the new name on the rename page.
        /// </summary>
        private Label lblName;
        private TextBox2 txtName;
        private Label lblPassword;
        private TextBox2 txtPassword;
        private Label lblEmail;
        private TextBox2 txtEmail;
        private Label lblPhone;
        private TextBox2 txtPhone;
        private Label lblError;
        private Label lblTitle;
        private OpenNETCF.Windows.Forms.Button2 btnSubmit;
        /// <summary>
        /// controlWidth is recomputed on each build as tab width minus label width minus
        /// marginRight, and is used for value labels, inputs and the button; controlHeight is the
        /// row height picked from the form width.
        /// </summary>
        private int controlWidth;
        private int controlHeight;
        private int quickRegistration;

        /// <summary>
        /// 构造方法
        /// </summary>
        public UserLoginForm()
        {
            // The constructor only picks the window title from this value; SetTab reads the stored
            // login state again on every build.
            loginStr = Registry.ReadLoginStr();       // 获取登录状态
            this.quickRegistration = SFun.GetQueryInt(ConfigurationSettings.AppSettings["quickRegistration"]);
            InitializeComponent();
            if(!string.IsNullOrEmpty(loginStr))
            {
                this.Text = "账户设置";
            }
            else this.Text = "用户登录";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // DisposeAll runs whether or not disposing is true, after components.
            this.DisposeAll();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds only the frame: the menu, the tab control and six empty tab pages. Only the first
        /// three pages are added here; SetTab later adds tabPageLoginOut for the signed-in layout,
        /// and the edit-password and edit-name pages are configured but not added, because SetTab
        /// reuses pages 1 and 2 for those roles. SetTab also sets the captions of the first three
        /// pages.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.MIBackMainForm = new MenuItem();
            this.tabControlNav = new TabControl();
            this.tabPageLogin = new TabPage();
            this.tabPageRegister = new TabPage();
            this.tabPageAutoReg = new TabPage();
            this.tabPageEditPassword = new TabPage();
            this.tabPageEditName = new TabPage();
            this.tabPageLoginOut = new TabPage();
            this.tabControlNav.SuspendLayout();
            this.tabPageLogin.SuspendLayout();
            this.tabPageRegister.SuspendLayout();
            this.tabPageAutoReg.SuspendLayout();
            this.tabPageEditPassword.SuspendLayout();
            this.tabPageEditName.SuspendLayout();
            this.SuspendLayout();
            this.ClientSize = new Size(240, 268);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.MIBackMainForm);
            // 
            // MIBackMainForm
            // 
            this.MIBackMainForm.Text = "返回首页";
            this.MIBackMainForm.Click += new EventHandler(this.MIBackMainForm_Click);
            // 
            // tabControlNav
            // 
            this.tabControlNav.Controls.Add(this.tabPageLogin);
            this.tabControlNav.Controls.Add(this.tabPageRegister);
            this.tabControlNav.Controls.Add(this.tabPageAutoReg);
            this.tabControlNav.Location = new Point(0, 0);
            this.tabControlNav.Name = "tabControlNav";
            this.tabControlNav.SelectedIndex = 0;
            this.tabControlNav.Width = this.ClientSize.Width;
            this.tabControlNav.SelectedIndexChanged += new EventHandler(this.tabControlNav_SelectedIndexChanged);
            this.tabControlNav.Font = new Font("宋体", 9F, FontStyle.Regular);
            this.tabControlNav.Height = this.Height - SFun.GetStringHeight(this.Width, "s", this.tabControlNav.Font) * 2;
            this.tabControlNav.TabIndex = 1;
            // 
            // tabPageLogin
            // 
            this.tabPageLogin.Location = new Point(0, 0);
            this.tabPageLogin.Name = "tabPageLogin";
            this.tabPageLogin.Size = new Size(this.tabControlNav.Width, this.tabControlNav.Height);
            // 
            // tabPageRegister
            // 
            this.tabPageRegister.Location = new Point(0, 0);
            this.tabPageRegister.Name = "tabPageRegister";
            this.tabPageRegister.Size = new Size(this.tabControlNav.Width, this.tabControlNav.Height);
            // 
            // tabPageAutoReg
            // 
            this.tabPageAutoReg.Location = new Point(0, 0);
            this.tabPageAutoReg.Name = "tabPageAutoReg";
            this.tabPageAutoReg.Size = new Size(this.tabControlNav.Width, this.tabControlNav.Height);
            // 
            // tabPageEditPassword
            // 
            this.tabPageEditPassword.Location = new Point(0, 0);
            this.tabPageEditPassword.Name = "tabPageEditPassword";
            this.tabPageEditPassword.Size = new Size(this.tabControlNav.Width, this.tabControlNav.Height);
            this.tabPageEditPassword.Text = "修改密码";
            // 
            // tabPageEditName
            // 
            this.tabPageEditName.Location = new Point(0, 0);
            this.tabPageEditName.Name = "tabPageEditName";
            this.tabPageEditName.Size = new Size(this.tabControlNav.Width, this.tabControlNav.Height);
            this.tabPageEditName.Text = "修改登录名";
            // 
            // tabPageLoginOut
            // 
            this.tabPageLoginOut.Location = new Point(0, 0);
            this.tabPageLoginOut.Name = "tabPageLoginOut";
            this.tabPageLoginOut.Size = new Size(this.tabControlNav.Width, this.tabControlNav.Height);
            this.tabPageLoginOut.Text = "切换用户";
            // 
            // UserLoginForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.Controls.Add(this.tabControlNav);
            this.Menu = this.mainMenu1;
            this.Name = "UserLoginForm";
            this.Load += new EventHandler(this.UserLoginForm_Load);
            this.tabControlNav.ResumeLayout(false);
            this.tabPageLogin.ResumeLayout(false);
            this.tabPageRegister.ResumeLayout(false);
            this.tabPageAutoReg.ResumeLayout(false);
            this.tabPageEditPassword.ResumeLayout(false);
            this.tabPageEditName.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Disposes the menu, the tab control and every tab page, including pages that are not on
        /// the tab control at the time.
        /// </summary>
        private void DisposeAll()
        {
            this.mainMenu1.Dispose();
            this.MIBackMainForm.Dispose();
            this.tabControlNav.Dispose();
            this.tabPageLogin.Dispose();
            this.tabPageRegister.Dispose();
            this.tabPageEditPassword.Dispose();
            this.tabPageEditName.Dispose();
            this.tabPageAutoReg.Dispose();
            this.tabPageLoginOut.Dispose();
        }

        /// <summary>
        /// Set to true on each path that stores a new login string or runs the switch-account
        /// reset; nothing in this form sets it back to false.
        /// </summary>
        private bool isLoad;
        /// <summary>
        /// 是否加载
        /// </summary>
        public bool IsLoad
        {
            get { return this.isLoad; }
        }
        /// <summary>
        /// index starts at 0, so the first build is page 0 in whichever layout the stored login
        /// state selects.
        /// </summary>
        private void UserLoginForm_Load(object sender, EventArgs e)
        {
            this.SetTab(this.index);
        }

        private void MIBackMainForm_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 点击登录按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLogin_Click(object sender, EventArgs e)
        {
            // A busy suffix is appended and the button disabled until the request ends; each
            // completion path strips the suffix again with Replace.
            OpenNETCF.Windows.Forms.Button2 btn = (OpenNETCF.Windows.Forms.Button2)sender;
            btn.Text += "中...";
            btn.Enabled = false;
            string formString = string.Empty;
            // The Tag set by SetTab picks the action; lowering it lets the tags editPassword and
            // editName match the lower-case comparisons below.
            string flag = btn.Tag.ToString().ToLower();
            // 看看是登录还是修改登录名
            string userName = string.Empty;
            // Each tagged TextBox2 on the current page adds one Tag=value& pair, with the value
            // trimmed and percent-encoded. For example, tags U and P holding "bob" and "a b"
            // produce "U=bob&P=a%20b&", trailing ampersand included. Pairs follow the order in
            // which SetTab added the boxes, and labels and the button are skipped.
            foreach (Control c in this.tabControlNav.TabPages[this.tabControlNav.SelectedIndex].Controls)
            {
                if (c is TextBox2 && c.Tag != null)
                {
                    // userName comes from whichever box holds the name under this page's tags: U
                    // for login and switch, UserName for registration, NewUserName for rename. On
                    // other pages it stays empty.
                    if (c.Tag.ToString() == "U" || c.Tag.ToString() == "UserName" || c.Tag.ToString() == "NewUserName") userName = c.Text.Trim();
                    formString += c.Tag + "=" + System.Uri.EscapeDataString(((TextBox2)c).Text.Trim()) + "&";

                }
            }
            DalnoVel.API api = new API();

            // Login, which the signed-in switch-user page also uses, succeeds only when the reply
            // carries a non-empty LoginStr. The login string and user name are then stored, the
            // stored password is blanked, IsLoad is set and the form closes. A null reply shows a
            // network error, and an empty LoginStr shows the server's ReturnCode.
            if (flag == "login")    // 用户登录
            {
                try
                {
                    // 提交表单数据
                    LoginStatusInfo lsi = api.ReturnLoginInfo(formString);
                    if (lsi == null) this.lblError.Text = "网络故障，请重试";
                    else
                    {
                        if (string.IsNullOrEmpty(lsi.LoginStr))
                        {
                            this.lblError.Text = lsi.Status.ReturnCode;

                        }
                        else
                        {
                            Registry.WriteLoginStr(lsi.LoginStr);
                            Registry.WriteValue("UserName", userName);
                            Registry.WriteValue("Password", "");
                            btn.Text = btn.Text.Replace("中...", "");
                            btn.Enabled = true;
                            this.isLoad = true;
                            this.Close();
                        }
                    }
                    // Runs after both failure and success; after a successful Close it repeats the
                    // reset already done above.
                    btn.Text = btn.Text.Replace("中...", "");
                    btn.Enabled = true;
                }
                catch (Exception) { this.lblError.Text = "网络故障，请重试"; }
            }
            // 用户注册
            else if (flag == "register")
            {
                try
                {
                    // Registration follows the login flow with the registration call: a non-empty
                    // LoginStr stores the new session, the name from the UserName box and a blank
                    // password, then closes the form.
                    LoginStatusInfo lsi = api.ReturnUserRegInfo(formString);
                    if (lsi == null) this.lblError.Text = "网络故障，请重试";
                    else
                    {
                        if (!string.IsNullOrEmpty(lsi.LoginStr))
                        {
                            Registry.WriteLoginStr(lsi.LoginStr);
                            Registry.WriteValue("UserName", userName);
                            Registry.WriteValue("Password", "");
                            this.isLoad = true;
                            btn.Text = btn.Text.Replace("中...", "");
                            btn.Enabled = true;
                            this.Close();
                        }
                        else
                        {
                            this.lblError.Text = lsi.Status.ReturnCode;

                        }
                    }
                    btn.Text = btn.Text.Replace("中...", "");
                    btn.Enabled = true;
                }
                catch (Exception) { this.lblError.Text = "网络故障，请重试"; }
            }
            // 编辑登陆名
            else if (flag == "editname")
            {
                try
                {
                    // 提交表单数据
                    LoginStatusInfo lsi = api.ReturnUserNameEditInfo(formString);
                    if (lsi == null) this.lblError.Text = "网络错误，请重试";
                    else
                    {
                        // Renaming leaves the session as it is. A non-empty LoginStr marks success
                        // and saves the name typed in the NewUserName box, and in both outcomes
                        // the server's ReturnCode is shown.
                        if (lsi.LoginStr != "")
                        {
                            Registry.WriteValue("UserName", userName);
                            this.lblError.Text = lsi.Status.ReturnCode;
                        }
                        else
                        {
                            this.lblError.Text = lsi.Status.ReturnCode;
                        }
                    }
                    btn.Text = btn.Text.Replace("中...", "");
                    btn.Enabled = true;
                }
                catch (Exception) { this.lblError.Text = "网络错误，请重试"; }
            }
            // 编辑密码
            else if (flag == "editpassword")
            {
                try
                {
                    // 提交表单数据
                    StatusInfo lsi = api.ReturnEditPswInfo(formString);
                    if (lsi == null) this.lblError.Text = "网络错误，请重试";
                    else
                    {
                        if (lsi.Status)
                        {
                            this.lblError.Text = lsi.ReturnCode;
                            if (lsi.Status)     // 清空密码
                            {
                                Registry.WriteValue("Password", "");
                            }
                        }
                        else
                        {
                            this.lblError.Text = lsi.ReturnCode;

                        }
                    }
                    btn.Text = btn.Text.Replace("中...", "");
                    btn.Enabled = true;
                }
                catch (Exception) { this.lblError.Text = "网络错误，请重试"; }
            }
            else if (flag == "auto")
            {
                try
                {
                    // One-tap registration sends no form data. On success the generated name and
                    // password are stored with the new login string and shown in a message box.
                    // SetTab then rebuilds the current page, which comes out in the signed-in
                    // layout because a login string is now stored.
                    AutoRegStatusInfo lsi = api.ReturnAutoLoginInfo();
                    if (lsi == null) this.lblError.Text = "网络错误，请重试";
                    else
                    {
                        if (!string.IsNullOrEmpty(lsi.LoginStr))
                        {
                            this.lblEmail.Text = lsi.UserName;
                            this.lblPhone.Text = lsi.PassWord;
                            this.loginStr = lsi.LoginStr;
                            Registry.WriteValue("UserName", lsi.UserName);
                            Registry.WriteValue("Password", lsi.PassWord);
                            Registry.WriteLoginStr(this.loginStr);

                            MessageBox.Show("您的用户名：\t" + lsi.UserName + "\r\n您的密码：\t" + lsi.PassWord + "\r\n提示：请您尽快修改您的密码", "注册成功！");
                            this.isLoad = true;
                            this.SetTab(this.index);
                        }
                        else
                        {
                            this.lblError.Text = lsi.Status.ReturnCode;

                        }
                    }
                }
                catch (Exception) { this.lblError.Text = "网络错误，请重试"; }
            }
            // 出错或失败后可以再次提交；成功后页面已重建的不再恢复
            if (btn == this.btnSubmit)
            {
                // Covers the paths that skip the in-branch reset: an exception from the API call,
                // or the auto branch, which never resets inside its try. After a successful
                // one-tap registration, SetTab has already assigned a new button to btnSubmit, so
                // the clicked button no longer matches and keeps its busy state.
                btn.Text = btn.Text.Replace("中...", "");
                btn.Enabled = true;
            }
        }

        /// <summary>
        /// Index of the page whose controls are currently built. It lags SelectedIndex until the
        /// change handler runs, which is how that handler knows which page to empty.
        /// </summary>
        private int index;
        // 导航选中项更改时切换
        private void tabControlNav_SelectedIndexChanged(object sender, EventArgs e)
        {
            // For example, moving from page 0 to page 2 empties page 0 and then builds page 2.
            int i = this.index;     // 离开的页面
            this.index = ((TabControl)sender).SelectedIndex;
            // Any exception during teardown or rebuild is swallowed, and the page stays as far as
            // the build got.
            try
            {
                if(this.tabControlNav.TabPages[i].Controls.Count>0)
                {
                    this.tabControlNav.TabPages[i].SuspendLayout();
                    // The controls are copied out first because Clear changes the collection. Each
                    // is disposed after being detached, so the shared fields point at disposed
                    // controls until SetTab assigns new ones.
                    System.Collections.ArrayList items = new System.Collections.ArrayList(this.tabControlNav.TabPages[i].Controls);
                    this.tabControlNav.TabPages[i].Controls.Clear();   // 清空页面
                    foreach (Control item in items)
                    {
                        item.Dispose();
                    }
                    this.tabControlNav.TabPages[i].ResumeLayout();
                }
                this.SetTab(index);
            }
            catch (Exception)
            {
            }
            
        }
        /// <summary>
        /// 设置每个TabPage的界面
        /// </summary>
        /// <param name="index"></param>
        private void SetTab(int index)
        {
            // 读取登录状态
            this.loginStr = Registry.ReadValue("LoginStr");
            // The stored login string picks the layout on every build, so a value written by a
            // successful submit takes effect on the next build.
            if (!string.IsNullOrEmpty(loginStr))
            {
                this.Text = "账户设置";
                // The fourth page is added only while fewer than four pages are present, so
                // repeated builds never add it twice; the captions of all four pages are rewritten
                // each time.
                if (this.tabControlNav.Controls.Count < 4)
                {
                    this.tabControlNav.Controls.Add(this.tabPageLoginOut);
                }
                this.tabControlNav.TabPages[0].Text = "用户信息";
                this.tabControlNav.TabPages[1].Text = "修改密码";
                this.tabControlNav.TabPages[2].Text = "修改登录名";
                this.tabControlNav.TabPages[3].Text = "切换用户";
            }
            else
            {
                this.Text = "用户登录";
                if (this.tabControlNav.Controls.Count < 4)
                {
                    this.tabControlNav.Controls.Remove(this.tabPageLoginOut);
                }
                this.tabControlNav.TabPages[0].Text = "登录";
                this.tabControlNav.TabPages[1].Text = "注册";
                this.tabControlNav.TabPages[2].Text = "一键注册";
            }
            // A fresh set of labels, boxes and button is created on every build and assigned to
            // the shared fields, so btnLogin_Click and later code always see the controls of the
            // most recent build.
            lblName = new Label();
            txtName = new TextBox2();
            lblPassword = new Label();
            txtPassword = new TextBox2();
            lblEmail = new Label();
            txtEmail = new TextBox2();
            lblPhone = new Label();
            txtPhone = new TextBox2();

            lblError = new Label();
            lblTitle = new Label();
            btnSubmit = new OpenNETCF.Windows.Forms.Button2();
            // Rows stack downward: the title sits at Y marginTop, the error label sits under it,
            // and each later row sits at the previous row's Y plus marginTop plus that row's
            // height. With controlHeight 20, the title is at 10, the error label at 30 and the
            // first row at 50; on the signed-in info page the second row is at 50 + 10 + 20 = 80.
            lblTitle.Location = new Point(marginRight, marginTop);      // 标题Labe位置
            lblError.Location = new Point(marginLeft, lblTitle.Location.Y + lblTitle.Height);
            lblError.Width = this.Width;
            lblError.ForeColor = System.Drawing.Color.Red;
            // Width tiers: a form wider than 320 gets 100-pixel labels and 40-pixel rows, wider
            // than 240 gets 100 and 30, and anything narrower gets 50 and 20.
            int n = 0;
            // 根据不同屏幕宽度，适配控件文字宽度
            if (this.Width > 320)
            {
                n = 10;
                this.controlHeight = 40;
            }
            else if (this.Width > 240)
            {
                this.controlHeight = 30;
                n = 10;
            }
            else
            {
                n = 5;
                this.controlHeight = 20;
            }
            lblName.Width = 10 * n;
            lblPassword.Width = 10 * n;
            lblPhone.Width = 10 * n;
            lblEmail.Width = 10 * n;
            lblTitle.Height = this.controlHeight;
            lblError.Height = this.controlHeight;
            lblName.Height = this.controlHeight;
            lblEmail.Height = this.controlHeight;
            lblPassword.Height = this.controlHeight;
            lblPhone.Height = this.controlHeight;
            btnSubmit.Height = this.controlHeight;
            // With a 240-pixel tab control and 50-pixel labels, inputs get 240 - 50 - 15 = 175
            // pixels.
            this.controlWidth = this.tabControlNav.Width - lblName.Width - marginRight;
            lblTitle.Width = this.controlWidth;

            
            // The title and error label go on every page in both layouts, ahead of the
            // page-specific rows.
            this.tabControlNav.TabPages[index].Controls.Add(lblTitle);   // 标题Label
            // This replaces the X of 5 set above, so the error label starts at the page edge.
            this.lblError.Location = new Point(0, lblTitle.Location.Y + lblTitle.Height);
            this.tabControlNav.TabPages[index].Controls.Add(lblError);  // 错误信息Label
            if (!string.IsNullOrEmpty(loginStr))
            {
                switch (index)
                {
                    // The signed-in info page is read-only, so no input or button is built. The
                    // user name and password come from Registry, and the password label shows the
                    // stored value only if there is one, which is after a one-tap registration
                    // until a password change blanks it.
                    case 0:
                        lblTitle.Text = "用户注册信息";     // Label.Text
                        lblError.Text = String.Empty;
                        lblName.Text = "用户名:";
                        lblName.Location = new Point(5, lblError.Location.Y + lblError.Height);
                        this.tabControlNav.TabPages[0].Controls.Add(this.lblName);  // 姓名Label

                        lblEmail.Location = new Point(lblName.Width + 5, lblError.Location.Y + lblError.Height);
                        lblEmail.Text = Registry.ReadValue("UserName");
                        lblEmail.Width = controlWidth;
                        this.tabControlNav.TabPages[0].Controls.Add(this.lblEmail);  // 用户名

                        lblPassword.Text = "密 码:";
                        lblPassword.Location = new Point(5, lblEmail.Location.Y + marginTop + lblEmail.Height);
                        this.tabControlNav.TabPages[0].Controls.Add(this.lblPassword);  // Password

                        lblPhone.Location = new Point(lblPassword.Width + 5, lblEmail.Location.Y + marginTop + lblEmail.Height);
                        string pw = Registry.ReadValue("Password");
                        if (pw != string.Empty)
                        {
                            lblPhone.Text = pw;
                            
                        }
                        else lblPhone.Text = "******(保密)";
                        lblPhone.Width = controlWidth;
                        this.tabControlNav.TabPages[0].Controls.Add(this.lblPhone);  // 密码

                        this.FirstControlGetFocus(this.tabControlNav.TabPages[0]);
                        break;
                    // Password change: the tags OldPassWord and NewPassWord become the submitted
                    // fields under the editPassword flag; the user name is only displayed and is
                    // not submitted.
                    case 1:
         
                        //Label
                        lblTitle.Text = "修改密码";      // Label.Text
                        lblError.Text = String.Empty;
                        lblName.Text = "用户名:";
                        lblName.Location = new Point(5, lblError.Location.Y + lblError.Height);
                        this.tabControlNav.TabPages[1].Controls.Add(this.lblName);  // 姓名Label

                        lblEmail.Location = new Point(lblEmail.Width + 5, lblError.Location.Y + lblError.Height);
                        lblEmail.Text = Registry.ReadValue("UserName");
                        lblEmail.Width=controlWidth;
                        this.tabControlNav.TabPages[1].Controls.Add(this.lblEmail);  // 用户名

                        lblPassword.Text = "当前密码:";
                        lblPassword.Location = new Point(5, lblEmail.Location.Y + marginTop + lblEmail.Height);
                        this.tabControlNav.TabPages[1].Controls.Add(this.lblPassword);  // Password

                        // 当前密码
                        txtName.Location = new Point(lblPassword.Width + 5, lblEmail.Location.Y + marginTop + lblEmail.Height);
                        txtName.PasswordChar='*';
                        txtName.Tag = "OldPassWord";
                        txtName.Width = controlWidth;
                        this.tabControlNav.TabPages[1].Controls.Add(this.txtName);  // 密码输入框

                        lblPhone.Location = new Point(5, txtName.Location.Y + marginTop + txtName.Height);
                        lblPhone.Text = "新密码:";
                        this.tabControlNav.TabPages[1].Controls.Add(this.lblPhone);  // 新密码Label

                        // 新密码
                        txtPassword.Location = new Point(lblPhone.Width + 5, txtName.Location.Y + marginTop + txtName.Height);    
                        txtPassword.PasswordChar = '*';
                        txtPassword.Tag = "NewPassWord";
                        txtPassword.Width = controlWidth;
                        this.tabControlNav.TabPages[1].Controls.Add(this.txtPassword);  // 新密码输入框

                        btnSubmit.Location = new Point(lblPhone.Width + 5, txtPassword.Location.Y + marginTop + txtPassword.Height);
                        btnSubmit.Text = "确认修改";
                        btnSubmit.Width = this.controlWidth;
                        btnSubmit.Tag = "editPassword";
                        this.tabControlNav.TabPages[1].Controls.Add(this.btnSubmit);
                        btnSubmit.Click += new EventHandler(this.btnLogin_Click);
                        this.FirstControlGetFocus(this.tabControlNav.TabPages[1]);
                        break;
                    // Rename: the tags PassWord and NewUserName are sent under the editName flag,
                    // and btnLogin_Click takes the name to store from the NewUserName box.
                    case 2:
                        lblTitle.Text = "修改登录名";
                        lblError.Text = string.Empty;
                        lblName.Text = "原用户名:";
                        lblName.Location = new Point(5, lblError.Location.Y + lblError.Height);
                        this.tabControlNav.TabPages[2].Controls.Add(this.lblName);  // 姓名Label

                        lblEmail.Location = new Point(lblName.Width + 10, lblError.Location.Y + lblError.Height);
                        lblEmail.Text = Registry.ReadValue("UserName");
                        lblEmail.Width = this.controlWidth;
                        this.tabControlNav.TabPages[2].Controls.Add(this.lblEmail);  // 原用户名

                        lblPassword.Text = "登录密码:";
                        lblPassword.Location = new Point(5, lblEmail.Location.Y + marginTop + lblEmail.Height);
                        this.tabControlNav.TabPages[2].Controls.Add(this.lblPassword);  // Password

                        // 密码输入
                        txtPassword.Location = new Point(lblPassword.Width + 5, lblEmail.Location.Y + marginTop + lblEmail.Height);
                        txtPassword.PasswordChar = '*';
                        txtPassword.Tag = "PassWord";
                        txtPassword.Width = this.controlWidth;
                        this.tabControlNav.TabPages[2].Controls.Add(this.txtPassword);  // 密码输入框

                        lblPhone.Location = new Point(5, txtPassword.Location.Y + marginTop + txtPassword.Height);
                        lblPhone.Text = "新用户名:";
                        this.tabControlNav.TabPages[2].Controls.Add(this.lblPhone);  // 新用户名Label

                        // NewUserName
                        this.txtName.Location = new Point(lblPhone.Width + 5, txtPassword.Location.Y + marginTop + txtPassword.Height);   
                        txtName.Tag = "NewUserName";
                        txtName.Width = controlWidth;
                        this.tabControlNav.TabPages[2].Controls.Add(this.txtName);

                        btnSubmit.Location = new Point(lblPhone.Width + 5, txtName.Location.Y + marginTop + txtName.Height);
                        btnSubmit.Text = "保存修改";
                        btnSubmit.Tag = "editName";
                        btnSubmit.Width = controlWidth;
                        this.tabControlNav.TabPages[2].Controls.Add(this.btnSubmit);
                        btnSubmit.Click += new EventHandler(this.btnLogin_Click);
                        this.FirstControlGetFocus(this.tabControlNav.TabPages[2]);
                        break;
                    // Switch user reuses the login tags U and P and the login flag, so a
                    // successful switch overwrites the stored session and closes the form just as
                    // a first login does.
                    case 3:
                        lblTitle.Text = "切换用户";     // Label.Text
                        lblError.Text = string.Empty;
                        lblName.Text = "用户名:";
                        lblName.Location = new Point(5, lblError.Location.Y + lblError.Height);
                        this.tabControlNav.TabPages[3].Controls.Add(this.lblName);  // 姓名Label

                        txtName.Location = new Point(lblName.Width + 5, lblError.Location.Y + lblError.Height);
                        txtName.Tag = "U";                           // 用户名
                        txtName.Width = controlWidth;
                        this.tabControlNav.TabPages[3].Controls.Add(this.txtName);  // 姓名输入框

                        lblPassword.Text = "密 码:";
                        lblPassword.Location = new Point(5, txtName.Location.Y + marginTop + txtName.Height);
                        this.tabControlNav.TabPages[3].Controls.Add(this.lblPassword);  // Password

                        txtPassword.Location = new Point(lblPassword.Width + 5, txtName.Location.Y + marginTop + txtName.Height);
                        txtPassword.PasswordChar = '*';
                        txtPassword.Tag = "P";                       // 密码
                        txtPassword.Width = controlWidth;
                        this.tabControlNav.TabPages[3].Controls.Add(this.txtPassword);  // 密码输入框

                        btnSubmit.Location = new Point(lblPassword.Width + 5, txtPassword.Location.Y + marginTop + txtPassword.Height);
                        btnSubmit.Text = "确定切换";
                        btnSubmit.Tag = "login";
                        btnSubmit.Width = controlWidth;
                        this.tabControlNav.TabPages[3].Controls.Add(this.btnSubmit);
                        btnSubmit.Click += new EventHandler(this.btnLogin_Click);
                        this.FirstControlGetFocus(this.tabControlNav.TabPages[3]);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (index)
                {
                    // Signed-out login page: the tags U and P are sent under the login flag.
                    case 0:
                        //Label
                        lblTitle.Text = "用户登录";      // Label.Text
                        lblError.Text = String.Empty;
                        lblName.Text = "用户名:";
                        lblName.Location = new Point(5, lblError.Location.Y + lblError.Height);
                        this.tabControlNav.TabPages[0].Controls.Add(this.lblName);  // 姓名Label
                        // TextBox
                        txtName.Location = new Point(lblName.Width + 5, lblError.Location.Y + lblError.Height);
                        txtName.Tag = "U";
                        txtName.Width = controlWidth;
                        this.tabControlNav.TabPages[0].Controls.Add(this.txtName);  // 姓名输入框
                        // Label
                        lblPassword.Text = "密 码:";
                        lblPassword.Location = new Point(5, txtName.Location.Y + marginTop + txtName.Height);
                        this.tabControlNav.TabPages[0].Controls.Add(this.lblPassword);  // Password
                        // TextBox
                        txtPassword.Location = new Point(lblPassword.Width + 5, txtName.Location.Y + marginTop + txtName.Height);
                        txtPassword.PasswordChar = '*';
                        txtPassword.Tag = "P";
                        txtPassword.Width = this.controlWidth;
                        this.tabControlNav.TabPages[0].Controls.Add(this.txtPassword);  // 密码输入框
                        // Button
                        btnSubmit.Location = new Point(lblPassword.Width + 5, txtPassword.Location.Y + marginTop + txtPassword.Height);
                        btnSubmit.Text = "登录";
                        btnSubmit.Tag = "login";
                        btnSubmit.Width = controlWidth;
                        this.tabControlNav.TabPages[0].Controls.Add(this.btnSubmit);
                        btnSubmit.Click += new EventHandler(this.btnLogin_Click);
                        this.FirstControlGetFocus(this.tabControlNav.TabPages[0]);
                        break;
                    // Registration sends UserName, PassWord, UserPhone and UserEmail, in that
                    // order, under the register flag.
                    case 1:
                        //Label
                        lblTitle.Text = "用户注册";      // Label.Text
                        lblError.Text = String.Empty;
                        lblName.Text = "用户名:";
                        lblName.Location = new Point(5, lblError.Location.Y + lblError.Height);
                        this.tabControlNav.TabPages[1].Controls.Add(this.lblName);  // 姓名Label
                        // TextBox
                        txtName.Location = new Point(lblName.Width + 5, lblError.Location.Y + lblError.Height);
                        txtName.Tag = "UserName";
                        txtName.Width = controlWidth;
                        this.tabControlNav.TabPages[1].Controls.Add(this.txtName);  // 姓名输入框
                        // Label
                        lblPassword.Text = "密 码:";
                        lblPassword.Location = new Point(5, txtName.Location.Y + marginTop + txtName.Height);
                        this.tabControlNav.TabPages[1].Controls.Add(this.lblPassword);  // Password
                        // TextBox
                        txtPassword.Location = new Point(lblPassword.Width + 5, txtName.Location.Y + marginTop + txtName.Height);
                        txtPassword.PasswordChar = '*';
                        txtPassword.Tag = "PassWord";
                        txtPassword.Width = controlWidth;
                        this.tabControlNav.TabPages[1].Controls.Add(this.txtPassword);  // 密码输入框
                        // lable
                        lblPhone.Text = "手机号码:";
                        lblPhone.Location = new Point(5, txtPassword.Location.Y + marginTop + txtPassword.Height);
                        this.tabControlNav.TabPages[1].Controls.Add(this.lblPhone);  // 手机号码
                        // TextBOX
                        txtPhone.Location = new Point(lblPhone.Width + 5, txtPassword.Location.Y + marginTop + txtPassword.Height);
                        txtPhone.Tag = "UserPhone";
                        txtPhone.Width = controlWidth;
                        this.tabControlNav.TabPages[1].Controls.Add(this.txtPhone);  // 手机号码输入框
                        // lable
                        lblEmail.Text = "Email:";
                        lblEmail.Location = new Point(5, txtPhone.Location.Y + marginTop + txtPhone.Height);
                        this.tabControlNav.TabPages[1].Controls.Add(this.lblEmail);  // Email
                        // TextBox
                        txtEmail.Location = new Point(lblEmail.Width + 5, txtPhone.Location.Y + marginTop + txtPhone.Height);
                        txtEmail.Tag = "UserEmail";
                        txtEmail.Width = controlWidth;
                        this.tabControlNav.TabPages[1].Controls.Add(this.txtEmail);  // Email输入框
                        // Button
                        btnSubmit.Location = new Point(lblEmail.Width + 5, txtEmail.Location.Y + marginTop + txtEmail.Height);
                        btnSubmit.Text = "注册";
                        btnSubmit.Tag = "register";
                        btnSubmit.Width = controlWidth;
                        this.tabControlNav.TabPages[1].Controls.Add(this.btnSubmit);
                        btnSubmit.Click += new EventHandler(this.btnLogin_Click);
                        this.FirstControlGetFocus(this.tabControlNav.TabPages[1]);
                        break;
                    // One-tap registration asks for confirmation each time this page is built. OK
                    // registers at once; Cancel shows a single button tagged auto, so the same
                    // request can be sent later through btnLogin_Click.
                    case 2:
                        //Label
                        lblTitle.Text = "自动注册";      // Label.Text

                        lblError.Text = String.Empty;
                        DialogResult dr = MessageBox.Show("您确定要一键注册吗？","用户注册",
                            MessageBoxButtons.OKCancel, 
                            MessageBoxIcon.Question, 
                            MessageBoxDefaultButton.Button1);
                        if (dr == DialogResult.OK)
                        {
                            // On success, SetTab is called again for the same index while this
                            // call is still running. The inner call sees the stored login string
                            // and builds the signed-in layout for that page, and the outer call
                            // then resumes at the scroll check below with the inner call's button.
                            DalnoVel.API api = new API();
                            AutoRegStatusInfo lsi = api.ReturnAutoLoginInfo();
                            if (lsi == null) this.lblError.Text = "网络错误，请重试";
                            else
                            {
                                if (!string.IsNullOrEmpty(lsi.LoginStr))
                                {
                                    this.lblEmail.Text = lsi.UserName;
                                    this.lblPhone.Text = lsi.PassWord;
                                    this.loginStr = lsi.LoginStr;
                                    Registry.WriteValue("UserName", lsi.UserName);
                                    Registry.WriteValue("Password", lsi.PassWord);
                                    Registry.WriteLoginStr(this.loginStr);

                                    MessageBox.Show("您的用户名：\t" + lsi.UserName + "\r\n您的密码：\t" + lsi.PassWord+"\r\n提示：请您尽快修改您的密码", "注册成功！");
                                    this.isLoad = true;
                                    this.SetTab(this.index);
                                }
                                else
                                {
                                    this.lblError.Text = lsi.Status.ReturnCode;

                                }
                            }
                        }
                        else
                        {
                            // With no label column on this page, the button spans the form width
                            // less marginTop.
                            btnSubmit.Location = new Point(5, lblError.Location.Y + lblError.Height + 20);
                            btnSubmit.Text = "一键注册";
                            btnSubmit.Tag = "auto";
                            btnSubmit.Click += new EventHandler(this.btnLogin_Click);
                            btnSubmit.Width = this.Width - marginTop;
                            this.tabControlNav.TabPages[2].Controls.Add(this.btnSubmit);// 一键注册按钮
                            this.FirstControlGetFocus(this.tabControlNav.TabPages[2]);
                        }
                        break;
                    default:
                        break;
                }
            }
            // AutoScroll turns on when the button's top plus 20 would fall below the page; a page
            // that places no button keeps the new button's default position at the top.
            if (btnSubmit.Location.Y + 20 > this.tabControlNav.TabPages[index].Height)
            {
                this.tabControlNav.TabPages[index].AutoScroll = true;
            }
            // Each build resets the tab control to the full client height, replacing the form
            // height less two text lines that InitializeComponent gave it.
            this.tabControlNav.Height = this.ClientSize.Height;
        }
        /// <summary>
        /// 解除绑定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void unbindUserBtn_Click(object sender, EventArgs e)
        {
            // After confirmation, blanks the stored user name, password and login string, empties
            // the current page and rebuilds it with SetTab, which reads the login state again.
            if (MessageBox.Show("您确定要切换账号吗？", "确认切换", MessageBoxButtons.OKCancel,
                MessageBoxIcon.None, MessageBoxDefaultButton.Button1) == DialogResult.OK)
            {

                Registry.WriteValue("UserName", "");
                Registry.WriteValue("Password", "");
                Registry.WriteValue("LoginStr", "");  // 清空登录状态

                // 清空控件
                if (this.tabControlNav.TabPages[this.index].Controls.Count > 0)
                {
                    this.tabControlNav.TabPages[this.index].SuspendLayout();
                    // Same teardown as the tab-change handler: copy the controls, clear the page,
                    // then dispose each control.
                    System.Collections.ArrayList items = new System.Collections.ArrayList(this.tabControlNav.TabPages[this.index].Controls);
                    this.tabControlNav.TabPages[this.index].Controls.Clear();   // 清空页面
                    foreach (Control item in items)
                    {
                        item.Dispose();
                    }
                    this.tabControlNav.TabPages[this.index].ResumeLayout();
                }

                this.isLoad = true;
                this.SetTab(this.index);
            }
        }
        /// <summary>
        /// Focuses the first TextBox, ComboBox or CheckBox in the order the controls were added to
        /// the page. Labels and buttons are skipped, and a page with no such control, or a Focus
        /// call that throws, is silently ignored.
        /// </summary>
        private void FirstControlGetFocus(TabPage tp)
        {
            try
            {
                foreach (Control c in tp.Controls)
                {
                    if (c is TextBox || c is ComboBox || c is CheckBox)
                    {
                        c.Focus();
                        break;
                    }
                }
            }
            catch (Exception) { }
        }
    }
}
