// Stand-in for Telerik.WinControls.UI (Telerik RadControls for WinForms): ShapedForm, RadPanel, RadVScrollBar,
// the context menu and its items, and the grid column types the project's files declare, built on Windows Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    /// <summary>A borderless form that draws a one-pixel border in BorderColor.</summary>
    public class ShapedForm : Form
    {
        private Color borderColor = Color.Black;

        public ShapedForm()
        {
            FormBorderStyle = FormBorderStyle.None;
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (borderColor.A == 0) return;
            using (Pen pen = new Pen(borderColor))
                e.Graphics.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
        }
    }

    public class RadPanel : Panel, ISupportInitialize
    {
        public string ThemeName { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RadVScrollBar : VScrollBar, ISupportInitialize
    {
        public RadVScrollBar() { RootElement = new RootRadElement(this); }
        public string ThemeName { get; set; }
        public RootRadElement RootElement { get; private set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A menu item; only Visible items are shown.</summary>
    public class RadItem
    {
        public string Text { get; set; }
        public bool Enabled { get; set; } = true;
        public ElementVisibility Visibility { get; set; }
        public event EventHandler Click;
        public void PerformClick() { if (Click != null) Click(this, EventArgs.Empty); }
    }

    public class RadMenuItem : RadItem
    {
        public RadMenuItem() { }
        public RadMenuItem(string text) { Text = text; }
        public List<RadItem> Items { get; } = new List<RadItem>();
    }

    /// <summary>A context menu shown as a ContextMenuStrip built from its items' current state.</summary>
    public class RadContextMenu : Component
    {
        private ContextMenuStrip strip;

        public RadContextMenu() { }
        public RadContextMenu(IContainer container) { container.Add(this); }
        public string ThemeName { get; set; }
        public List<RadItem> Items { get; } = new List<RadItem>();

        /// <summary>Shows the menu at a screen point.</summary>
        public void Show(int x, int y)
        {
            if (strip != null) strip.Dispose();
            strip = new ContextMenuStrip();
            Fill(strip.Items, Items);
            strip.Show(new Point(x, y));
        }

        private static void Fill(ToolStripItemCollection target, List<RadItem> items)
        {
            foreach (RadItem item in items)
            {
                if (item.Visibility != ElementVisibility.Visible) continue;
                RadItem source = item;
                ToolStripMenuItem menuItem = new ToolStripMenuItem(item.Text);
                menuItem.Enabled = item.Enabled;
                menuItem.Click += delegate { source.PerformClick(); };
                RadMenuItem parent = item as RadMenuItem;
                if (parent != null) Fill(menuItem.DropDownItems, parent.Items);
                target.Add(menuItem);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && strip != null) strip.Dispose();
            base.Dispose(disposing);
        }
    }

    // Grid types that the project's files only declare (no grid is ever built).
    public class GridViewColumn { }

    public class GridViewDataColumn : GridViewColumn
    {
        public string UniqueName { get; set; }
        public string FieldName { get; set; }
        public string HeaderText { get; set; }
        public bool ReadOnly { get; set; }
        public Type DataType { get; set; }
        public bool IsVisible { get; set; }
        public ContentAlignment TextAlignment { get; set; }
    }

    public class GridViewDataRowInfo { }
}
