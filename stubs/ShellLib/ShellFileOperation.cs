// Stand-in for ShellLib.ShellFileOperation (a wrapper of the Windows shell's SHFileOperation), which no registry
// serves: copy, move, delete and rename done with System.IO. SourceFiles[i] goes to DestFiles[i]; folders are
// handled with their contents; an existing target is replaced (folders are merged); copying a file or folder
// onto itself makes "<name> - Copy". No progress window, no recycle bin.
using System;
using System.IO;

namespace ShellLib
{
    public class ShellFileOperation
    {
        public enum FileOperations
        {
            FO_MOVE = 0x0001,
            FO_COPY = 0x0002,
            FO_DELETE = 0x0003,
            FO_RENAME = 0x0004
        }

        public FileOperations Operation = FileOperations.FO_COPY;
        public IntPtr OwnerWindow;
        public string[] SourceFiles;
        public string[] DestFiles;

        /// <summary>Runs the operation on every pair; false when any of them fails.</summary>
        public bool DoOperation()
        {
            try
            {
                for (int i = 0; i < SourceFiles.Length; i++)
                {
                    string source = FullPath(SourceFiles[i]);
                    string dest = Operation == FileOperations.FO_DELETE ? null : FullPath(DestFiles[i]);
                    bool isDir = Directory.Exists(source);
                    if (!isDir && !File.Exists(source)) return false;
                    if (dest != null && dest.StartsWith(source + Path.DirectorySeparatorChar)) return false; // into itself
                    switch (Operation)
                    {
                        case FileOperations.FO_DELETE:
                            if (isDir) Directory.Delete(source, true);
                            else { File.SetAttributes(source, FileAttributes.Normal); File.Delete(source); }
                            break;
                        case FileOperations.FO_RENAME:
                            if (isDir) Directory.Move(source, dest);
                            else File.Move(source, dest);
                            break;
                        case FileOperations.FO_COPY:
                            if (dest == source) dest = CopyName(dest, isDir);
                            Copy(source, dest, isDir);
                            break;
                        case FileOperations.FO_MOVE:
                            if (dest == source) break;
                            if (!isDir && File.Exists(dest)) File.Delete(dest);
                            if (isDir && Directory.Exists(dest)) { Copy(source, dest, true); Directory.Delete(source, true); }
                            else if (isDir) Directory.Move(source, dest);
                            else File.Move(source, dest);
                            break;
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>The shell's paths use '\' as the separator.</summary>
        private static string FullPath(string path)
        {
            return Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar)).TrimEnd(Path.DirectorySeparatorChar);
        }

        private static void Copy(string source, string dest, bool isDir)
        {
            if (!isDir)
            {
                File.Copy(source, dest, true);
                return;
            }
            Directory.CreateDirectory(dest);
            foreach (string file in Directory.GetFiles(source))
                File.Copy(file, Path.Combine(dest, Path.GetFileName(file)), true);
            foreach (string dir in Directory.GetDirectories(source))
                Copy(dir, Path.Combine(dest, Path.GetFileName(dir)), true);
        }

        /// <summary>"name - Copy.ext", then "name - Copy (2).ext" ..., the first that does not exist.</summary>
        private static string CopyName(string path, bool isDir)
        {
            string folder = Path.GetDirectoryName(path);
            string ext = isDir ? "" : Path.GetExtension(path);
            string name = isDir ? Path.GetFileName(path) : Path.GetFileNameWithoutExtension(path);
            string candidate = Path.Combine(folder, name + " - Copy" + ext);
            for (int n = 2; File.Exists(candidate) || Directory.Exists(candidate); n++)
                candidate = Path.Combine(folder, name + " - Copy (" + n + ")" + ext);
            return candidate;
        }
    }
}
