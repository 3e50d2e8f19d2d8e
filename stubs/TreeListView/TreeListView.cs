// Stand-in for the TreeListView library (System.Windows.Forms.TreeListView, a list view with tree rows),
// which no registry serves: a Details ListView with typed items, column sorting and typed label-edit events.
using System.Collections;
using System.Globalization;

namespace System.Windows.Forms
{
    public interface ITreeListViewItemComparer : IComparer
    {
        int Column { get; set; }
        SortOrder SortOrder { get; set; }
    }

    public class TreeListViewItem : ListViewItem
    {
        private TreeListViewItemCollection items;

        public TreeListViewItem(string text) : base(text) { }
        public TreeListViewItem(string text, int imageIndex) : base(text, imageIndex) { }

        /// <summary>Rows here are flat: an item never has a parent row.</summary>
        public TreeListViewItem Parent { get { return null; } }
        /// <summary>
        /// Child items go into a private list that is never added to the view, so they are never
        /// shown as rows, unlike the TreeListView library, where an item's children appear under it
        /// when it is expanded.
        /// </summary>
        public TreeListViewItemCollection Items
        {
            get { return items ?? (items = new TreeListViewItemCollection(new ArrayList())); }
        }

        /// <summary>Scrolls the item into view; does nothing before it is in a list.</summary>
        public new void EnsureVisible()
        {
            if (ListView != null) base.EnsureVisible();
        }

        /// <summary>Starts editing the label (the first column holds the only editable text).</summary>
        public void BeginEdit(int column)
        {
            // The column argument is ignored here, whereas the TreeListView library starts editing
            // the cell of the given column.
            BeginEdit();
        }
    }

    /// <summary>A typed view of a list of TreeListViewItems; enumerates a snapshot.</summary>
    public class TreeListViewItemCollection : IEnumerable
    {
        private readonly IList list;

        internal TreeListViewItemCollection(IList list) { this.list = list; }

        public int Count { get { return list.Count; } }
        public TreeListViewItem this[int index] { get { return (TreeListViewItem)list[index]; } }
        public TreeListViewItem Add(TreeListViewItem item) { list.Add(item); return item; }
        public void Remove(TreeListViewItem item) { list.Remove(item); }
        public void Clear() { list.Clear(); }

        public IEnumerator GetEnumerator()
        {
            object[] copy = new object[list.Count];
            list.CopyTo(copy, 0);
            return copy.GetEnumerator();
        }

        /// <summary>Orders rows by the text of one column: as numbers when both are numbers, as dates when
        /// both are dates, else as text.</summary>
        public class TreeListViewItemCollectionComparer : ITreeListViewItemComparer
        {
            public int Column { get; set; }
            public SortOrder SortOrder { get; set; }

            public int Compare(object x, object y)
            {
                string a = CellText(x as ListViewItem), b = CellText(y as ListViewItem);
                int result;
                long la, lb;
                DateTime da, db;
                if (long.TryParse(a, out la) && long.TryParse(b, out lb)) result = la.CompareTo(lb);
                else if (a.Length > 0 && char.IsDigit(a[0]) && b.Length > 0 && char.IsDigit(b[0])
                    && DateTime.TryParse(a, out da) && DateTime.TryParse(b, out db)) result = da.CompareTo(db);
                else result = string.Compare(a, b, true, CultureInfo.CurrentCulture);
                return SortOrder == SortOrder.Descending ? -result : result;
            }

            private string CellText(ListViewItem item)
            {
                if (item == null || Column >= item.SubItems.Count) return "";
                return item.SubItems[Column].Text ?? "";
            }
        }
    }

    public class TreeListViewBeforeLabelEditEventArgs : EventArgs
    {
        public TreeListViewBeforeLabelEditEventArgs(TreeListViewItem item) { Item = item; }
        public TreeListViewItem Item { get; private set; }
        public bool Cancel { get; set; }
    }

    public class TreeListViewLabelEditEventArgs : EventArgs
    {
        public TreeListViewLabelEditEventArgs(TreeListViewItem item, string label) { Item = item; Label = label; }
        public TreeListViewItem Item { get; private set; }
        public string Label { get; private set; }
        public bool Cancel { get; set; }
    }

    public delegate void TreeListViewBeforeLabelEditEventHandler(object sender, TreeListViewBeforeLabelEditEventArgs e);
    public delegate void TreeListViewLabelEditEventHandler(object sender, TreeListViewLabelEditEventArgs e);

    public class TreeListView : ListView
    {
        private readonly TreeListViewItemCollection items;
        private readonly TreeListViewItemCollection selectedItems;

        public TreeListView()
        {
            View = View.Details;
            items = new TreeListViewItemCollection(base.Items);
            selectedItems = new TreeListViewItemCollection(base.SelectedItems);
            Comparer = new TreeListViewItemCollection.TreeListViewItemCollectionComparer();
        }

        public new TreeListViewItemCollection Items { get { return items; } }
        public new TreeListViewItemCollection SelectedItems { get { return selectedItems; } }
        public ITreeListViewItemComparer Comparer { get; set; }

        public new event TreeListViewBeforeLabelEditEventHandler BeforeLabelEdit;
        public new event TreeListViewLabelEditEventHandler AfterLabelEdit;

        public new TreeListViewItem GetItemAt(int x, int y)
        {
            return base.GetItemAt(x, y) as TreeListViewItem;
        }

        /// <summary>Sorts by the clicked column: ascending for a new column, the other way for the same one.</summary>
        public void ExecuteOrder(ColumnClickEventArgs e)
        {
            Comparer.SortOrder = Comparer.Column == e.Column && Comparer.SortOrder == SortOrder.Ascending
                ? SortOrder.Descending : SortOrder.Ascending;
            Comparer.Column = e.Column;
            ListViewItem[] rows = new ListViewItem[base.Items.Count];
            base.Items.CopyTo(rows, 0);
            ListViewItem[] selected = new ListViewItem[base.SelectedItems.Count];
            base.SelectedItems.CopyTo(selected, 0);
            int[] order = new int[rows.Length];
            for (int i = 0; i < order.Length; i++) order[i] = i;
            Array.Sort(order, delegate (int i, int j) { int c = Comparer.Compare(rows[i], rows[j]); return c != 0 ? c : i.CompareTo(j); });
            ListViewItem[] sorted = new ListViewItem[rows.Length];
            for (int i = 0; i < order.Length; i++) sorted[i] = rows[order[i]];
            BeginUpdate();
            base.Items.Clear();
            base.Items.AddRange(sorted);
            foreach (ListViewItem item in selected) item.Selected = true;
            EndUpdate();
        }

        /// <summary>The music views' sort: the same ordering by the clicked column.</summary>
        public void ExecuteMusicOrder(ColumnClickEventArgs e)
        {
            ExecuteOrder(e);
        }

        protected override void OnBeforeLabelEdit(LabelEditEventArgs e)
        {
            base.OnBeforeLabelEdit(e);
            TreeListViewBeforeLabelEditEventArgs args = new TreeListViewBeforeLabelEditEventArgs(base.Items[e.Item] as TreeListViewItem);
            if (BeforeLabelEdit != null) BeforeLabelEdit(this, args);
            if (args.Cancel) e.CancelEdit = true;
        }

        protected override void OnAfterLabelEdit(LabelEditEventArgs e)
        {
            base.OnAfterLabelEdit(e);
            TreeListViewLabelEditEventArgs args = new TreeListViewLabelEditEventArgs(base.Items[e.Item] as TreeListViewItem, e.Label);
            if (AfterLabelEdit != null) AfterLabelEdit(this, args);
            if (args.Cancel) e.CancelEdit = true;
        }
    }
}
