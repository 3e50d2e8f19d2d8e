/*
 * Images of the business layer (Resource.resx): Folder_B, the folder icon of the file list, and
 * DownArrow, the breadcrumb arrow of the tree. The art is a blank placeholder.
 */
using System.Drawing;
using System.Resources;

namespace prinoDor.prinoDorBLL.Properties
{
    internal class Resource
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("prinoDor.prinoDorBLL.Properties.Resource", typeof(Resource).Assembly);
                return resourceMan;
            }
        }

        internal static Bitmap Folder_B
        {
            get { return (Bitmap)ResourceManager.GetObject("Folder_B"); }
        }

        internal static Bitmap DownArrow
        {
            get { return (Bitmap)ResourceManager.GetObject("DownArrow"); }
        }
    }
}
