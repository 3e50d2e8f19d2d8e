using System.Collections;

namespace Telerik.WinControls.UI
{
    /// <summary>The photos the slideshow shows: index 0..n-1 → full path, set by the album and photo views.</summary>
    public class PhotoAlbumViewerElement
    {
        public static Hashtable hashPath = new Hashtable();
    }
}
