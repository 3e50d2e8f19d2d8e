/*
 * Carries a renamed file's old and new full paths plus the ListView label-edit arguments.
 */
using System;
using System.Windows.Forms;

namespace prinoDor.prinoDorBLL
{
    public class FileRenameEventArgs : EventArgs
    {
        public string OldFileFullPath;
        public string NewFileFullPath;
        public LabelEditEventArgs LEEventArgs;
    }
}
