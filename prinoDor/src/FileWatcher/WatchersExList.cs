/*
 * A named list type for holding several FileSystemWatcherEx instances.
 */
using System.Collections.Generic;

namespace FileWatcher
{
    public class WatchersExList : List<FileSystemWatcherEx>
    {
        public WatchersExList()
        {
        }
    }
}
