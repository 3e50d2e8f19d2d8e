using System.IO;

namespace prinoDor.Utility
{
    public class NavigationEventArgs
    {
        /// <summary>Makes sure every module folder (Home, Files, Photos, Music, Video, Apps) exists.</summary>
        public static void LockModuleFolder()
        {
            foreach (string folder in new string[] { Constants.strModuleHomeFullPath, Constants.strModuleFileFullPath, Constants.strModuleAlbumFullPath,
                Constants.strModuleMusicFullPath, Constants.strModuleVideoFullPath, Constants.strModuleAppsFullPath })
            {
                CreateFolder(folder);
            }
        }

        /// <summary>Makes sure the module folder behind <paramref name="item"/> exists.</summary>
        public static void LockModuleFolder(NavigationItem item)
        {
            switch (item)
            {
                case NavigationItem.Home: CreateFolder(Constants.strModuleHomeFullPath); break;
                case NavigationItem.Files:
                case NavigationItem.MyFiles: CreateFolder(Constants.strModuleFileFullPath); break;
                case NavigationItem.Photo:
                case NavigationItem._MyAlbums:
                case NavigationItem.nImages: CreateFolder(Constants.strModuleAlbumFullPath); break;
                case NavigationItem.Music:
                case NavigationItem.nMusic: CreateFolder(Constants.strModuleMusicFullPath); break;
                case NavigationItem.Video:
                case NavigationItem.video:
                case NavigationItem.nVideos: CreateFolder(Constants.strModuleVideoFullPath); break;
                case NavigationItem.nGame: CreateFolder(Constants.strModuleAppsFullPath); break;
            }
        }

        // Runs on a startup thread too, so a drive that refuses the folder must not throw.
        private static void CreateFolder(string folder)
        {
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (IOException) { }
            catch (System.UnauthorizedAccessException) { }
        }
    }
}
