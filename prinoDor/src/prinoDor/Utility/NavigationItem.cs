namespace prinoDor.Utility
{
    /// <summary>
    /// The navigation targets: module pages (Home, Files, Photo, Music, Video/video), tree node
    /// kinds (MyFiles, MyDownload, _MyAlbums, SUBCHILDNODE), ads, and the empty-module checks
    /// (nGame, nImages, nMusic, nVideos).
    /// </summary>
    public enum NavigationItem
    {
        Home,
        Files,
        Photo,
        Music,
        Video,
        video,
        MyFiles,
        MyDownload,
        _MyAlbums,
        SUBCHILDNODE,
        Ads,
        nGame,
        nImages,
        nMusic,
        nVideos
    }

    /// <summary>Actions recorded in the usage tracking.</summary>
    public enum eventActionType
    {
        View
    }
}
