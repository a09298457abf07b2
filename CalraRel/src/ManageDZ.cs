/*
 * Shows a ZIDManageNew control inside a plain form whose only menu item, Back, closes it. The
 * control is created along with the form, but it is added, sized to the client area, loaded with
 * ZidListLoad and focused only in the Load handler, so the list loads once the form is shown. The
 * form owns that control and disposes it together with the menu.
 */
using System;
using System.Windows.Forms;

namespace CalraRel
{
    /// <summary>
    /// 订阅管理：在窗体中显示ZIDManageNew
    /// </summary>
    public class ManageDZ : Form
    {
        private ZIDManageNew zidManage = new ZIDManageNew();
        private MainMenu mainMenu1;
        private MenuItem MIBack;

        public ManageDZ()
        {
            this.mainMenu1 = new MainMenu();
            this.MIBack = new MenuItem();
            this.mainMenu1.MenuItems.Add(this.MIBack);
            this.MIBack.Text = "返回";
            this.MIBack.Click += new EventHandler(this.MIBack_Click);
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Menu = this.mainMenu1;
            this.Name = "ManageDZ";
            this.Text = DalnoVel.ConfigurationSettings.AppSettings["DzManageName"].ToString();
            this.Load += new EventHandler(this.ManageDZ_Load);
        }

        private void ManageDZ_Load(object sender, EventArgs e)
        {
            this.Controls.Add(zidManage);
            zidManage.Width = this.ClientSize.Width;
            zidManage.Height = this.ClientSize.Height;
            zidManage.ZidListLoad();
            zidManage.Focus();
        }

        private void MIBack_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The hosted control and the menu are released only when disposing is true; otherwise just
        /// the base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                zidManage.Dispose();
                mainMenu1.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
