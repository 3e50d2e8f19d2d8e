/*
 * ListViewManager's work for the details views, whose list is a TreeListView: dragging the selected
 * rows out as files, copying dropped files into a folder, and finding a row by its path.
 */
using System;
using System.IO;
using System.Windows.Forms;
using prinoDor.Entities;
using prinoDor.Utility;
using ShellLib;

namespace prinoDor.prinoDorBLL
{
    public class TreeListViewManager
    {
        private TreeListView filelistView;
        private Form FormHandle;

        public TreeListViewManager(TreeListView listview, Form handle)
        {
            filelistView = listview;
            FormHandle = handle;
        }

        /// <summary>
        /// The row whose Tag path is the given path (both normalised), or null.
        /// </summary>
        public TreeListViewItem FindItemByPath(string filepath)
        {
            foreach (TreeListViewItem li in filelistView.Items)
            {
                TreeViewFolderData tfd = (TreeViewFolderData)li.Tag;
                string strfullpath = Path.GetFullPath(tfd.FullPath.TrimEnd('\\'));
                if (strfullpath.Equals(Path.GetFullPath(filepath.TrimEnd('\\'))))
                {
                    return li;
                }
            }
            return null;
        }

        public void DoItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
        {
            //the left button drags, the right one opens the context menu
            if (e.Button == MouseButtons.Left)
            {
                if (filelistView.SelectedItems.Count <= 0)
                {
                    return;
                }

                string[] fileNames = new string[filelistView.SelectedItems.Count];
                int i = 0;
                foreach (TreeListViewItem lvi in filelistView.SelectedItems)
                {
                    TreeViewFolderData tfd = (TreeViewFolderData)lvi.Tag;
                    fileNames[i++] = tfd.FullPath;
                }
                DataObject dataObj = new DataObject(DataFormats.FileDrop, fileNames);
                dataObj.SetData(DataFormats.StringFormat, fileNames[0]);
                filelistView.DoDragDrop(dataObj, DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// Copies the files into the folder fullpath; false when the copy fails.
        /// </summary>
        public bool DoDragDropFiles(string fullpath, string[] files, IntPtr OwnerHandle)
        {
            try
            {
                ShellFileOperation op = new ShellFileOperation();
                string[] destinationPathArray = new string[files.Length];
                for (int i = 0; i < files.Length; i++)
                {
                    destinationPathArray[i] = fullpath.TrimEnd('\\') + "\\" + Path.GetFileName(files[i]);
                }
                op.OwnerWindow = OwnerHandle;
                op.SourceFiles = files;
                op.DestFiles = destinationPathArray;
                op.Operation = ShellFileOperation.FileOperations.FO_COPY;
                SystemInfo.IsCopyInProcess = true;
                bool flag = op.DoOperation();
                SystemInfo.IsCopyInProcess = false;
                return flag;
            }
            catch (Exception ex)
            {
                SystemInfo.IsCopyInProcess = false;
                SystemInfo.SysInformation(ex.Message);
            }
            return false;
        }
    }
}
