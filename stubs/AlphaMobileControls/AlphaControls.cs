// Stand-in for AlphaMobileControls, a .NET Compact Framework library of controls drawn with alpha
// blending: AlphaForm, AlphaPanel, AlphaPictureBox, AlphaLabel, AlphaImageButton and AlphaImage,
// with just the members CalraRel's StartForm calls, handing on to Windows Forms.
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace AlphaMobileControls
{
    /// <summary>An image that the alpha controls draw.</summary>
    public class AlphaImage : IDisposable
    {
        internal Image Image;

        AlphaImage(Stream stream)
        {
            // A copy in memory, so that the image does not depend on the stream staying open.
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            Image = new Bitmap(copy);
        }

        /// <summary>Reads from the start of the stream, wherever the caller left it.</summary>
        public static AlphaImage CreateFromStream(Stream stream)
        {
            stream.Position = 0;
            return new AlphaImage(stream);
        }

        /// <summary>Opened through a FileStream, so backslash paths work under MONO_IOMAP.</summary>
        public static AlphaImage CreateFromFile(string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                return new AlphaImage(stream);
        }

        /// <summary>An embedded resource of the calling program, by its full name.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AlphaImage CreateFromResource(string name)
        {
            using (Stream stream = Assembly.GetCallingAssembly().GetManifestResourceStream(name))
            {
                if (stream == null)
                    throw new ArgumentException("No resource " + name);
                return new AlphaImage(stream);
            }
        }

        public void Dispose()
        {
            Image.Dispose();
        }
    }

    static class Alpha
    {
        /// <summary>
        /// A control with a transparent background shows its parent; this also draws the
        /// AlphaPictureBoxes behind it among its siblings, so that it lies over their pictures.
        /// </summary>
        public static void PaintPicturesBehind(Control c, PaintEventArgs e)
        {
            if (c.Parent == null)
                return;
            for (int i = c.Parent.Controls.Count - 1; i > c.Parent.Controls.GetChildIndex(c); i--)
            {
                AlphaPictureBox below = c.Parent.Controls[i] as AlphaPictureBox;
                if (below != null && below.Visible && below.Image != null && below.Bounds.IntersectsWith(c.Bounds))
                    e.Graphics.DrawImage(below.Image.Image, new Rectangle(below.Left - c.Left, below.Top - c.Top, below.Width, below.Height));
            }
        }
    }

    public class AlphaForm : Form
    {
        public AlphaForm()
        {
            DoubleBuffered = true;
        }
    }

    public class AlphaPanel : Panel
    {
        public AlphaPanel()
        {
            DoubleBuffered = true;
            BackColor = Color.Transparent;
        }
    }

    public class AlphaLabel : Label
    {
        public AlphaLabel()
        {
            BackColor = Color.Transparent;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            Alpha.PaintPicturesBehind(this, e);
        }
    }

    /// <summary>Draws its Image stretched over its whole area.</summary>
    public class AlphaPictureBox : Control
    {
        private AlphaImage image;

        public AlphaPictureBox()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Color.Transparent;
        }

        public AlphaImage Image
        {
            get { return image; }
            set { image = value; Invalidate(); }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            Alpha.PaintPicturesBehind(this, e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (image != null)
                e.Graphics.DrawImage(image.Image, ClientRectangle);
        }
    }

    /// <summary>
    /// A button drawn as its BackgroundImage, ImgWidth square, centred across the button with its
    /// centre YMargin below the top, and its Text under it. While it has the focus and PushBorder is
    /// set, a border in BorderColor marks it. The arrow keys reach its key events.
    /// </summary>
    public class AlphaImageButton : Control
    {
        private AlphaImage backgroundImage;

        public AlphaImageButton()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable | ControlStyles.ResizeRedraw, true);
            BackColor = Color.Transparent;
            BorderColor = Color.Black;
        }

        public new AlphaImage BackgroundImage
        {
            get { return backgroundImage; }
            set { backgroundImage = value; Invalidate(); }
        }

        public int ImgWidth { get; set; }

        public int YMargin { get; set; }

        public bool PushBorder { get; set; }

        public Color BorderColor { get; set; }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            Alpha.PaintPicturesBehind(this, e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int top = YMargin - ImgWidth / 2;
            if (backgroundImage != null)
                e.Graphics.DrawImage(backgroundImage.Image, (Width - ImgWidth) / 2, top, ImgWidth, ImgWidth);
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center })
            using (Brush text = new SolidBrush(ForeColor))
                e.Graphics.DrawString(Text, Font, text, new RectangleF(0, top + ImgWidth + 2, Width, Height - top - ImgWidth - 2), format);
            if (PushBorder && Focused)
                using (Pen border = new Pen(BorderColor, 2))
                    e.Graphics.DrawRectangle(border, 1, 1, Width - 2, Height - 2);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Left || keyData == Keys.Right || base.IsInputKey(keyData);
        }
    }
}
