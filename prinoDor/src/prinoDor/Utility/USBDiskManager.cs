using System.IO;

namespace prinoDor.Utility
{
    public static class USBDiskManager
    {
        /// <summary>True when the drive holding the program has at least <paramref name="reservedBytes"/> free.</summary>
        public static bool CheckDiskSpace(long reservedBytes)
        {
            // The drive is the mounted volume whose root is the longest prefix of the program folder.
            DriveInfo drive = null;
            foreach (DriveInfo each in DriveInfo.GetDrives())
            {
                string root = each.RootDirectory.FullName;
                if (Constants.strApplicationStartupPath.StartsWith(root, System.StringComparison.OrdinalIgnoreCase)
                    && (drive == null || root.Length > drive.RootDirectory.FullName.Length))
                {
                    drive = each;
                }
            }
            return drive != null && drive.IsReady && drive.AvailableFreeSpace >= reservedBytes;
        }
    }
}
