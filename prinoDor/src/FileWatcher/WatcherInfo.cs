/*
 * Settings of one WatcherEx: what to watch (folder, file filter, sub-folders), which changes to
 * report, the watcher buffer size and how often the folder's availability is checked.
 */
using System.IO;

namespace FileWatcher
{
    public class WatcherInfo
    {
        public string WatchPath;
        public bool IncludeSubFolders;
        public NotifyFilters ChangesFilters;
        public WatcherChangeTypes WatchesFilters;
        public bool WatchForDisposed;
        public bool WatchForError;
        public uint BufferKBytes;
        /// <summary>Milliseconds between checks that WatchPath still exists; 0 = no check.</summary>
        public int MonitorPathInterval;
        /// <summary>File name filter such as "*.mp3"; empty = all files.</summary>
        public string FileFilter;
    }

    /// <summary>How WatcherExEventArgs.Arguments is to be read.</summary>
    public enum ArgumentType
    {
        /// <summary>A FileSystemEventArgs (created, deleted, changed).</summary>
        FileSystem,
        /// <summary>A RenamedEventArgs.</summary>
        Renamed,
        /// <summary>A bool: whether the watched folder exists now.</summary>
        PathEvent
    }

    public delegate void WatcherExEventHandler(object sender, WatcherExEventArgs e);

    /// <summary>The FileSystemWatcher a WatcherEx runs, named by what it watches.</summary>
    public class FileSystemWatcherEx : FileSystemWatcher
    {
        public FileSystemWatcherEx(string path) : base(path)
        {
        }
    }
}
