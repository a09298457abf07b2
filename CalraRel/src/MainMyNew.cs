/*
 * Shows a form whose title comes from the DzNewName app setting and whose body is a CList filled
 * when the form loads, with one back menu item that closes the form. The constructor picks a row
 * height from the form's starting size. The Load handler passes that height and the client size to
 * the list before calling its Load, and Dispose tears down the list and the menu.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalraRel.ZList;

namespace CalraRel
{
	public class MainMyNew : System.Windows.Forms.Form
	{
        protected DalnoVel.ActionItem actionItem = new DalnoVel.ActionItem();

		private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem BackMI;
        /// <summary>
        /// The default of 34 is kept whenever none of the constructor's size tiers match.
        /// </summary>
        private int itemHeight = 34;
        /// <summary>
        /// Every assignment here is 0, so the list always fills the full client height.
        /// </summary>
        private int marginTop;
        private CList clist;
        
        private System.ComponentModel.IContainer components;

		public MainMyNew()
		{
            // Width and Height are read before InitializeComponent sets ClientSize. For a 240x320
            // start, the narrow branch matches neither height test and itemHeight stays 34.
            if (this.Width > 320)
            {
                if (this.Height < 480)
                {
                    itemHeight = 32;
                }
                else if (this.Height > 640)
                {
                    itemHeight = 29;
                    marginTop = 0;
                }
                else
                {
                    itemHeight = 34;
                }
            }
            else if (this.Width > 240)
            {
                itemHeight = 36;
                if (this.Height > 320) itemHeight = 38;
            }
            else
            {
                if (this.Height > 320)
                {
                    itemHeight = 39;
                    marginTop = 0;
                }
                else if (this.Height < 240)
                {
                    itemHeight = 38;
                    marginTop = 0;
                }
            }
            //
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

        private void MainMyNew_Load(object sender, System.EventArgs e)
        {
            clist = new CList(actionItem, this);
            this.Controls.Add(clist);
            // ItemHeight and the size are set before clist.Load so that the first rows are laid
            // out with the chosen height.
            clist.Height = this.ClientSize.Height - marginTop;
            clist.Width = this.ClientSize.Width;
            clist.ItemHeight = itemHeight;
            clist.Load();
            clist.Focus();
        }

        private void InitializeComponent()
        {
            this.Text = "最新";
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.BackMI = new System.Windows.Forms.MenuItem();

            this.SuspendLayout();

            this.mainMenu1.MenuItems.Add(this.BackMI);

            this.BackMI.Text = "返回";
            this.BackMI.Click += new System.EventHandler(this.BackMI_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;

            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Menu = this.mainMenu1;
            this.Name = "MainOption";
            this.Text = DalnoVel.ConfigurationSettings.AppSettings["DzNewName"].ToString();
            this.Load += new System.EventHandler(this.MainMyNew_Load);

            this.ResumeLayout(false);
        }

		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
                DisposeAll();
			}
			base.Dispose( disposing );
		}

        private void DisposeAll()
        {
            // Errors are swallowed; clist is null when Load never ran.
            try
            {
                actionItem = null;

                if (clist != null)
                    clist.Dispose();
                clist = null;

                // The menu objects are disposed here too, after the list.
                BackMI.Dispose();
                mainMenu1.Dispose();
            }
            catch (Exception)
            { }
        }

        private void BackMI_Click(object sender, System.EventArgs e)
        {
            Close();
        }
    }
}
