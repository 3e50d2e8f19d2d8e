using System.IO;

namespace prinoDor.Utility
{
    /// <summary>
    /// Paths and settings derived from the program's own folder. The drive root is the parent of
    /// that folder; the module folders Files, Photos, Music, Video, Apps and Home sit beside it.
    /// Folders carry no trailing separator except strConfigFullPath.
    /// </summary>
    public static class Constants
    {
        public static readonly string strApplicationStartupPath = Path.GetDirectoryName(Path.GetFullPath(typeof(Constants).Assembly.Location));
        public static readonly string strprinoDorRoot = Path.GetDirectoryName(strApplicationStartupPath);

        public static readonly string strModuleHomeFullPath = Path.Combine(strprinoDorRoot, "Home");
        public static readonly string strModuleFileFullPath = Path.Combine(strprinoDorRoot, "Files");
        public static readonly string strModuleAlbumFullPath = Path.Combine(strprinoDorRoot, "Photos");
        public static readonly string strModuleMusicFullPath = Path.Combine(strprinoDorRoot, "Music");
        public static readonly string strModuleVideoFullPath = Path.Combine(strprinoDorRoot, "Video");
        public static readonly string strModuleAppsFullPath = Path.Combine(strprinoDorRoot, "Apps");

        public static readonly string strConfigFullPath = Path.Combine(strApplicationStartupPath, "Config") + Path.DirectorySeparatorChar;
        public static readonly string strTreeManagerFullPath = strConfigFullPath + "TreeManager.xml";
        public static readonly string strNavigationItemFullPath = strConfigFullPath + "NavigationItems.xml";
        public static readonly string strMusicLibraryFullPath = strConfigFullPath + "music_library_config.xml";
        public static readonly string strAppConfigPath = strConfigFullPath + "AppConfig.xml";
        public static readonly string strAdsDownloadPath = strConfigFullPath + "AdsDownload.xml";

        public static readonly string strBanerFullpath = Path.Combine(strApplicationStartupPath, "banner");
        public static readonly string strResourcesFullPath = Path.Combine(strApplicationStartupPath, "Resources");
        public static readonly string strResourcesFull_WhatsNew_Path = Path.Combine(strResourcesFullPath, "WhatsNew");
        public static readonly string strResourcesFull_HomeBannerImage_Path = Path.Combine(strResourcesFullPath, "HomeBannerImage");

        /// <summary>Bytes that must stay free on the drive before the music library is written.</summary>
        public const long ReservedFreeSpace = 1024 * 1024;

        /// <summary>Attribute names of the app config's WhatsNew element.</summary>
        public const string prinoDorRegion = "region";
        public const string prinoDorCountry = "country";

        // Web service endpoints; AppConfig.xml may override each ("<NAME>_URL").
        public const string SETSESSION = "http://127.0.0.1:8731/setsession";
        public const string GETWHATSBANNER = "http://127.0.0.1:8731/getwhatsbanner";
        public const string GETDASHBANNER = "http://127.0.0.1:8731/getdashbanner";
        public const string GETLATESTDASHBANNER = "http://127.0.0.1:8731/getlatestdashbanner";
        public const string USAGETRACKING = "http://127.0.0.1:8731/usagetracking";
        public const string GETCLIENT = "http://127.0.0.1:8731/getclient";
        public const string GETLATESTCLIENT = "http://127.0.0.1:8731/getlatestclient";
        public const string URFOOZ_SESSION_API_KEY = "prinoDor";
    }
}
