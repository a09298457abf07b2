/*
 * Shows a search form sent by the server and checks each submitted value against that field's
 * rules. If every value passes, it opens a result list in the same place. Load fetches the form
 * description and builds a FormPanel, which calls back into this class through two events.
 * OnGetCata fills a drop-down's options. OnBtnClick parses and checks the submitted string, then
 * adds a CList to the parent and hides this panel. _apiFormInfo and formPanel are set only by a
 * successful Load, and both handlers rely on them.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DalnoVel;

namespace CalraRel.ZList
{
    /// <summary>
    /// 查询应用：服务器下发的查询表单（FormPanel）。提交时逐项检查规则，通过后在同一位置显示结果列表
    /// （CList，BackTag为"form"，返回时重新显示本表单）。
    /// </summary>
    public class Search : Panel
    {
        /// <summary>
        /// Row height handed to every result list opened from this form.
        /// </summary>
        private int itemHeight = 34;
        private ActionItem _actionItem;
        private Form _flowForm;
        private ApiFormInfo _apiFormInfo;
        private FormPanel formPanel;

        public Search(ActionItem actionItem, Form flowForm)
        {
            _actionItem = actionItem;
            _flowForm = flowForm;
        }

        /// <summary>
        /// 读取表单并生成控件；读取失败时显示错误信息
        /// </summary>
        public void Load()
        {
            Controls.Clear();
            // A null result means the call itself failed. A non-null result whose Status is false
            // carries the server's message in ReturnCode, and that message is shown instead.
            _apiFormInfo = new API().ReturnFormList(_actionItem.ZID, _actionItem.ActionID, _actionItem.SourceID, _actionItem.ActionParam);
            if (_apiFormInfo == null || !_apiFormInfo.statusInfo.Status)
            {
                Label lblError = new Label();
                lblError.Text = _apiFormInfo == null ? "表单加载失败，请确认您的手机网络是否正常" : _apiFormInfo.statusInfo.ReturnCode;
                lblError.Dock = DockStyle.Fill;
                Controls.Add(lblError);
                return;
            }
            formPanel = new FormPanel(Width, Height, _apiFormInfo, _actionItem.ZID);
            formPanel.AutoScroll = true;
            formPanel.Dock = DockStyle.Fill;
            // The handlers are wired before formPanel.Load runs, so drop-downs that ask for
            // options while the panel loads are already answered.
            formPanel.OnBtnClick += new FormPanel.BtnClick(formPanel_OnBtnClick);
            formPanel.OnGetCata += new FormPanel.GetCata(formPanel_OnGetCata);
            Controls.Add(formPanel);
            formPanel.Load();
        }

        /// <summary>
        /// 下拉框的选项：按下拉框的名字（输入项ID）找到其分类，e为"分类\n上级值\n默认值"
        /// </summary>
        private void formPanel_OnGetCata(ComboBox comboBox, string e)
        {
            string[] param = e.Split('\n');
            // The loop does not stop at the first match, so two fields with the same ID would each
            // trigger a catalogue request for this combo box.
            foreach (ApiFormShow item in _apiFormInfo.ApiFormShowList)
            {
                if (item.ID == comboBox.Name)
                {
                    List<ApiSelectItem> items = new API().ReturnCataLog(_actionItem.ZID, _actionItem.ActionID, item.CataLogID, param[1], _actionItem.SourceID);
                    // A null catalogue is replaced by an empty list, so the combo box is still
                    // reset and given the default value.
                    formPanel.SetCatalog(comboBox, items ?? new List<ApiSelectItem>(), param[2]);
                }
            }
        }

        /// <summary>
        /// 提交：e为"&amp;名=值…\n值|值…"。有一项不符合规则时提示并不提交
        /// </summary>
        private void formPanel_OnBtnClick(object sender, string e)
        {
            string query = e.Split('\n')[0];
            Dictionary<string, string> values = new Dictionary<string, string>();
            // A leading "&" yields an empty first piece. IndexOf gives -1 for it, so it is
            // skipped, as is any pair with no name before "=". A repeated name keeps its last
            // value.
            foreach (string pair in query.Split('&'))
            {
                int index = pair.IndexOf('=');
                if (index > 0)
                    values[pair.Substring(0, index)] = Uri.UnescapeDataString(pair.Substring(index + 1));
            }
            foreach (ApiFormShow item in _apiFormInfo.ApiFormShowList)
            {
                string value;
                // Fields that are absent from the submitted string are not checked at all.
                if (!values.TryGetValue(item.ID, out value))
                    continue;
                string hint = null;
                if (value == string.Empty)
                {
                    if (!item.TextAllowEmpty)
                        hint = item.Hint != string.Empty ? item.Hint : item.TextRegHint;
                }
                else if ((item.TextMaxLength > 0 && value.Length > item.TextMaxLength) || (item.TextReg != string.Empty && !Regex.IsMatch(value, item.TextReg)))
                {
                    // For a length or pattern failure, the order is reversed: TextRegHint first,
                    // then Hint.
                    hint = item.TextRegHint != string.Empty ? item.TextRegHint : item.Hint;
                }
                if (hint != null)
                {
                    MessageBox.Show(hint, _apiFormInfo.Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    // Only the first failing field is reported. The buttons are re-enabled so the
                    // user can correct it and submit again.
                    ResetButton();
                    return;
                }
            }

            ActionItem ai = new ActionItem();
            ai.ZID = _actionItem.ZID;
            ai.ActionID = _actionItem.ActionID;
            ai.ActionName = _actionItem.ActionName;
            ai.ActionType = _actionItem.ActionType;
            ai.SourceID = _actionItem.SourceID;
            // The still-escaped query, not the decoded values, is appended to the original
            // parameters. That way CList sends the criteria in the same "&name=value" form.
            ai.ActionParam = _actionItem.ActionParam + query;
            CList clist = new CList(ai, _flowForm);
            clist.HasBack = true;
            clist.BackTag = "form";
            clist.Location = Location;
            clist.Size = Size;
            clist.ItemHeight = itemHeight;
            // CList is given the same bounds and added to this panel's parent, so Parent must be
            // set before a submit.
            Parent.Controls.Add(clist);
            clist.Load();
            ResetButton();
            Hide();
            clist.Show();
            clist.Focus();
        }

        private void ResetButton()
        {
            foreach (Control c in formPanel.Controls)
            {
                if (c is Button)
                {
                    // Strips the "中..." suffix from a button's caption. For example, "提交中..."
                    // becomes "提交".
                    c.Text = c.Text.Replace("中...", "");
                    c.Enabled = true;
                }
            }
        }
    }
}
