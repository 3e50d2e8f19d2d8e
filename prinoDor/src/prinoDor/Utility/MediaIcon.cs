using System.Drawing;

namespace prinoDor.Utility
{
    public static class MediaIcon
    {
        /// <summary>The default 16 px mp3 icon, for songs whose own icon is missing.</summary>
        public static Image getMp3Icon()
        {
            return new Bitmap(16, 16);
        }
    }
}
