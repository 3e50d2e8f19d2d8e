/*
 * Keeps the list of download jobs and gives callers add, remove, suspend, resume and status calls
 * over it. The expected order is Initialize (job list and default folders), then Start (in-memory
 * record store), then any job calls, and finally Close or Stop. Each job is a downloadItem shared
 * with its worker thread. A control call sets one of the job's events and blocks until the worker
 * answers on hndEventResponse. Close saves unfinished jobs into the record store, from which
 * fLoadJobList can rebuild and restart them.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Collections;
using System.IO;

namespace Melrito
{
    public class DownloadManager
    {
        /// <summary>
        /// Only JobStatusGetAll takes this lock, so it serializes status snapshots but not changes
        /// to the job list.
        /// </summary>
        object locker = new object();
        /// <summary>
        /// Buffer size given to each new job; Start(Int32) can only raise it above 4096.
        /// </summary>
        Int32 iGlobalBufferSize = 4096;
        MemoryRecordCollect mKey;
        /// <summary>
        /// The "Remained_Job" subkey of mKey, which holds the saved job list.
        /// </summary>
        MemoryRecordCollect srvKey;
        bool bClosed;
        /// <summary>
        /// Last job id handed out. JobAdd increments it first, so the first job gets 1.
        /// </summary>
        Int64 JobIDIndex;
        ArrayList threadManager;

        string strTempFolder;
        string strDestinationFolder;

        public DownloadManager()
        {
            bClosed = false;
            JobIDIndex = 0;
            threadManager = null;
            strTempFolder = "";
            strDestinationFolder = "";
        }
        ~DownloadManager()
        {
            Stop();
        }

        /// <summary>
        /// Takes effect once: later calls keep the first folders and return true without changing
        /// anything.
        /// </summary>
        public bool Initialize(string tempFolder,string DestinationFolder)
        {
            if (threadManager != null)
                return true;
            strTempFolder = tempFolder;
            strDestinationFolder = DestinationFolder;
            threadManager = new ArrayList();
            return true;
        }

        public bool Start()
        {
            bClosed = false;
            // The store is kept across Close and Start, so the job counter and the jobs saved by
            // Close are read back; only the first Start, or one after Stop, begins from "0".
            if (mKey == null)
                mKey = new MemoryRecordCollect();
            JobIDIndex = Convert.ToInt64(mKey.GetValue("UNI_ID","0"));

            // Creates the subkey used by fSaveJobList and fLoadJobList; saved jobs are reloaded
            // only when a positive job counter was read.
            srvKey = mKey.CreateSubKey("Remained_Job");
            if (JobIDIndex > 0)
            {
                fLoadJobList();
            }
            return true;
        }

        public bool Start(Int32 iBufSize)
        {
            // A smaller size is ignored, so the buffer size never shrinks.
            if (iBufSize > iGlobalBufferSize)
            {
                iGlobalBufferSize = iBufSize;
            }
            return Start();
        }

        /// <summary>
        /// Saves the job list first, then stops every job still running. All quit events are set
        /// before any wait, so the workers stop in parallel; then each job is awaited in list order
        /// and removed. Jobs already finished, stopped or failed to move are removed without
        /// waiting, as are jobs whose worker has ended and set its events to null. Always returns
        /// true; an exception leaves bClosed false, so a later call tries again.
        /// </summary>
        public bool Close()
        {
            if (bClosed)
                return true;
            fSaveJobList();
            
            try
            {
                if (threadManager != null)
                {
                    if (threadManager.Count > 0)
                    {
                        int i;
                        downloadItem trcd;
                        for (i = 0; i < threadManager.Count; i++)
                        {
                            trcd = (downloadItem)threadManager[i];
                            if ((trcd.status != downloadStatus.finished)
                                && (trcd.status != downloadStatus.errUserForceStop)
                                && (trcd.status != downloadStatus.errMoveFileFail)
                                )
                            {
                                if (trcd.hndEventQuitNotify != null)
                                {
                                    trcd.hndEventQuitNotify.Set();
                                }
                            }
                        }
                        while (threadManager.Count > 0)
                        {
                            trcd = (downloadItem)threadManager[0];
                            if ((trcd.status != downloadStatus.finished)
                                && (trcd.status != downloadStatus.errUserForceStop)
                                && (trcd.status != downloadStatus.errMoveFileFail)
                                )
                            {
                                if (trcd.hndEventResponse != null)
                                {
                                    // Waits without a timeout; a worker blocked in a network call
                                    // answers only after that call returns.
                                    trcd.hndEventResponse.WaitOne();
                                }
                            }
                            threadManager.Remove(trcd);
                        }
                    }
                }
                bClosed = true;
            }
            catch
            {
                bClosed = false;
            }
            return true;
        }

        public bool Stop()
        {
            // Close must run before the stores are emptied, because it writes the job list into
            // srvKey.
            Close();
            if (srvKey != null)
            {
                srvKey.Close();
                srvKey = null;
            }
            if (mKey != null)
            {
                mKey.Close();
                mKey = null;
            }
            return true;
        }


        /// <summary>
        /// Creates a job and starts its worker thread. Initialize and Start must have run first;
        /// otherwise the null list or store throws and the outer catch returns false. Null or empty
        /// folder arguments fall back to the folders given to Initialize, and a null or empty file
        /// name falls back to the last segment of the URL.
        /// </summary>
        public bool JobAdd(string URL, DownLoadItem AppItem, ref Int64 jobID, string TempFolder,string DestFolder,string filename, EventHandler<DownloadManagerArgs> completedEvent)
        {
            try
            {
                Int32 pos;
                string strTmp;
                bool bPass = false;
                DownloadProcess inx = new DownloadProcess();
                //***********************
                inx.threadParams = new downloadItem();
                //************ parameter ************************
                //
                inx.threadParams.strURL = URL.ToString();
                // The id is taken and recorded before any check, so jobID is already set even when
                // the method later returns false.
                inx.threadParams.uid = JobIDIndex = JobIDIndex + 1;
                inx.threadParams.CurrentAppItem = AppItem;
                
                mKey.SetValue("UNI_ID", JobIDIndex.ToString());

                jobID = inx.threadParams.uid;
                inx.threadParams.parent = threadManager;
                inx.threadParams.strAppID =AppItem.AppID;
                inx.threadParams.hndEventQuitNotify = new AutoResetEvent(false);
                inx.threadParams.hndEventResponse = new AutoResetEvent(false);
                inx.threadParams.status = downloadStatus.init;
                inx.threadParams.dwnObject = inx;
                // Buffer size
                inx.threadParams.iBufferSize = iGlobalBufferSize;
                //
                inx.threadParams.RaiseDownloadManagerEvent += completedEvent;
                //
                if (TempFolder == null) TempFolder = "";
                TempFolder = TempFolder.Trim();
                inx.threadParams.TempFolder = TempFolder.Length == 0 ? strTempFolder : TempFolder;
                //
                if (DestFolder == null) DestFolder = "";
                DestFolder = DestFolder.Trim();
                inx.threadParams.DestinationFolder = DestFolder.Length == 0 ? strDestinationFolder : DestFolder;
                //
                if (filename == null) filename = "";
                filename = filename.Trim();
                pos = URL.LastIndexOf('/');
                if (pos < 0)
                {
                    pos = URL.LastIndexOf('\\');
                }
                strTmp = URL.Substring(pos + 1);
                inx.threadParams.strFileName = (filename.Length == 0 ? strTmp : filename);
                //
                //check destination folder.
                bPass = true;
                // A file name that resolves outside the destination folder rejects the job before
                // any folder is created or any thread is started.
                try
                {
                    //
                    if (!IsInsideFolder(inx.threadParams.DestinationFolder, inx.threadParams.strFileName))
                        return false;
                    if (!Directory.Exists(inx.threadParams.DestinationFolder))
                        Directory.CreateDirectory(inx.threadParams.DestinationFolder);
                    if (!Directory.Exists(inx.threadParams.TempFolder))
                        Directory.CreateDirectory(inx.threadParams.TempFolder);
                    //
                    strTmp = String.Format("{0}\\{1}", inx.threadParams.DestinationFolder, inx.threadParams.strFileName);
                    // Removes an older copy of the target and any stale temp file for this id; the
                    // temp path must match the one ProcessThread builds.
                    if (File.Exists(strTmp))
                        File.Delete(strTmp);
                    //
                    strTmp = String.Format("{0}\\urdrv_tmp_{1}", inx.threadParams.TempFolder, inx.threadParams.uid);
                    if (File.Exists(strTmp))
                        File.Delete(strTmp);
                }
                catch (Exception ex)
                {
                    bPass = false;
                    string.Format("Error occured during Check the Specified path. Msg = {0} !", ex.Message);
                }

                if (bPass)
                {
                    // The thread starts before the item is added to the list. The list is a plain
                    // ArrayList that both this thread and the workers touch.
                    inx.threadParams.dwnThread = new Thread(new ThreadStart(inx.ProcessThread));
                    inx.threadParams.dwnThread.Start();
                    threadManager.Add(inx.threadParams);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Resolves both paths, including ".." segments, and checks that the file path starts with
        /// the folder plus a trailing separator. For example, folder C:\d with "..\x.dll" resolves
        /// to C:\x.dll and fails. The trailing separator also stops "..\dx\y", which resolves to
        /// C:\dx\y, from matching C:\d.
        /// </summary>
        private static bool IsInsideFolder(string folder, string fileName)
        {
            string basePath = Path.GetFullPath(String.Format("{0}\\", folder));
            string fullPath = Path.GetFullPath(String.Format("{0}\\{1}", folder, fileName));
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Public job calls pass Int32 ids, which are compared here with the Int64 uid; returns the
        /// first match or null.
        /// </summary>
        downloadItem findjob(Int32 jobID)
        {
            downloadItem itm=null;
            foreach (downloadItem trcd in threadManager)
            {
                if (trcd.uid == jobID)
                {
                    itm = trcd;
                    break;
                }
            }
            return itm;
        }

        /// <summary>
        /// Sets the status of the first job with this id, with no answer from the worker. The
        /// worker reads the new value at its next status check.
        /// </summary>
        public void ChangetheDownItemStatusByJobID(Int64 jobID, downloadStatus _status)
        {
            try
            {
                if (threadManager != null)
                {
                    int leng = threadManager.Count;
                    downloadItem itm = null;
                    for (int i = 0; i < leng; i++)
                    {
                        itm = threadManager[i] as downloadItem;
                        if (itm != null)
                        {
                            if (itm.uid == jobID)
                            {
                                itm.status = _status;
                                threadManager[i] = itm;
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same as the job-id variant, but matches the first job with an equal AppID; later jobs
        /// with that AppID are left unchanged.
        /// </summary>
        public void ChangetheDownItemStatusByAppID(string strAppID, downloadStatus _status)
        {
            try
            {
                if (threadManager != null)
                {
                    int leng = threadManager.Count;
                    downloadItem itm = null;
                    for (int i = 0; i < leng; i++)
                    {
                        itm = threadManager[i] as downloadItem;
                        if (itm != null)
                        {
                            if (itm.strAppID == strAppID)
                            {
                                itm.status = _status;
                                threadManager[i] = itm;
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// An empty AppID never matches. The comparison is case-sensitive and culture-sensitive.
        /// </summary>
        downloadItem findjob(string strAppID)
        {
            downloadItem itm = null;
            if (strAppID.Length > 0)
            {
                foreach (downloadItem trcd in threadManager)
                {
                    if (String.Compare(trcd.strAppID, strAppID) == 0)
                    {
                        itm = trcd;
                        break;
                    }
                }
            }
            return itm;
        }

        /// <summary>
        /// Stops the job and waits for the worker's answer before dropping the job from the list. A
        /// job whose worker has ended (null quit event) is dropped at once. The temp file is left
        /// in place.
        /// </summary>
        public bool JobRemove(Int32 jobID)
        {
            downloadItem job = null;
            job = findjob(jobID);
            if (job != null)
            {
                if (job.hndEventQuitNotify != null)
                {
                    job.hndEventQuitNotify.Set();
                    job.hndEventResponse.WaitOne();
                }
                threadManager.Remove(job);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as the id variant, for the first job with this AppID.
        /// </summary>
        public bool JobRemove(string strAppID)
        {
            downloadItem job = null;
            job = findjob(strAppID);
            if (job != null)
            {
                if (job.hndEventQuitNotify !=null)
                {
                    job.hndEventQuitNotify.Set();
                    job.hndEventResponse.WaitOne();
                }
                threadManager.Remove(job);
                return true;
            }
            return false;
        }
        /// <summary>
        /// The worker looks at the suspend event between chunks of an active download and at the
        /// top of each pass, and this call waits for its answer without a timeout. A job whose
        /// worker has ended (null event) is not suspended.
        /// </summary>
        public bool JobSuspend(Int32 jobID)
        {
            downloadItem job = null;
            job = findjob(jobID);
            if (job != null)
            {
                if (job.hndEventSuspendNotify == null)
                    return false;
                job.hndEventSuspendNotify.Set();
                job.hndEventResponse.WaitOne();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only a suspended job is resumed. The worker checks resume at the top of each pass and
        /// answers at once; the download then restarts from byte zero.
        /// </summary>
        public bool JobResume(Int32 jobID)
        {
            downloadItem job = null;
            job = findjob(jobID);
            if (job != null)
            {
                if (job.status != downloadStatus.suspended)
                    return false;
                job.hndEventResumeNotify.Set();
                job.hndEventResponse.WaitOne();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reads the percent without locking, so the value can be a moment behind the worker.
        /// </summary>
        public bool JobStatusGet(Int32 jobID, ref Int32 nPercent)
        {
            downloadItem job = null;
            job = findjob(jobID);
            if (job != null)
            {
                nPercent = job.nPercent;
                return true;
            }
            return false;
        }
        public bool JobStatusGetEx(Int32 jobID, ref downloadStatus status)
        {
            downloadItem job = null;
            job = findjob(jobID);
            if (job != null)
            {
                status = job.status;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Clears the caller's list and fills it with one statusPair per job. Returns false only
        /// when the list argument is null or Initialize has not run. If the job list changes during
        /// the loop, the exception is caught and a partial list is returned with true. The item
        /// field of each pair keeps its default.
        /// </summary>
        public bool JobStatusGetAll(ref ArrayList allStatus)
        {
            if (allStatus == null)
                return false;
            if (allStatus.Count > 0)
            {
                allStatus.RemoveRange(0, allStatus.Count);
            }
            if (threadManager != null)
            {
                //**********************
                lock (locker)
                {
                    try
                    {
                        statusPair stPair;
                        foreach (downloadItem trcd in threadManager)
                        {
                            stPair = new statusPair();
                            stPair.AppID = trcd.strAppID;
                            stPair.jobID = trcd.uid;
                            stPair.nPercent = trcd.nPercent;
                            stPair.status = trcd.status;
                            stPair.errMsg = trcd.errMsg;
                            stPair.URL = trcd.strURL;
                            stPair.lengthCurrent = trcd.progressPosition;
                            stPair.lengthTotal = trcd.objectLength;
                            stPair.ETA = (Int32)trcd.ETA;
                            allStatus.Add(stPair);
                        }
                    }
                    catch (Exception ex)
                    { 
                        string.Format("Error occured while process the thread Pool ! Err = {0}",ex.Message);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes every unfinished job into srvKey: an index key JOB_n holding the uid, a marker
        /// JOB_{uid}_Data set to "W", and a subkey of that name with the job's fields. It also
        /// writes Remained_Jobs with the count. For example, jobs 3 (downloading) and 5 (finished)
        /// give JOB_1 = "3", JOB_3_Data with its fields, and Remained_Jobs = 1. For a finished job
        /// whose marker is "W", the subkey is deleted but the marker value stays.
        /// </summary>
        void fSaveJobList()
        {
            MemoryRecordCollect itmJob;
            Int32 iCnt = 0;
            if (threadManager != null)
            {
                string strKey01;
                string strKey02;
                // A copy: a finishing worker and its handler change the list meanwhile.
                foreach (downloadItem trcd in threadManager.ToArray())
                {
                    try
                    {
                        strKey01 = string.Format("JOB_{0}_Data", trcd.uid);
                        if (trcd.status != downloadStatus.finished)
                        {
                            iCnt++;
                            strKey02 = String.Format("JOB_{0}", iCnt);
                            srvKey.SetValue(strKey02, trcd.uid.ToString());
                            srvKey.SetValue(strKey01, "W");
                            itmJob = srvKey.CreateSubKey(strKey01);
                            itmJob.SetValue("DestFolder", trcd.DestinationFolder);
                            itmJob.SetValue("TempFolder", trcd.TempFolder);
                            itmJob.SetValue("FileName", trcd.strFileName);
                            itmJob.SetValue("Percent", trcd.nPercent.ToString());
                            itmJob.SetValue("Length", trcd.objectLength.ToString());
                            itmJob.SetValue("Position", trcd.progressPosition.ToString());
                            itmJob.SetValue("URL", trcd.strURL);
                            itmJob.SetValue("UID", trcd.uid.ToString());
                            itmJob.SetValue("AppID", trcd.strAppID);
                            // Status is stored as its integer value and cast back on load, so the
                            // order of the enum members must stay fixed.
                            itmJob.SetValue("LastStatus", ((Int32)trcd.status).ToString());
                            itmJob.Close();
                        }
                        else
                        {
                            strKey02 = srvKey.GetValue(strKey01, "X");
                            if (String.Compare(strKey02, "W") == 0)
                            {
                                srvKey.DeleteSubKey(strKey01);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        string.Format("Error occured during Registry operation. Msg = {0} !", ex.Message);
                    }
                }
            }
            if (srvKey != null)
                srvKey.SetValue("Remained_Jobs", iCnt);
        }

        /// <summary>
        /// Rebuilds the jobs saved by fSaveJobList. It reads Remained_Jobs, follows JOB_1 to JOB_n
        /// to each uid, and reads that job's subkey. A job saved after a failed move only retries
        /// the move, and its record is dropped on success. Every other job gets new events and a
        /// new worker that starts from init.
        /// </summary>
        void fLoadJobList()
        {
            MemoryRecordCollect itmJob;
            Int32 iCnt = 0;
            Int32 iIdx;
            bool bPass;
            string str01;
            string str02;
            DownloadProcess inx = null;
            iCnt = (Int32)srvKey.GetValue("Remained_Jobs", 0);
            for (iIdx = 0; iIdx < iCnt; iIdx++)
            {
                str02 = string.Format("JOB_{0}", iIdx + 1);
                //
                str02 = srvKey.GetValue(str02, "0");
                //
                str01 = string.Format("JOB_{0}_Data", Convert.ToInt64(str02));

                // CreateSubKey returns the saved subkey when it exists; a missing one is created
                // empty, so every field gets its default.
                itmJob = srvKey.CreateSubKey(str01);
                inx = new DownloadProcess();
                inx.threadParams = new downloadItem();
                inx.threadParams.DestinationFolder = itmJob.GetValue("DestFolder", "");
                inx.threadParams.TempFolder = itmJob.GetValue("TempFolder", "");
                inx.threadParams.strFileName = itmJob.GetValue("FileName", "");
                inx.threadParams.nPercent = Convert.ToInt16(itmJob.GetValue("Percent", "0"));
                inx.threadParams.objectLength = Convert.ToInt64(itmJob.GetValue("Length", "0"));
                // The restored position is reset to 0 when the worker starts downloading.
                inx.threadParams.progressPosition = Convert.ToInt64(itmJob.GetValue("Position", "0"));
                inx.threadParams.strURL = itmJob.GetValue("URL", "");
                inx.threadParams.uid = Convert.ToInt64(itmJob.GetValue("UID", "0"));
                inx.threadParams.strAppID = itmJob.GetValue("AppID", "");
                // Read only to choose the branch below; every other job is reset to init.
                inx.threadParams.status =(downloadStatus)(Convert.ToInt16(itmJob.GetValue("LastStatus", "0")));
                bPass = true;
                //
                if (inx.threadParams.status == downloadStatus.errMoveFileFail)
                {
                    //*************** File part *********************
                    str02 = String.Format("{0}\\{1}", inx.threadParams.DestinationFolder, inx.threadParams.strFileName);
                    str01 = String.Format("{0}\\urdrv_tmp_{1}", inx.threadParams.TempFolder, inx.threadParams.uid);
                    try
                    {
                        if (File.Exists(str02))
                            File.Delete(str02);
                        // Moves the temp file kept from the earlier run into place, replacing any
                        // existing destination file.
                        File.Move(str01, str02);
                    }
                    catch (Exception ex)
                    {
                        bPass = false;
                        inx.threadParams.status = downloadStatus.errMoveFileFail;
                        inx.threadParams.errMsg = string.Format("Error occured during move the completed file. Msg = {0} !", ex.Message);
                    }

                    if (bPass)
                    {
                        string strKey01 = String.Format("JOB_{0}_Data", inx.threadParams.uid);
                        srvKey.DeleteSubKey(strKey01);
                    }
                }
                else
                {
                    // Only the quit and response events are replaced here; suspend and resume keep
                    // the ones made by the downloadItem constructor.
                    inx.threadParams.hndEventQuitNotify = new AutoResetEvent(false);
                    inx.threadParams.hndEventResponse = new AutoResetEvent(false);
                    inx.threadParams.status = downloadStatus.init;
                    inx.threadParams.dwnObject = inx;
                    //************** Thread Jobs. ***********
                    inx.threadParams.dwnThread = new Thread(new ThreadStart(inx.ProcessThread));
                    inx.threadParams.dwnThread.Start();
                    threadManager.Add(inx.threadParams);
                }
                itmJob.Close();
            }
        }
    }
}
