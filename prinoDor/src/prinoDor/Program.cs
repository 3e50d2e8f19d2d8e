using System;
using System.IO;
using System.Windows.Forms;
using prinoDor.prinoDorBLL;
using prinoDor.Utility;

namespace prinoDor
{
    static class Program
    {
        /// <summary>
        /// The start: one instance only; SystemInfo, the download manager, the startup indexing and
        /// the themes are set up before the main window exists.
        /// </summary>
        [STAThread]
        static void Main()
        {
            if (!OneInstanceManager.CheckDuplicateInstance("prinoDor"))
                return;
            SystemInfo.Init();
            SystemInfo.prinoDorDM = new Melrito.DownloadManager();
            SystemInfo.prinoDorDM.Initialize(Path.GetTempPath(), Path.GetTempPath());
            SystemInfo.prinoDorDM.Start();
            new prinoDorManager().Main();
            URThemeManager themeManager = new URThemeManager();
            themeManager.LoadThemeSource();
            themeManager.AddThemesSource();
            Application.Run(new frmMain());
            SystemInfo.prinoDorDM.Close();
        }
    }
}
