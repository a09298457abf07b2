/*
 * Builds a panel shown while content loads over the network: a picture, a status label and a
 * hidden retry button, stacked from the top and sized by the panel's width and height. Callers
 * keep the public StatusLb and RetryBtn to change the message and to react to retry clicks, as
 * ZIDManage does with its list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

namespace CalraRel
{
    class LoadingPanel : Panel
    {
        private PictureBox picBox = new PictureBox();
        public Label StatusLb = new Label();
        public Button RetryBtn = new Button();

        public LoadingPanel(int width, int height)
        {
            this.Width = width;
            this.Height = height;

            // Picture height comes from the panel size: 48 up to 240 wide, 64 up to 320, 96 when
            // wider, and 128 when also taller than 640. Each value needs a matching
            // "CalraRel.Images.<n>.png" resource.
            int height_scale = 48;
            if (this.Width > 320)
            {
                height_scale = 96;
                if (this.Height > 640) height_scale = 128;
            }
            else if (this.Width > 240)
            {
                height_scale = 64;
            }

            // The resource name is built from height_scale, and the picture is as wide as the
            // panel with the image centered inside that strip.
            picBox.Image = new Bitmap(GetType().Assembly.GetManifestResourceStream("CalraRel.Images." + height_scale + ".png"));
            picBox.Width = this.Width;
            picBox.Height = height_scale;
            picBox.SizeMode = PictureBoxSizeMode.CenterImage;
            picBox.Location = new Point(0, 50);
            this.Controls.Add(picBox);

            StatusLb.Text = "正通过网络载入中……";
            StatusLb.Height = 50; StatusLb.Width = this.Width;
            // The label sits 5 px below the picture. For a 240x300 panel the picture spans y 50 to
            // 98, so the label starts at 103 and the button at 103 + 50 + 20 = 173.
            StatusLb.Location = new Point(0, picBox.Location.Y + picBox.Height + 5);
            StatusLb.TextAlign = ContentAlignment.TopCenter;
            this.Controls.Add(StatusLb);

            RetryBtn.Text = "点此重试";
            RetryBtn.Location = new Point(this.Width / 2 - 60, StatusLb.Location.Y + StatusLb.Height + 20);
            // The button stays hidden until a caller shows it after a failed load.
            RetryBtn.Visible = false;
            // The button size uses the same width thresholds as the picture: above 320, above 240,
            // and otherwise.
            if (this.Width > 320)
            {
                RetryBtn.Size = new Size(200, 70);
            }
            else if (this.Width > 240)
            {
                RetryBtn.Size = new Size(200, 50);
            }
            else
            {
                RetryBtn.Size = new Size(100, 20);
            }
            this.Controls.Add(RetryBtn);
        }

        /// <summary>
        /// Each child is removed from Controls before it is disposed, and any exception during
        /// teardown is swallowed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                this.Controls.Remove(picBox);
                picBox.Dispose();

                if (StatusLb != null)
                {
                    this.Controls.Remove(StatusLb);
                    StatusLb.Dispose();
                }

                if (RetryBtn != null)
                {
                    this.Controls.Remove(RetryBtn);
                    RetryBtn.Dispose();

                    base.Dispose(disposing);
                }
            }
            catch (Exception)
            { }
        }
    }
}
