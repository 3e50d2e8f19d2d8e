namespace prinoDor.Entities
{
    /// <summary>The Tag of a view row: the full path it shows.</summary>
    public class TreeViewFolderData
    {
        public string FullPath;

        /// <summary>Callers pass true for a listed row and false after a rename; nothing reads it back.</summary>
        public TreeViewFolderData(string fullPath, bool isPath)
        {
            FullPath = fullPath;
        }
    }

    /// <summary>An Item of the navigation items XML.</summary>
    public class NavigationItems
    {
        public int Index;
        public int ImageIndex;
        public string Name;
        public string FullPath;
        public string FunctionType;
        public string StringTag;
        public string ToolTip;
        public string visible;
    }

    /// <summary>A playlist of the music library XML.</summary>
    public class PlayListItem
    {
        public string PlayListName;
        public int PlayListIndex;
    }

    /// <summary>A song of a playlist; FullPath is relative to the music folder ("\sub\a.mp3").</summary>
    public class MusicItem
    {
        public string MusicName;
        public string FullPath;
    }
}
