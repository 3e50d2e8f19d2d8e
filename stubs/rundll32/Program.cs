/*
 * Stand-in for Windows' rundll32.exe as the program calls it when opening a file or URL fails:
 * "shell32,OpenAs_RunDLL <file>" (Open with) and "url.dll,FileProtocolHandler <url>". It hands the
 * file or URL to xdg-open, the desktop's opener. Like Windows, it takes '\' as a path separator.
 */
using System.Diagnostics;

namespace rundll32
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
                return 1;
            // The caller's command line is split on spaces: the file or URL is the rest joined back.
            string target = string.Join(" ", args, 1, args.Length - 1).Replace('\\', '/');
            Process.Start(new ProcessStartInfo("xdg-open", "\"" + target + "\"") { UseShellExecute = false }).WaitForExit();
            return 0;
        }
    }
}
