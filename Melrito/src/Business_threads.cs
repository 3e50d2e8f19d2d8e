/*
 * Runs one download job on its own thread and holds the state that job shares with the manager.
 * The manager and the worker both write a downloadItem without locks. The manager signals quit,
 * suspend and resume through auto-reset events and then blocks on hndEventResponse, which the
 * worker sets after acting on the signal. ProcessThread streams the URL into a temp file, retries
 * after web and file errors, moves the finished file into the destination folder and raises the
 * completion event with a statusPair snapshot. Every attempt starts again from byte zero.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Net;
using System.IO;

namespace Melrito
{
    public class downloadItem
    {
        /// <summary>
        /// The manager's job list, which the worker scans after finishing so it can remove its own
        /// entry.
        /// </summary>
        public ArrayList parent;
        /// <summary>
        /// Milliseconds to wait before retrying after a failed attempt.
        /// </summary>
        public Int32 periodForRetry;
        public Int32 periodForFileMove;
        public string strURL;
        public downloadStatus status;
        /// <summary>
        /// The manager sets this event to stop the job, and the worker answers through
        /// hndEventResponse. When its thread ends, the worker closes all four events and sets them
        /// to null, so a null handle means the worker is gone.
        /// </summary>
        public AutoResetEvent hndEventQuitNotify;
        public AutoResetEvent hndEventSuspendNotify;
        public AutoResetEvent hndEventResumeNotify;
        /// <summary>
        /// The worker sets this after handling quit, suspend or resume, which releases a manager
        /// thread blocked in WaitOne.
        /// </summary>
        public AutoResetEvent hndEventResponse;
        public Int64 uid;
        public Int32 nPercent;
        public DownloadProcess dwnObject;
        public Thread dwnThread;
        public string TempFolder;
        public string DestinationFolder;
        public string errMsg;
        public string strAppID;
        public string strFileName;
        public Int64 objectLength;
        public Int64 progressPosition;
        /// <summary>
        /// Estimated seconds left, -1 until the first estimate; it is kept as a double and
        /// truncated to int when reported.
        /// </summary>
        public double ETA;
        /// <summary>
        /// Bytes requested per Read; the manager replaces this default with its own buffer size
        /// when it creates a job.
        /// </summary>
        public Int32 iBufferSize;

        public EventHandler<DownloadManagerArgs> RaiseDownloadManagerEvent;

        public DownLoadItem CurrentAppItem;

        public downloadItem()
        {
            parent = null;
            periodForRetry = 2500;
            periodForFileMove = 2500;
            strAppID = "";
            strURL = "";
            errMsg = "";
            TempFolder = "";
            DestinationFolder = "";
            strFileName = "";
            status = downloadStatus.none;
            hndEventQuitNotify = new AutoResetEvent(false);
            hndEventSuspendNotify = new AutoResetEvent(false);
            hndEventResumeNotify = new AutoResetEvent(false);
            hndEventResponse = new AutoResetEvent(false);
            uid = objectLength = progressPosition = 0;
            nPercent = 0;
            dwnObject = null;
            dwnThread = null;
            ETA = -1;
            iBufferSize = 4096;
            RaiseDownloadManagerEvent = null;
            CurrentAppItem = new DownLoadItem();
            
        }
    }

    public class DownloadManagerArgs : EventArgs
    {
        private statusPair message;

        public DownloadManagerArgs()
        {
            message = new statusPair();
        }

        public statusPair Message
        {
            set { message = value; }
            get { return message; }
        }
    }

    public class DownloadProcess
    {
        public downloadItem threadParams;

        public event EventHandler<DownloadManagerArgs> RaiseDownloadManagerEvent;

        /// <summary>
        /// Copies the current job fields into the supplied args just before the call, so
        /// subscribers see the state at that moment. Nothing is copied when no handler is attached.
        /// </summary>
        protected virtual void OnRaiseDownloadManagerEvent(DownloadManagerArgs e)
        {
            EventHandler<DownloadManagerArgs> handler = RaiseDownloadManagerEvent;
            if (handler != null)
            {
                e.Message.AppID = threadParams.strAppID;
                e.Message.jobID = threadParams.uid;
                e.Message.nPercent = threadParams.nPercent;
                e.Message.status = threadParams.status;
                e.Message.errMsg = threadParams.errMsg;
                e.Message.URL = threadParams.strURL;
                e.Message.lengthCurrent = threadParams.progressPosition;
                e.Message.lengthTotal = threadParams.objectLength;
                e.Message.ETA = (int)threadParams.ETA;
                e.Message.item = threadParams.CurrentAppItem;
                handler(this, e);
            }
        }

        /// <summary>
        /// Thread body for one job. The outer loop runs once per attempt: it polls resume and quit
        /// without blocking, downloads when the status is init, downloading or waitRetry, and then
        /// picks a retry, an exit or another pass from the resulting status. It ends after the file
        /// has been moved, or after a stop, a failed move or a missing web file.
        /// </summary>
        public void ProcessThread()
        {
            try
            {
                Int32 readLen = 0;
                Int32 dwSpan = 0;
                string strClientFile;
                string strTmpFile;
                bool bSignaled;
                bool bGetWebResponse = false;
                Byte[] downBuffer = new Byte[threadParams.iBufferSize];
                DateTime timeLag;
                Int64 timeSpan = 0;
                Int64 timeStart, timeEnd;
                FileStream stmFile = null;
                BinaryWriter writerFile = null;
                WebRequest objRequest = null;
                WebResponse objResponse = null;
                Stream stm = null;
                double speed;
                threadParams.status = downloadStatus.init;

                // Takes the handler that the manager attached to the item; a null field leaves no
                // subscriber.
                this.RaiseDownloadManagerEvent = threadParams.RaiseDownloadManagerEvent;

                // make fixed path-file.
                strClientFile = String.Format("{0}\\{1}", threadParams.DestinationFolder, threadParams.strFileName);
                // The temp name depends only on the job id. JobAdd and fLoadJobList build the same
                // path, so all three must change together.
                strTmpFile = String.Format("{0}\\urdrv_tmp_{1}", threadParams.TempFolder, threadParams.uid);

                do
                {
                    // Resume Event.
                    bSignaled = threadParams.hndEventResumeNotify.WaitOne(0, false);
                    // A resume sets the status to downloading, so the check below runs a new
                    // download from zero on this same pass.
                    if (bSignaled)
                    {
                        threadParams.status = downloadStatus.downloading;
                        threadParams.hndEventResponse.Set();
                    }
                    // Suspend Event. A job that is not reading (not started, waiting to retry or
                    // already suspended) answers here.
                    bSignaled = threadParams.hndEventSuspendNotify.WaitOne(0, false);
                    if (bSignaled)
                    {
                        threadParams.status = downloadStatus.suspended;
                        threadParams.hndEventResponse.Set();
                    }
                    // Stop Event.
                    bSignaled = threadParams.hndEventQuitNotify.WaitOne(0, false);
                    if (bSignaled)
                    {
                        threadParams.status = downloadStatus.errUserForceStop;
                        threadParams.hndEventResponse.Set();
                    }

                    // Any other status skips the download. While the job is suspended, the outer
                    // loop therefore keeps polling resume, suspend and quit without pausing.
                    if ((threadParams.status == downloadStatus.downloading) ||
                       (threadParams.status == downloadStatus.waitRetry) ||
                       (threadParams.status == downloadStatus.init))
                    {
                        try
                        {
                            bGetWebResponse = false;
                            //*************** File part *********************
                            if (File.Exists(strTmpFile))
                                File.Delete(strTmpFile);
                            // The temp file is recreated on every attempt, so progress always
                            // restarts at zero and any restored position is discarded.
                            threadParams.progressPosition = 0;
                            stmFile = new FileStream(strTmpFile, FileMode.CreateNew);
                            writerFile = new BinaryWriter(stmFile);
                            //*************** Web part *********************
                            threadParams.status = downloadStatus.waitForResponse;
                            objRequest = WebRequest.Create(threadParams.strURL);
                            objResponse = objRequest.GetResponse();
                            threadParams.objectLength = objResponse.ContentLength;
                            // ContentLength is -1 when the server sends none, so an unknown length
                            // also ends here. This break leaves the outer loop, so the job ends
                            // with no retry and no completion event.
                            if (threadParams.objectLength < 10)
                            {
                                threadParams.status = downloadStatus.webFileNotExist;
                                writerFile.Close(); objResponse.Close();
                                break;
                            }
                            stm = objResponse.GetResponseStream();
                            // Records that the response arrived, so a later WebException is
                            // reported as a download error rather than a request error.
                            bGetWebResponse = true;

                            threadParams.status = downloadStatus.downloading;

                            do
                            {
                                timeLag = System.DateTime.Now;
                                timeStart = timeLag.Ticks;
                                // Read may return fewer bytes than asked for; a result of 0 means
                                // the stream has ended.
                                readLen = stm.Read(downBuffer, 0, threadParams.iBufferSize);
                                writerFile.Write(downBuffer, 0, readLen);
                                threadParams.progressPosition += readLen;
                                // For example, 2048 of 8192 bytes gives 25. The product is taken
                                // in Int64, so it does not overflow for large files.
                                threadParams.nPercent = (Int32)((threadParams.progressPosition * 100) / threadParams.objectLength);
                                
                                timeLag = System.DateTime.Now;
                                timeEnd = timeLag.Ticks;
                                // Only the time spent in Read and Write is counted, measured in
                                // 100-nanosecond ticks.
                                timeSpan += timeEnd - timeStart;
                                dwSpan += readLen;
                                // Recomputes the estimate once at least five buffers' worth of
                                // bytes have been read since the last estimate.
                                if (dwSpan >= (threadParams.iBufferSize * 5))
                                {
                                    // Ticks per byte, times the remaining bytes, divided by ten
                                    // million ticks per second, gives seconds left. For example,
                                    // 20480 bytes read in 2,000,000 ticks is 97.66 ticks per byte.
                                    // With 1,000,000 bytes left that is 9.77 s, and averaging with
                                    // the starting -1 gives an ETA of about 4.38 s.
                                    speed = (((double)timeSpan) /  dwSpan);
                                    speed *= ((threadParams.objectLength - threadParams.progressPosition) / (double)TimeSpan.TicksPerSecond);
                                    threadParams.ETA = (threadParams.ETA + speed ) / 2;
                                    dwSpan = 0;
                                    timeSpan = 0;
                                }

                                // End of stream counts as complete only when the bytes received
                                // equal ContentLength. Fewer bytes mean the connection dropped,
                                // and the job is retried.
                                if (readLen == 0)
                                {
                                    if (threadParams.progressPosition == threadParams.objectLength)
                                    {
                                        threadParams.status = downloadStatus.completed;
                                    }
                                    else
                                    {
                                        threadParams.status = downloadStatus.connectionBroken;
                                    }
                                    break;
                                }
                                // Stop Event.
                                bSignaled = threadParams.hndEventQuitNotify.WaitOne(0, false);
                                // Quit and suspend are only seen between chunks, so a Read that
                                // blocks delays them until it returns.
                                if (bSignaled)
                                {
                                    threadParams.status = downloadStatus.errUserForceStop;
                                    threadParams.hndEventResponse.Set();
                                    break;
                                }
                                // Suspend Event.
                                bSignaled = threadParams.hndEventSuspendNotify.WaitOne(0, false);
                                if (bSignaled)
                                {
                                    // Leaving the read loop as suspended keeps the partial temp
                                    // file, but a later resume deletes it and starts over.
                                    threadParams.status = downloadStatus.suspended;
                                    threadParams.hndEventResponse.Set();
                                    break;
                                }
                            } while (true);
                        }
                        catch (UnauthorizedAccessException ex)
                        {
                            // Each exception type maps to its own status, and all the file and web
                            // errors below are retried. Other exception types reach the outermost
                            // catch. That catch ends the thread without setting hndEventResponse or
                            // closing the events.
                            threadParams.status = downloadStatus.errFileOpAccess;
                            threadParams.errMsg = string.Format("Error occured during file process. Msg = {0} !", ex.Message);
                        }
                        catch (DriveNotFoundException ex)
                        {
                            threadParams.status = downloadStatus.errFileOpDrive;
                            threadParams.errMsg = string.Format("Error occured during file process. Msg = {0} !", ex.Message);
                        }
                        catch (DirectoryNotFoundException ex)
                        {
                            threadParams.status = downloadStatus.errFileOpDirectory;
                            threadParams.errMsg = string.Format("Error occured during file process. Msg = {0} !", ex.Message);
                        }
                        catch (WebException ex)
                        {
                            if(bGetWebResponse)
                            {
                                threadParams.status = downloadStatus.errWebOpDownload;
                            }
                            else
                            {
                                threadParams.status = downloadStatus.errWebOpRequest;
                            }
                            threadParams.errMsg = string.Format("Error occured during web process. Msg = {0} !", ex.Message);
                        }
                        catch (EndOfStreamException ex)
                        {
                            threadParams.status = downloadStatus.errWebOpDownload;
                            threadParams.errMsg = string.Format("Error occured during web process. Msg = {0} !", ex.Message);
                        }
                        catch (IOException ex)
                        {
                            // A connection dropped during Read, or an I/O error from the file calls.
                            if (bGetWebResponse)
                            {
                                threadParams.status = downloadStatus.errWebOpDownload;
                            }
                            else
                            {
                                threadParams.status = downloadStatus.errFileOpAccess;
                            }
                            threadParams.errMsg = string.Format("Error occured during file or web process. Msg = {0} !", ex.Message);
                        }
                        catch (Exception ex) when (ex is UriFormatException || ex is NotSupportedException)
                        {
                            // WebRequest.Create refuses a malformed URL or an unknown scheme.
                            threadParams.status = downloadStatus.errWebOpRequest;
                            threadParams.errMsg = string.Format("Error occured during web process. Msg = {0} !", ex.Message);
                        }

                        // The writer and the file stream must be closed before the temp file can
                        // be moved. These lines run after both success and a caught failure.
                        if (writerFile != null) 
                            writerFile.Close();
                        if (stmFile != null) 
                            stmFile.Close();
                        if (stm != null) 
                            stm.Close();
                        if (objResponse != null) 
                            objResponse.Close();
                        //
                        if (threadParams.status == downloadStatus.completed)
                        {
                            // An existing destination file is replaced. Setting fileIsMoving
                            // before the move ends the outer loop, unless the move throws and sets
                            // errMoveFileFail.
                            try
                            {
                                if (File.Exists(strClientFile))
                                    File.Delete(strClientFile);
                                //*************** File part *********************
                                threadParams.status = downloadStatus.fileIsMoving;
                                File.Move(strTmpFile, strClientFile);
                            }
                            catch (Exception ex)
                            {
                                threadParams.status = downloadStatus.errMoveFileFail;
                                threadParams.errMsg = string.Format("Error occured during move the completed file. Msg = {0} !", ex.Message);
                            }
                        }
                    }

                    // These failures wait periodForRetry milliseconds (2500 by default), then
                    // start again from the top with status waitRetry.
                    if ((threadParams.status == downloadStatus.connectionBroken) ||
                       (threadParams.status == downloadStatus.errWebOpDownload) ||
                       (threadParams.status == downloadStatus.errWebOpRequest) ||
                       (threadParams.status == downloadStatus.errFileOpAccess) ||
                       (threadParams.status == downloadStatus.errFileOpDrive) ||
                       (threadParams.status == downloadStatus.errFileOpDirectory) ||
                       (threadParams.status == downloadStatus.errFileOpDirectory)
                       )
                    {
                        threadParams.status = downloadStatus.waitRetry;
                        // Sleep(0) gives up the rest of the time slice before the longer wait.
                        Thread.Sleep(0);
                        Thread.Sleep(threadParams.periodForRetry);
                    }
                    // A user stop or a failed move ends the job after a 2.5 s pause, and that
                    // pause comes before the events are closed below.
                    if ((threadParams.status == downloadStatus.errUserForceStop) ||
                       (threadParams.status == downloadStatus.errMoveFileFail)
                       )
                    {
                        Thread.Sleep(0);
                        Thread.Sleep(2500);
                        break;
                    }
                } while (threadParams.status != downloadStatus.fileIsMoving);
                // Leaving the loop through its condition means the move succeeded, so finished
                // always means the file is in place.
                if (threadParams.status == downloadStatus.fileIsMoving)
                    threadParams.status = downloadStatus.finished;

                //********** END THREAD PART ********
                try
                {
                    // Setting the events to null tells the manager methods that test for null that
                    // the worker has ended.
                    threadParams.hndEventQuitNotify.Close();
                    threadParams.hndEventQuitNotify = null;
                    threadParams.hndEventResponse.Close();
                    threadParams.hndEventResponse = null;
                    threadParams.hndEventResumeNotify.Close();
                    threadParams.hndEventResumeNotify = null;
                    threadParams.hndEventSuspendNotify.Close();
                    threadParams.hndEventSuspendNotify = null;
                    // Only a moved file reaches this point as finished, so stopped, failed-move
                    // and missing-file jobs end without raising the event.
                    if (threadParams.status == downloadStatus.finished)
                    {
                        OnRaiseDownloadManagerEvent(new DownloadManagerArgs());
                        try
                        {
                            // This check runs after the handler call on the same thread. The entry
                            // is removed only if a handler, or another thread through
                            // ChangetheDownItemStatusByJobID or ByAppID, has set the status to
                            // extractFinished; otherwise the finished job stays listed. Remove is
                            // followed at once by break, so the foreach never continues over the
                            // changed list.
                            foreach (downloadItem trcd in threadParams.parent)
                            {
                                if (trcd.uid == threadParams.uid)
                                {
                                    if (threadParams.status == downloadStatus.extractFinished)
                                    {
                                        threadParams.parent.Remove(trcd);
                                    }
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            string.Format("Error occured during remove the completed job. Msg = {0} !",ex.Message);
                        }
                    }
                }
                catch
                {
                }
            }
            catch
            {
            }
        }
    }
}
