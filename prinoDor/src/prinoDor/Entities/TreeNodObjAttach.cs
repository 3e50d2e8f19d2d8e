namespace prinoDor.Entities
{
    /// <summary>
    /// What a navigation tree node stands for (its module, folder, view types, playlist), kept in
    /// the node's Tag. A struct: TreeManager fills one value and stores copies in many nodes.
    /// </summary>
    public struct TreeNodObjAttach
    {
        public string NodeName;
        public string NodeText;
        public string AssemblyFullPath;
        public string AssemblyName;
        public string ModuleName;
        public string FolderFullPath;
        /// <summary>Name of the item the opened view should focus.</summary>
        public string FocusChildItemName;
        /// <summary>Type names of the module's views.</summary>
        public string strCarouselModePath;
        public string strDetailsModePath;
        public string strThumbnailsModePath;
        public bool HasThreeMode;
        public bool IsNeedReturnWhenTreeNodeChanged;
        public bool IsBelongPlayList;
        public int PlayListIndex;
    }
}
