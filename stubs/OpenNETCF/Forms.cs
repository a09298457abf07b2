// Stand-in for the OpenNETCF Smart Device Framework's Windows Forms controls, which exist only for
// the .NET Compact Framework: TextBox2, Button2, ListBox2 and ListItem, with just the members
// CalraRel calls, handing on to Windows Forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace OpenNETCF.Windows.Forms
{
    public class TextBox2 : TextBox
    {
    }

    public class Button2 : Button
    {
    }

    /// <summary>A row of a ListBox2: its text (a "\n" starts a second line), icon, font and tag.</summary>
    public class ListItem : IDisposable
    {
        private string text = string.Empty;
        private int imageIndex = -1;
        private Font font;
        internal ListBox2 Owner;

        public ListItem()
        {
        }

        public ListItem(string text)
        {
            this.text = text;
        }

        public object Tag;

        public string Text
        {
            get { return text; }
            set { text = value; Changed(); }
        }

        public int ImageIndex
        {
            get { return imageIndex; }
            set { imageIndex = value; Changed(); }
        }

        public Font Font
        {
            get { return font; }
            set { font = value; Changed(); }
        }

        void Changed()
        {
            if (Owner != null)
                Owner.Invalidate();
        }

        public void Dispose()
        {
            if (font != null)
                font.Dispose();
            font = null;
        }
    }

    public class ListItemCollection : IEnumerable<ListItem>
    {
        private readonly List<ListItem> items = new List<ListItem>();
        private readonly ListBox2 owner;

        internal ListItemCollection(ListBox2 owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public ListItem this[int index]
        {
            get { return items[index]; }
        }

        public void Add(ListItem item)
        {
            Insert(items.Count, item);
        }

        public void Insert(int index, ListItem item)
        {
            item.Owner = owner;
            items.Insert(index, item);
            owner.ItemsChanged();
        }

        public void RemoveAt(int index)
        {
            items[index].Owner = null;
            items.RemoveAt(index);
            owner.ItemsChanged();
        }

        public void Clear()
        {
            foreach (ListItem item in items)
                item.Owner = null;
            items.Clear();
            owner.ItemsChanged();
        }

        public IEnumerator<ListItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>
    /// A list of ListItems drawn at ItemHeight, each with its icon from ImageList, its text and a
    /// line in LineColor under it. The pointer and the arrow keys select; a tap raises Click.
    /// </summary>
    public class ListBox2 : Control
    {
        private readonly ListItemCollection items;
        private readonly VScrollBar scroll = new VScrollBar();
        private int selectedIndex = -1;
        private int itemHeight = 34;
        private int updating;
        private bool showScrollbar;

        public ListBox2()
        {
            items = new ListItemCollection(this);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.Selectable | ControlStyles.ResizeRedraw, true);
            BackColor = SystemColors.Window;
            ForeColor = SystemColors.WindowText;
            LineColor = SystemColors.ControlLight;
            scroll.Dock = DockStyle.Right;
            scroll.Visible = false;
            scroll.ValueChanged += delegate { Invalidate(); };
            Controls.Add(scroll);
        }

        public ListItemCollection Items
        {
            get { return items; }
        }

        public ImageList ImageList { get; set; }

        public Color LineColor { get; set; }

        /// <summary>False draws each line on one row, cut with an ellipsis.</summary>
        public bool WrapText { get; set; }

        public bool ShowScrollbar
        {
            get { return showScrollbar; }
            set { showScrollbar = value; UpdateScroll(); }
        }

        public int ItemHeight
        {
            get { return itemHeight; }
            set { itemHeight = Math.Max(1, value); UpdateScroll(); Invalidate(); }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value < -1 || value >= items.Count)
                    throw new ArgumentOutOfRangeException("value");
                selectedIndex = value;
                if (value >= 0)
                {
                    if (value < scroll.Value)
                        scroll.Value = value;
                    else if (value >= scroll.Value + VisibleRows)
                        scroll.Value = Math.Min(scroll.Maximum, value - VisibleRows + 1);
                }
                Invalidate();
            }
        }

        public void BeginUpdate()
        {
            updating++;
        }

        public void EndUpdate()
        {
            if (updating > 0)
                updating--;
            ItemsChanged();
        }

        int VisibleRows
        {
            get { return Math.Max(1, ClientSize.Height / itemHeight); }
        }

        internal void ItemsChanged()
        {
            if (selectedIndex >= items.Count)
                selectedIndex = items.Count - 1;
            if (updating > 0)
                return;
            UpdateScroll();
            Invalidate();
        }

        void UpdateScroll()
        {
            int hidden = items.Count - VisibleRows;
            scroll.Visible = showScrollbar && hidden > 0;
            scroll.Minimum = 0;
            scroll.LargeChange = 1;
            scroll.Maximum = Math.Max(0, hidden);
            if (scroll.Value > scroll.Maximum)
                scroll.Value = scroll.Maximum;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateScroll();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int width = ClientSize.Width - (scroll.Visible ? scroll.Width : 0);
            using (Pen line = new Pen(LineColor))
            {
                for (int i = scroll.Value, y = 0; i < items.Count && y < ClientSize.Height; i++, y += itemHeight)
                {
                    ListItem item = items[i];
                    bool selected = i == selectedIndex;
                    Rectangle row = new Rectangle(0, y, width, itemHeight);
                    if (selected)
                        using (Brush b = new SolidBrush(SystemColors.Highlight))
                            e.Graphics.FillRectangle(b, row);
                    int x = 2;
                    if (ImageList != null && item.ImageIndex >= 0 && item.ImageIndex < ImageList.Images.Count)
                    {
                        Size size = ImageList.ImageSize;
                        e.Graphics.DrawImage(ImageList.Images[item.ImageIndex], x, y + (itemHeight - size.Height) / 2, size.Width, size.Height);
                        x += size.Width + 4;
                    }
                    using (StringFormat format = new StringFormat())
                    {
                        format.LineAlignment = StringAlignment.Center;
                        format.Trimming = StringTrimming.EllipsisCharacter;
                        if (!WrapText)
                            format.FormatFlags = StringFormatFlags.NoWrap;
                        using (Brush text = new SolidBrush(selected ? SystemColors.HighlightText : ForeColor))
                            e.Graphics.DrawString(item.Text, item.Font ?? Font, text, new RectangleF(x, y, width - x, itemHeight), format);
                    }
                    e.Graphics.DrawLine(line, 0, y + itemHeight - 1, width, y + itemHeight - 1);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            int index = scroll.Value + e.Y / itemHeight;
            if (index < items.Count)
                SelectedIndex = index;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            scroll.Value = Math.Min(scroll.Maximum, Math.Max(0, scroll.Value - Math.Sign(e.Delta)));
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Enter || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Down && selectedIndex < items.Count - 1)
                SelectedIndex = selectedIndex + 1;
            else if (e.KeyCode == Keys.Up && selectedIndex > 0)
                SelectedIndex = selectedIndex - 1;
        }
    }
}
