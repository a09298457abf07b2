/*
 * Builds a panel of WinForms controls and turns what the user enters into query-string text for
 * the owner. Load picks the layout from the login string and form type: a signed-in summary, a
 * user/password login form, or a query form laid out by LoadFormControls from the ApiFormInfo
 * items. The field y carries the vertical position through that layout. On submit, btn_Click
 * gathers each text and combo value by control name and raises OnBtnClick. Combos that need
 * catalog data request it through OnGetCata, and selection changes cascade to an attached combo
 * only after Load has finished.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using DalnoVel;
using OpenNETCF.Windows.Forms;

namespace CalraRel
{
	/// <summary>
	/// Builds a query form from an ApiFormInfo (type 1), or a read-only signed-in view or a login form, chosen by whether a login string
	/// was passed to the constructor.
	/// </summary>
	class FormPanel:Panel
	{
		/// <summary>
		/// Layout margins in pixels; controlWidth is the panel width minus marginLeft and
		/// marginRight.
		/// </summary>
		const int marginLeft = 5;
		const int marginRight = 15;
		const int marginTop = 10;
        #region 业务代码
		/// <summary>
		/// Set only at the end of a Load that threw nothing; combox_SelectedValueChanged ignores
		/// events until then.
		/// </summary>
		bool isload;
		private Label lblName = new Label();
		private TextBox2 txtName = new TextBox2();
		private Label lblPassword = new Label();
		private TextBox2 txtPassword = new TextBox2();
		private Label lblEmail = new Label();
		private TextBox2 txtEmail = new TextBox2();
		private Label lblPhone = new Label();
		private TextBox2 txtPhone = new TextBox2();
		private Label lblError = new Label();
		private Label lblTitle = new Label();
		private Button2 btnSubmit = new Button2();
		ApiFormInfo _apiFormInfo;
		/// <summary>
		/// Passed as GetCataLog's ZID argument when combos request catalogs.
		/// </summary>
		int _ZID;
        #endregion

        #region 索引项通信类型

		public delegate void BtnClick(object sender, string e);
		/// <summary>
		/// Receives the combo to fill and a payload of catalog ID, parent value and default value
		/// joined by "\n".
		/// </summary>
		public delegate void GetCata(ComboBox comboBox, string e);
		public event BtnClick OnBtnClick;
		public event GetCata OnGetCata;

        #endregion

        #region 变量
		/// <summary>
		/// 0 selects the login or signed-in layout, 1 the ApiFormInfo query form; other values add
		/// no controls.
		/// </summary>
		int _formType = -1;
		/// <summary>
		/// A non-empty value switches type 0 to the read-only signed-in view.
		/// </summary>
		string _loginStr = string.Empty;
		int controlWidth;
		int lblWidth;
		/// <summary>
		/// Running top edge for the next control in the query form; LoadFormControls advances it.
		/// </summary>
		int y;
        #endregion

		public FormPanel(int width,int height,int formType,string loginStr )
		{
			Width = width;
			Height = height;
			_formType = formType;
			_loginStr = loginStr;
			// For a width of 240 this gives 240 - 5 - 15 = 220.
			controlWidth = width-marginLeft-marginRight;
		}

		/// <summary>
		/// 查询表单（类型1）：按apiFormInfo中的输入项生成控件
		/// </summary>
		public FormPanel(int width, int height, ApiFormInfo apiFormInfo, int ZID) : this(width, height, 1, string.Empty)
		{
			// Kept for Load and for resolving catalog links when combos change.
			_apiFormInfo = apiFormInfo;
			_ZID = ZID;
		}


		#region 动态生成控件方法
		/// <summary>
		/// Clears and rebuilds the controls on every call. Only form types 0 and 1 add controls.
		/// isload becomes true only if no exception was thrown, so a failed load leaves combo
		/// cascading switched off.
		/// </summary>
		public void Load()
		{
			try
			{
				Controls.Clear();
				// Form type 1 works only with an empty login string, which the ApiFormInfo
				// constructor always passes.
				if(!string.IsNullOrEmpty(_loginStr))
				{
					switch (_formType)
					{
						case  0:
							lblTitle.Text = "用户注册信息";
							lblTitle.Location = new Point(marginRight, marginTop);
							lblTitle.Width = controlWidth;
							Controls.Add(lblTitle);

							// Each control is placed marginTop below the previous control's top,
							// not its bottom, giving Y = 10, 20, 30, 40, 50, 60.
							lblError.Location = new Point(marginLeft, lblTitle.Location.Y + marginTop);
							lblError.Width = controlWidth;
							Controls.Add(lblError);

							lblName.Text = "用户名:";
							lblName.Location = new Point(marginLeft, lblError.Location.Y + marginTop);
							lblName.Width = controlWidth;
							Controls.Add(lblName);

                            
                            lblEmail.Location = new Point(marginLeft, lblName.Location.Y + marginTop);
							lblEmail.Width = controlWidth;
							// Shows the value Registry.ReadValue returns for "UserName" under the
							// name label.
							lblEmail.Text = Registry.ReadValue("UserName");
							Controls.Add(lblEmail);

							lblPassword.Text = "密 码:";
							lblPassword.Location = new Point(marginLeft, lblEmail.Location.Y + marginTop);
							lblPassword.Width = controlWidth;
							Controls.Add(lblPassword);

							lblPhone.Location = new Point(marginLeft, lblPassword.Location.Y + marginTop);
							lblPhone.Width = controlWidth;
							// The password itself is not shown; a fixed mask stands in its place.
							lblPhone.Text = "******";
							Controls.Add(lblPhone);

							Point startPoint = lblPhone.Location;
							int y = startPoint.Y;

							//登陆按钮
							btnSubmit.Text = "切换用户";
							btnSubmit.Tag = "changeUser";
							break;

					}
				}
				else
				{
					switch (_formType)
					{
						case 0:
							lblTitle.Text = "用户登陆";

							lblTitle.Location = new Point(marginRight, marginTop);
							lblTitle.Width = controlWidth;
							Controls.Add(lblTitle);

							lblError.Location = new Point(marginLeft, lblTitle.Location.Y + marginTop);
							lblError.Width = controlWidth;
							Controls.Add(lblError);

							lblName.Text = "用户名:";
							lblName.Location = new Point(marginLeft, lblError.Location.Y + marginTop);
							lblName.Width = controlWidth;
							Controls.Add(lblName);

							txtName.Location = new Point(marginLeft, lblName.Location.Y + marginTop);
							txtName.Width = controlWidth;
							// These names become the keys in btn_Click's output, as in
							// "&U=...&P=...".
							txtName.Name = "U";
							Controls.Add(txtName);

							lblPassword.Text = "密 码:";
							lblPassword.Location = new Point(marginLeft, txtName.Location.Y + marginTop);
							lblPassword.Width = controlWidth;
							Controls.Add(lblPassword);

							txtPassword.Location = new Point(marginLeft, lblPassword.Location.Y + marginTop);
							txtPassword.Width = controlWidth;
							txtPassword.PasswordChar = '*';
							txtPassword.Name = "P";
							Controls.Add(txtPassword);

							Point startPoint = txtPassword.Location;
							int y = startPoint.Y;

							//登陆按钮
							btnSubmit.Text = "登陆";
							btnSubmit.Tag = "login";
							btnSubmit.Location = new Point(marginLeft, y + marginTop);
							btnSubmit.Width = controlWidth;
							btnSubmit.Click += new EventHandler(btn_Click);
							Controls.Add(btnSubmit);
							break;
						case 1:
							lblTitle.Text = _apiFormInfo.Title;
							lblTitle.Location = new Point(marginRight, marginTop);
							lblTitle.Width = controlWidth;
							Controls.Add(lblTitle);
							// Writes the field, not a local, because LoadFormControls continues
							// from this.y.
							this.y = lblTitle.Bottom;
							LoadFormControls(_apiFormInfo.ApiFormShowList.Count, false);

							//提交按钮
							btnSubmit.Text = "提交";
							// LoadFormControls left y at the last input's bottom plus half a
							// margin.
							btnSubmit.Location = new Point(marginLeft, this.y + marginTop);
							btnSubmit.Width = controlWidth;
							btnSubmit.Click += new EventHandler(btn_Click);
							Controls.Add(btnSubmit);
							break;
					}
				}


			}
			catch (Exception)
			{
				// Returning here skips isload = true, so cascading stays off.
				return;
			}
			isload = true;
		}
		/// <summary>
		/// Lays out the form's items from y down: each gets its description as a label, then a text
		/// box (TEXTBOX, TEXTAREA, PASSWORD) or a combo box (SELECT, RADIO) named by its ID. A combo
		/// lists its SItems, or its catalog through OnGetCata when it has a CataLogID.
		/// </summary>
		void LoadFormControls(int controlCount,bool isAllLabel)
		{
			// Items whose type is not a text or choice kind still get their description label
			// before being skipped.
			if (controlCount > 0)
			{
				for (int i = 0; i < controlCount; i++)
				{
					Label lbl = new Label();
					ApiFormShow item = _apiFormInfo.ApiFormShowList[i];
					lbl.Text = item.Description;
					lbl.Location = new Point(marginLeft, y);
					lbl.Width = controlWidth;
					Controls.Add(lbl);
					y = lbl.Bottom;

					Control input;
					// The item's Type string is turned into an ApiFormShowType through
					// SFun.GetQueryInt.
					ApiFormShowType type = (ApiFormShowType)SFun.GetQueryInt(item.Type);
					if (type == ApiFormShowType.SELECT || type == ApiFormShowType.RADIO)
					{
						ComboBox combox = new ComboBox();
						combox.DropDownStyle = ComboBoxStyle.DropDownList;
						input = combox;
					}
					else if (type == ApiFormShowType.TEXTBOX || type == ApiFormShowType.TEXTAREA || type == ApiFormShowType.PASSWORD)
					{
						TextBox2 txt = new TextBox2();
						txt.Text = item.DefaultValue;
						txt.Multiline = type == ApiFormShowType.TEXTAREA;
						if (txt.Multiline)
							txt.Height *= 3;
						if (type == ApiFormShowType.PASSWORD)
							txt.PasswordChar = '*';
						input = txt;
					}
					else
					{
						continue;
					}
					// The item ID is the control name that btn_Click uses as the query key and
					// that AttachCataID links refer to.
					input.Name = item.ID;
					input.Location = new Point(marginLeft, y);
					input.Width = controlWidth;
					Controls.Add(input);
					// Leaves a gap of marginTop / 2 = 5 pixels before the next label.
					y = input.Bottom + marginTop / 2;
					if (input is ComboBox)
					{
						if (item.CataLogID != string.Empty)
							GetCataLog(_ZID, (ComboBox)input, item.CataLogID, string.Empty, item.DefaultValue);
						else
							SetCatalog((ComboBox)input, item.apiSelectItems, item.DefaultValue);
						((ComboBox)input).SelectedValueChanged += combox_SelectedValueChanged;
					}
				}
			}
		}

		void btn_Click(object sender, EventArgs e)
		{
			Button btn =(Button)sender;
			// The button stays disabled with the suffix; nothing in this method re-enables it.
			btn.Text = btn.Text + "中...";
			btn.Enabled = false;
			Dictionary<string, string> loginParam = new Dictionary<string, string>();
			string logStr = "";
			try
			{
				foreach (Control c in Controls)
				{
					if (c is TextBox)
					{
						// Dictionary.Add throws on a repeated control name, and the outer catch
						// then drops the whole submit.
						loginParam.Add(c.Name, ((TextBox)c).Text);
						logStr += ((TextBox)c).Text + "|";
					}
					else if (c is ComboBox)
					{
						loginParam.Add(c.Name, ((ComboBox)c).SelectedValue.ToString() );
						logStr += ((ComboBox)c).Text + "|";
					}
				}
				string result = string.Empty;
				foreach (var item in loginParam)
				{
					// Values are URL-escaped, so U = "a b" and P = "x" give "&U=a%20b&P=x",
					// followed by "\n" and the display text "a b|x|".
					result += "&"+item.Key + "=" + Uri.EscapeDataString(item.Value);
				}
				// The receiver gets the query string and the pipe-joined display values in one
				// string, split at the first newline.
				OnBtnClick(this, result + "\n" + logStr);
			}
			catch (Exception)
			{
			}
		}

		private void combox_SelectedValueChanged(object sender, EventArgs e)
		{
			// Blocks cascades while Load is still filling combos.
			if(!isload) return;
			string cataLogID = string.Empty;
			ComboBox comboBox = (ComboBox)sender;
			foreach (var item in _apiFormInfo.ApiFormShowList)
			{
				if (item.ID == comboBox.Name && item.AttachCataID != string.Empty)
				{
					string defaultValue = string.Empty;
					
					foreach (var controlItem in _apiFormInfo.ApiFormShowList)
					{
						if (controlItem.ID == item.AttachCataID)
						{
							// The target found is the item whose ID equals AttachCataID, which is
							// also the name of the control to reload.
							cataLogID = controlItem.ID;
							break;
						}
					}
					foreach (Control c in Controls)
					{
						if (c.Name == cataLogID)
						{
							((ComboBox)c).Text = "选项载入中……";
							((ComboBox)c).Enabled = false;
							// Lets the disabled combo and its loading text repaint before the
							// catalog request runs.
							Application.DoEvents();
							// Sends an empty catalog ID and the changed combo's selected value as
							// the parent value.
							GetCataLog(_ZID, (ComboBox)c, defaultValue, comboBox.SelectedValue.ToString(), string.Empty);
						}
					}

				}
			}
		}

		void GetCataLog(int ZID, ComboBox comboBox, string cataLogID, string CataValue, string DefaultValue)
		{
			// For catalog "C1", no parent value and default "7", the payload is "C1\n\n7".
			OnGetCata(comboBox, cataLogID + "\n" + CataValue + "\n" + DefaultValue);
		}

		public void SetCatalog(ComboBox comboBox, List<ApiSelectItem> apiSelectItems, string DefaultValue)
		{
			try
			{
				comboBox.Update();
				// Binds a copy of the list as an array, showing each item's Text and returning its
				// Value.
				comboBox.DataSource = apiSelectItems.ToArray();
				comboBox.DisplayMember = "Text";
				comboBox.ValueMember = "Value";
				// Re-enables a combo that a cascade had disabled while loading.
				comboBox.Enabled = true;
				comboBox.EndUpdate();
				if (DefaultValue != "")
				{
					try
					{
						// Any exception from selecting the default is swallowed, so the binding
						// stays in place.
						comboBox.SelectedValue = DefaultValue;
					}
					catch (Exception)
					{


					}

				}
			}
			catch (Exception)
			{
			}
		}


		protected override void Dispose(bool disposing)
		{
			try
			{
				_apiFormInfo = null;
				// Iterates a copy, because disposing a child removes it from Controls during the
				// loop.
				foreach (Control c in new System.Collections.ArrayList(Controls))
				{
					if (c is ComboBox)
					{
						try
						{
							((ComboBox)c).SelectedValueChanged -= combox_SelectedValueChanged;
						}
						catch (Exception)
						{
						}
					}
					c.Dispose();
				}
				// Clearing the events drops references to the subscribers.
				OnBtnClick = null;
				OnGetCata = null;
			}
			catch (Exception)
			{
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
