using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace prinoDor.Utility
{
    /// <summary>
    /// Image lists of file icons (16 px and 32 px), one entry per file type: folders share one,
    /// files share one per extension.
    /// </summary>
    public class SystemIconsImageList
    {
        public ImageList SmallIconsImageList = new ImageList();
        public ImageList MiddleIconsImageList = new ImageList();

        public SystemIconsImageList()
        {
            SmallIconsImageList.ColorDepth = ColorDepth.Depth32Bit;
            SmallIconsImageList.ImageSize = new Size(16, 16);
            MiddleIconsImageList.ColorDepth = ColorDepth.Depth32Bit;
            MiddleIconsImageList.ImageSize = new Size(32, 32);
        }

        /// <summary>Index (in both lists) of the icon of <paramref name="fullPath"/>'s type; adds it on first use.</summary>
        public int GetIconIndex(string fullPath)
        {
            string key = Directory.Exists(fullPath) ? "<folder>" : Path.GetExtension(fullPath).ToLowerInvariant();
            int index = SmallIconsImageList.Images.IndexOfKey(key);
            if (index < 0)
            {
                SmallIconsImageList.Images.Add(key, GetIconImage(fullPath, 16));
                MiddleIconsImageList.Images.Add(key, GetIconImage(fullPath, 32));
                index = SmallIconsImageList.Images.Count - 1;
            }
            return index;
        }

        /// <summary>
        /// The icon of a file or folder as a <paramref name="size"/> px image, never null: the folder
        /// image for folders, the system's associated icon for files, blank when there is none.
        /// </summary>
        internal static Image GetIconImage(string fullPath, int size)
        {
            Bitmap image = new Bitmap(size, size);
            try
            {
                using (Graphics g = Graphics.FromImage(image))
                {
                    if (Directory.Exists(fullPath))
                    {
                        g.DrawImage(prinoDorBLL.Properties.Resource.Folder_B, 0, 0, size, size);
                    }
                    else if (File.Exists(fullPath))
                    {
                        using (Icon icon = Icon.ExtractAssociatedIcon(fullPath))
                        {
                            g.DrawIcon(icon, new Rectangle(0, 0, size, size));
                        }
                    }
                }
            }
            catch
            {
                // no shell icon here (e.g. no shell32): keep the blank image
            }
            return image;
        }
    }
}
