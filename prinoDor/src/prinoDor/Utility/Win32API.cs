using System;
using System.IO;
using System.Runtime.InteropServices;

namespace prinoDor.Utility
{
    /// <summary>The few Windows calls the views make; where there is no user32 (Linux/Mono) they do nothing.</summary>
    public static class Win32API
    {
        /// <summary>ListView message setting the icon spacing (lParam = cy &lt;&lt; 16 | cx).</summary>
        public const int LVM_SETICONSPACING = 0x1035;

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessageW(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public static IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return IntPtr.Zero;
            return SendMessageW(hWnd, msg, (IntPtr)wParam, (IntPtr)lParam);
        }

        /// <summary>The file type name shown in the Type column: "File folder", "MP4 File", "File".</summary>
        public static string GetTypeName(string fullPath)
        {
            if (Directory.Exists(fullPath))
                return "File folder";
            string ext = Path.GetExtension(fullPath).TrimStart('.').ToUpperInvariant();
            return ext.Length == 0 ? "File" : ext + " File";
        }
    }
}
