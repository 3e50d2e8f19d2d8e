/*
 * Watches a folder with System.IO.FileSystemWatcher and raises one event per kind of change:
 * created, deleted and renamed entries, attribute changes (from a second watcher that listens
 * only to attributes), and the watched folder disappearing or coming back (polled every
 * MonitorPathInterval ms; the watchers are recreated when it comes back).
 */
using System.IO;
using System.Threading;

namespace FileWatcher
{
    public class WatcherEx
    {
        private WatcherInfo info;
        private FileSystemWatcherEx watcher, attributeWatcher;
        private Timer pathTimer;
        private bool pathAvailable;

        public event WatcherExEventHandler EventCreated;
        public event WatcherExEventHandler EventDeleted;
        public event WatcherExEventHandler EventRenamed;
        public event WatcherExEventHandler EventChangedAttribute;
        public event WatcherExEventHandler EventPathAvailability;

        public WatcherEx(WatcherInfo info)
        {
            this.info = info;
        }

        public void Start()
        {
            Stop();
            pathAvailable = Directory.Exists(info.WatchPath);
            if (pathAvailable)
                CreateWatchers();
            if (info.MonitorPathInterval > 0)
                pathTimer = new Timer(CheckPath, null, info.MonitorPathInterval, info.MonitorPathInterval);
        }

        public void Stop()
        {
            if (pathTimer != null)
            {
                pathTimer.Dispose();
                pathTimer = null;
            }
            DisposeWatchers();
        }

        private void CreateWatchers()
        {
            watcher = NewWatcher(info.ChangesFilters);
            if ((info.WatchesFilters & WatcherChangeTypes.Created) != 0)
                watcher.Created += delegate (object s, FileSystemEventArgs e) { Raise(EventCreated, e, ArgumentType.FileSystem); };
            if ((info.WatchesFilters & WatcherChangeTypes.Deleted) != 0)
                watcher.Deleted += delegate (object s, FileSystemEventArgs e) { Raise(EventDeleted, e, ArgumentType.FileSystem); };
            if ((info.WatchesFilters & WatcherChangeTypes.Renamed) != 0)
                watcher.Renamed += delegate (object s, RenamedEventArgs e) { Raise(EventRenamed, e, ArgumentType.Renamed); };
            watcher.EnableRaisingEvents = true;

            if ((info.ChangesFilters & NotifyFilters.Attributes) != 0 && (info.WatchesFilters & WatcherChangeTypes.Changed) != 0)
            {
                attributeWatcher = NewWatcher(NotifyFilters.Attributes);
                attributeWatcher.Changed += delegate (object s, FileSystemEventArgs e) { Raise(EventChangedAttribute, e, ArgumentType.FileSystem); };
                attributeWatcher.EnableRaisingEvents = true;
            }
        }

        private FileSystemWatcherEx NewWatcher(NotifyFilters filters)
        {
            FileSystemWatcherEx w = new FileSystemWatcherEx(info.WatchPath);
            w.Filter = string.IsNullOrEmpty(info.FileFilter) ? "*" : info.FileFilter;
            w.IncludeSubdirectories = info.IncludeSubFolders;
            w.NotifyFilter = filters;
            if (info.BufferKBytes > 0)
                w.InternalBufferSize = (int)info.BufferKBytes * 1024;
            return w;
        }

        private void DisposeWatchers()
        {
            if (watcher != null)
            {
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
                watcher = null;
            }
            if (attributeWatcher != null)
            {
                attributeWatcher.EnableRaisingEvents = false;
                attributeWatcher.Dispose();
                attributeWatcher = null;
            }
        }

        private void CheckPath(object state)
        {
            bool available = Directory.Exists(info.WatchPath);
            if (available == pathAvailable)
                return;
            pathAvailable = available;
            DisposeWatchers();
            if (available)
                CreateWatchers();
            if (EventPathAvailability != null)
                EventPathAvailability(this, new WatcherExEventArgs(watcher, available, ArgumentType.PathEvent));
        }

        private void Raise(WatcherExEventHandler handler, FileSystemEventArgs e, ArgumentType type)
        {
            if (handler != null)
                handler(this, new WatcherExEventArgs(watcher, e, type, info.ChangesFilters));
        }
    }
}
