/*
 * ListViewManager's work for the details views, whose list is a TreeListView: dragging the selected
 * rows out as files and copying dropped files into a folder come from ListViewManager; finding a row
 * by its path gives the TreeListView's row type.
 */
using System.Windows.Forms;

namespace prinoDor.prinoDorBLL
{
    public class TreeListViewManager : ListViewManager
    {
        public TreeListViewManager(TreeListView listview, Form handle) : base(listview, handle)
        {
        }

        /// <summary>
        /// The row whose Tag path is the given path (both normalised), or null.
        /// </summary>
        public new TreeListViewItem FindItemByPath(string filepath)
        {
            return (TreeListViewItem)base.FindItemByPath(filepath);
        }
    }
}
