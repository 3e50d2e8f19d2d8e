/*
 * What FileWatcherManager reports: the kind of change and the paths. The watcher raises Created,
 * Deleted, Renamed and PathAvailability; the module views also name the other members in their
 * switches, each its own value.
 */
namespace prinoDorBLL
{
    public enum FileOperationType
    {
        Created,
        Deleted,
        Renamed,
        PathAvailability,
        Delete,
        Rename,
        FileDeleted,
        FileDelete,
        FileRenamed,
        FileRename,
        DirectoryDeleted,
        DirectoryRenamed,
        FILE_DELETE,
        FILE_RENAME,
        Error,
        Updated
    }

    public delegate void FileChanged(FileOperationType OperationType, string strFullPath, string strOldFullPath);
}
