/*
 * Defines the job status values used across the download code and the struct carried with each job
 * as caller data. Statuses are saved as their integer values, so the order of the members matters.
 */
namespace Melrito
{
    public enum downloadStatus
    {
        none,
        init,
        waitForResponse,
        webFileNotExist,
        connectionBroken,
        downloading,
        waitRetry,
        suspended,
        completed,
        fileIsMoving,
        finished,
        errFileOpAccess,
        errFileOpDrive,
        errFileOpDirectory,
        errWebOpRequest,
        errWebOpDownload,
        errUserForceStop,
        errMoveFileFail,
        extracting,
        extractFinished,
        Completed = extractFinished, TransJobCompleteSuccessful = extractFinished
    };
    public struct DownLoadItem
    {
        public string AppID;
        public string AppName;
        public string Desc;
    }
}
