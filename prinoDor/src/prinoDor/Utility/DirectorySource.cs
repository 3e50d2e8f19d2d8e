using System;
using System.Drawing;
using System.IO;
using prinoDor.Entities;
using prinoDor.prinoDorBLL;

namespace prinoDor.Utility
{
    /// <summary>
    /// A file or folder as the views list it: names, date, size and type texts, icons. Photos get
    /// a thumbnail as their small and middle icon, other entries their type's icon; icons are made
    /// on first use and never null. Equal to another entry with the same FullName.
    /// </summary>
    public class DirectorySource : FileInfoObj
    {
        public string DirectoryName;
        public string ExtensionName;
        public DateTime DateModified;
        /// <summary>"12.5KB" etc.; "--" for a folder.</summary>
        public string FileSize;
        /// <summary>"File folder", "JPG File" ...</summary>
        public string Type;
        public bool IsDiretory;
        public bool blnHidden;

        private Image _icon, _smallIcon, _middleIcon;

        public DirectorySource(FileSystemInfo info)
        {
            Name = info.Name;
            FullName = info.FullName;
            DirectoryName = Path.GetDirectoryName(FullName);
            ExtensionName = info.Extension;
            IsDiretory = Directory.Exists(FullName);
            Type = Win32API.GetTypeName(FullName);
            FileSize = "--";
            // Callers also pass a FileInfo for a folder, so look at what the path really is.
            FileSystemInfo actual = IsDiretory ? (FileSystemInfo)new DirectoryInfo(FullName) : new FileInfo(FullName);
            if (actual.Exists)
            {
                DateModified = actual.LastWriteTime;
                blnHidden = (actual.Attributes & FileAttributes.Hidden) != 0;
                if (!IsDiretory)
                    FileSize = FileManager.GetFileFactSize(((FileInfo)actual).Length);
            }
        }

        /// <summary>The 32 px icon of the entry's type.</summary>
        public Image Icon
        {
            get { return _icon ?? (_icon = SystemIconsImageList.GetIconImage(FullName, 32)); }
        }

        public Image SmallIcon
        {
            get { return _smallIcon ?? (_smallIcon = Thumbnail(16)); }
        }

        /// <summary>50 px, the size of the photo thumbnail views' image lists.</summary>
        public Image MiddleIcon
        {
            get { return _middleIcon ?? (_middleIcon = Thumbnail(50)); }
        }

        /// <summary>The picture scaled into a <paramref name="size"/> px square, or the type's icon when it is no readable picture.</summary>
        private Image Thumbnail(int size)
        {
            if (!IsDiretory && SystemInfo.htPhotosExtensionNamelist.Contains(ExtensionName.ToLower()))
            {
                try
                {
                    using (FileStream stream = new FileStream(FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (Image picture = Image.FromStream(stream))
                    {
                        float scale = Math.Min((float)size / picture.Width, (float)size / picture.Height);
                        int width = Math.Max(1, (int)(picture.Width * scale)), height = Math.Max(1, (int)(picture.Height * scale));
                        Bitmap thumbnail = new Bitmap(size, size);
                        using (Graphics g = Graphics.FromImage(thumbnail))
                        {
                            g.DrawImage(picture, (size - width) / 2, (size - height) / 2, width, height);
                        }
                        return thumbnail;
                    }
                }
                catch (Exception)
                {
                    // not a picture GDI+ reads (.psd, .cdr, damaged): use the icon
                }
            }
            return SystemIconsImageList.GetIconImage(FullName, size);
        }
    }
}
