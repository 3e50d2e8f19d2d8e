/*
 * Holds data passed with events: TreeManagerEventArgs wraps a TreeNodObjAttach behind a get/set
 * property, and FolderDblClickEventArgs, which does not derive from EventArgs, carries a folder's
 * full name in a public field.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Management;
using prinoDor.Utility;

namespace prinoDor.prinoDorBLL
{
    public class TreeManagerEventArgs : EventArgs
    {
        private Entities.TreeNodObjAttach _TreeNodObjAttach;
        public Entities.TreeNodObjAttach CurTreeNodObjAttach
        {
            get
            {
                return this._TreeNodObjAttach;
            }
            set
            {
                this._TreeNodObjAttach = value;
            }
        }
    }

    public class FolderDblClickEventArgs
    {
        public string FolderFullName;
    }
}
