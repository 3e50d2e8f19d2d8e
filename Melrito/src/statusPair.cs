/*
 * Snapshot of one download job handed to callers, filled from a worker's fields by
 * OnRaiseDownloadManagerEvent and JobStatusGetAll. ETA starts at -1 and the lengths at 0 until a
 * download reports progress.
 */
using System;

namespace Melrito
{
    public class statusPair
    {
        public Int64 jobID;
        public string URL;
        public Int64 lengthTotal;
        public Int64 lengthCurrent;
        public Int32 ETA;
        public Int32 nPercent;
        public downloadStatus status;
        public string errMsg;
        public string AppID;
        public DownLoadItem item;
        public statusPair()
        {
            lengthTotal = lengthCurrent = 0;
            jobID = 0;
            URL = "";
            AppID = "";
            nPercent = 0;
            status = downloadStatus.none;
            errMsg = "";
            ETA = -1;
            item = new DownLoadItem();
        }
    };
}
