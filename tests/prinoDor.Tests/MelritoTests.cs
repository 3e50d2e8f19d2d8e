/*
 * Runs Melrito's DownloadManager end to end against real sources: files written into a per-test
 * temporary folder, a loopback HttpListener, and a custom "drop:" WebRequest prefix. xUnit builds
 * a new instance for each test, so the constructor initializes and starts a manager over that
 * folder's tmp and dest subfolders, and Dispose closes it within 15 seconds and deletes the
 * folder. Every job is added with OnCompleted as its callback, which records the reported
 * statusPair, by default marks the job Completed, and signals the done event the tests wait on.
 * Within bounds blocking calls and WaitFor polls for conditions.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Melrito;
using Xunit;

namespace prinoDor.Tests
{
    /// <summary>Drives Melrito's DownloadManager the way 004 does: Initialize, Start, JobAdd, mark the finished job, Close.</summary>
    public class MelritoTests : IDisposable
    {
        /// <summary>
        /// The Guid in "N" format gives each test instance its own folder, so tests running side by
        /// side never share sources, temp files or destinations.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "melrito_" + Guid.NewGuid().ToString("N"));
        readonly DownloadManager dm = new DownloadManager();
        /// <summary>
        /// Set by OnCompleted; a test that expects a second completion calls Reset before adding
        /// the next job.
        /// </summary>
        readonly ManualResetEvent done = new ManualResetEvent(false);
        statusPair finished;
        /// <summary>
        /// When false, OnCompleted leaves the job in the finished state so tests can check how such
        /// a job is still listed, suspended or resumed.
        /// </summary>
        bool markCompleted = true;

        public MelritoTests()
        {
            Directory.CreateDirectory(dir);
            // The refusal test asserts that dest still does not exist after Initialize and Start,
            // so the destination appears only once a download lands in it.
            dm.Initialize(Path.Combine(dir, "tmp"), Path.Combine(dir, "dest"));
            dm.Start();
        }

        public void Dispose()
        {
            // Close runs on a pool task so a shutdown that hangs fails after 15 s instead of
            // blocking the runner; the recursive Delete then removes sources, tmp and dest
            // together.
            Assert.True(Task.Run(() => dm.Close()).Wait(15000));
            Directory.Delete(dir, true);
        }

        void OnCompleted(object sender, DownloadManagerArgs e)
        {
            finished = e.Message;
            // Marking the job Completed is what lets the manager drop it from its list; the first
            // test then polls until Listed() reaches 0.
            if (markCompleted)
                dm.ChangetheDownItemStatusByJobID(e.Message.jobID, downloadStatus.Completed);
            done.Set();
        }

        /// <summary>
        /// Used around JobResume, JobSuspend, JobRemove and Close, whose return could block; the
        /// task fails the test if it has not finished within 15 s.
        /// </summary>
        static T Within<T>(Func<T> call)
        {
            Task<T> t = Task.Run(call);
            Assert.True(t.Wait(15000), "call did not return");
            return t.Result;
        }

        static void WaitFor(Func<bool> cond)
        {
            // Polls up to 300 times at 50 ms, about 15 s, stopping as soon as cond holds; the
            // final Assert evaluates cond once more so a success on the last tick still passes.
            for (int i = 0; i < 300 && !cond(); i++) Thread.Sleep(50);
            Assert.True(cond());
        }

        int Listed()
        {
            ArrayList all = new ArrayList();
            // JobStatusGetAll fills the ArrayList passed by ref with one entry per job it knows.
            Assert.True(dm.JobStatusGetAll(ref all));
            return all.Count;
        }

        /// <summary>Adds a job for <paramref name="url"/> and waits until it waits to retry; returns its id.</summary>
        int AddRetrying(string url, DownLoadItem item = default(DownLoadItem))
        {
            long id = 0;
            // The nulls are the two folder arguments and the file name; other tests show blank
            // values falling back to Initialize's folders and a missing name to the URL's last
            // segment.
            Assert.True(dm.JobAdd(url, item, ref id, null, null, null, OnCompleted));
            downloadStatus status = downloadStatus.none;
            // The status calls take an int id, so the long from JobAdd is cast; the poll gives up
            // after about 15 s if waitRetry is never reached.
            WaitFor(() => dm.JobStatusGetEx((int)id, ref status) && status == downloadStatus.waitRetry);
            return (int)id;
        }

        string Source(int size)
        {
            string path = Path.Combine(dir, "src.bin");
            // Each byte is i truncated to 8 bits, so content repeats every 256 bytes;
            // Source(50000) writes 50000 bytes whose byte 256 is 0 again.
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)i).ToArray());
            return path;
        }

        [Fact]
        public void FileUrlDownloadsIntoDestinationAndIsDroppedWhenMarkedCompleted()
        {
            string src = Source(50000);
            long id = 0;
            DownLoadItem item = new DownLoadItem { AppID = "app1", AppName = "App" };
            Assert.True(dm.JobAdd(new Uri(src).AbsoluteUri, item, ref id, "", null, null, OnCompleted));
            // The first job of a new manager gets id 1.
            Assert.Equal(1, id);
            Assert.True(done.WaitOne(15000));
            Assert.Equal(downloadStatus.finished, finished.status);
            Assert.Equal(100, finished.nPercent);
            Assert.Equal(50000, finished.lengthTotal);
            Assert.Equal("app1", finished.item.AppID);
            // No file name was given, so the destination file takes the source's name, src.bin.
            Assert.Equal(File.ReadAllBytes(src), File.ReadAllBytes(Path.Combine(dir, "dest", "src.bin")));
            // Dropping the job after it is marked Completed is asynchronous, hence the poll rather
            // than a single assert.
            WaitFor(() => Listed() == 0);
        }

        [Fact]
        public void HttpDownloadSuspendsResumesAndCompletes()
        {
            ManualResetEvent gate = new ManualResetEvent(false);
            // Bytes are i*7 truncated to 8 bits, so a chunk written at the wrong offset would not
            // match.
            byte[] body = Enumerable.Range(0, 40000).Select(i => (byte)(i * 7)).ToArray();
            int requests = 0;
            using (HttpListener server = Serve(ctx =>
            {
                Interlocked.Increment(ref requests);
                ctx.Response.ContentLength64 = body.Length;
                // The handler sends 8192 of the 40000 bytes, flushes, then blocks on gate; this
                // keeps the first request mid-transfer so the job is still running when it is
                // suspended.
                ctx.Response.OutputStream.Write(body, 0, 8192);
                ctx.Response.OutputStream.Flush();
                gate.WaitOne(15000);
                ctx.Response.OutputStream.Write(body, 8192, body.Length - 8192);
            }, out string url))
            {
                long id = 0;
                Assert.True(dm.JobAdd(url + "pkg.zip", new DownLoadItem { AppID = "a" }, ref id, null, null, "", OnCompleted));
                int percent = 0;
                // A percentage above 0 proves the first chunk arrived before the suspend.
                WaitFor(() => dm.JobStatusGet((int)id, ref percent) && percent > 0);
                // Opens the gate 500 ms later so the first request's handler can send the rest and
                // finish while the job is suspended.
                Task.Delay(500).ContinueWith(_ => gate.Set());
                Assert.True(dm.JobSuspend((int)id));
                downloadStatus status = downloadStatus.none;
                Assert.True(dm.JobStatusGetEx((int)id, ref status));
                Assert.Equal(downloadStatus.suspended, status);
                // While suspended, no completion may arrive within 300 ms.
                Assert.False(done.WaitOne(300));

                Assert.True(Within(() => dm.JobResume((int)id)));
                Assert.True(done.WaitOne(15000));
                // Resuming makes a second request, so the server counts two in all, and the
                // destination still matches the whole 40000-byte body.
                Assert.Equal(2, requests);
                Assert.Equal(url + "pkg.zip", finished.URL);
                Assert.Equal(body, File.ReadAllBytes(Path.Combine(dir, "dest", "pkg.zip")));
                // Once marked Completed and dropped, the id is no longer known to JobStatusGetEx.
                WaitFor(() => !dm.JobStatusGetEx((int)id, ref status));
            }
        }

        [Fact]
        public void FailingRequestIsRetriedUntilRemoved()
        {
            // Every request gets a 404, so the job keeps returning to waitRetry.
            using (HttpListener server = Serve(ctx => ctx.Response.StatusCode = 404, out string url))
            {
                long id = AddRetrying(url + "missing.bin", new DownLoadItem { AppID = "gone" });
                downloadStatus status = downloadStatus.none;
                // JobRemove also takes an AppID string; after removing by "gone" the id is
                // unknown, removing it again by id returns false, and no completion was signalled.
                Assert.True(Within(() => dm.JobRemove("gone")));
                Assert.False(dm.JobStatusGetEx((int)id, ref status));
                Assert.False(dm.JobRemove((int)id));
                Assert.False(done.WaitOne(0));
            }
        }

        [Theory]
        [InlineData("..\\outside.bin")]
        [InlineData("../outside.bin")]
        [InlineData("sub\\..\\..\\outside.bin")]
        public void JobAddRefusesFileNameOutsideDestination(string name)
        {
            long id = 0;
            // Each name climbs above the destination with "..", in either separator style; JobAdd
            // returns false yet still sets id to 1, lists no job and creates no dest folder.
            Assert.False(dm.JobAdd(new Uri(Source(100)).AbsoluteUri, new DownLoadItem(), ref id, null, null, name, OnCompleted));
            Assert.Equal(1, id);
            Assert.Equal(0, Listed());
            Assert.False(Directory.Exists(Path.Combine(dir, "dest")));
        }

        [Fact]
        public void JobAddFailsBeforeStartAndBlankFoldersFallBackToInitializeFolders()
        {
            DownloadManager notStarted = new DownloadManager();
            notStarted.Initialize(dir, dir);
            long id = 0;
            // A manager that was initialized but never started refuses JobAdd.
            Assert.False(notStarted.JobAdd("file:///x", new DownLoadItem(), ref id, null, null, null, null));

            // Whitespace-only folder arguments fall back to Initialize's folders, and the name "
            // copy.bin " lands as copy.bin, so surrounding spaces are trimmed.
            Assert.True(dm.JobAdd(new Uri(Source(100)).AbsoluteUri, new DownLoadItem(), ref id, "  ", " ", " copy.bin ", OnCompleted));
            Assert.True(done.WaitOne(15000));
            Assert.True(File.Exists(Path.Combine(dir, "dest", "copy.bin")));
        }

        [Fact]
        public void ShortResponseEndsJobWithoutEventAndUnmarkedFinishedJobStaysListed()
        {
            long id = 0;
            Assert.True(dm.JobAdd(new Uri(Source(5)).AbsoluteUri, new DownLoadItem(), ref id, null, null, "short.bin", OnCompleted));
            downloadStatus status = downloadStatus.none;
            // A 5-byte source leads to status webFileNotExist and no file in dest.
            WaitFor(() => dm.JobStatusGetEx((int)id, ref status) && status == downloadStatus.webFileNotExist);
            Assert.False(File.Exists(Path.Combine(dir, "dest", "short.bin")));
            // The temp file is named urdrv_tmp_ plus the job id; an exclusive open succeeds only
            // once the manager has released its handle on it.
            string tmp = Path.Combine(dir, "tmp", "urdrv_tmp_" + id);
            WaitFor(() => { try { new FileStream(tmp, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose(); return true; } catch (IOException) { return false; } });

            markCompleted = false;
            Assert.True(dm.JobAdd(new Uri(Source(100)).AbsoluteUri, new DownLoadItem(), ref id, null, null, null, OnCompleted));
            Assert.True(done.WaitOne(15000));
            // Gives any removal time to happen; the finished, unmarked job is still reported, and
            // both jobs stay listed, so the count is 2.
            Thread.Sleep(200);
            Assert.True(dm.JobStatusGetEx((int)id, ref status));
            Assert.Equal(downloadStatus.finished, status);
            Assert.Equal(2, Listed());
        }

        [Fact]
        public void AccessErrorAndDroppedReadAreRetried()
        {
            // RegisterPrefix maps every "drop:" URL in the process to the DropOnce factory.
            WebRequest.RegisterPrefix("drop:", new DropOnce());
            string blocker = Path.Combine(dir, "tmp", "urdrv_tmp_1");
            // A directory at the first job's temp-file path makes that file unusable, so the job
            // goes to waitRetry; deleting it lets the retry go on, and the test expects exactly
            // two responses in all.
            Directory.CreateDirectory(blocker);
            long id = AddRetrying("drop://host/drop.bin");
            Directory.Delete(blocker);
            Assert.True(done.WaitOne(15000));
            Assert.Equal(2, DropOnce.Requests);
            Assert.Equal(DropOnce.Body, File.ReadAllBytes(Path.Combine(dir, "dest", "drop.bin")));
        }

        [Fact]
        public void MalformedUrlIsRetriedUntilRemoved()
        {
            // A URL with no scheme cannot be fetched, so the job retries until it is removed by
            // id.
            long id = AddRetrying("example.com/a.bin");
            Assert.True(Within(() => dm.JobRemove((int)id)));
        }

        [Fact]
        public void CloseThenStartReloadsSavedJobAndKeepsCountingIds()
        {
            string src = Path.Combine(dir, "late.bin");
            // late.bin does not exist yet, so the file URL fails and the job waits to retry.
            long id = AddRetrying(new Uri(src).AbsoluteUri);
            // Close empties the listed jobs; Start reloads the saved one, which finishes once the
            // file appears, and the next JobAdd gets id 2, so the counter goes on from the
            // reloaded job.
            Assert.True(Within(() => dm.Close()));
            Assert.Equal(0, Listed());

            Assert.True(dm.Start());
            Assert.Equal(1, Listed());
            File.WriteAllBytes(src, new byte[100]);
            WaitFor(() => File.Exists(Path.Combine(dir, "dest", "late.bin")));
            Assert.True(dm.JobAdd(new Uri(Source(100)).AbsoluteUri, new DownLoadItem(), ref id, null, null, null, OnCompleted));
            Assert.Equal(2, id);
        }

        [Fact]
        public void SuspendAnswersWhileWaitingToRetryAndEndedJobIsNeitherSuspendedNorResumed()
        {
            string src = Path.Combine(dir, "late.bin");
            long id = AddRetrying(new Uri(src).AbsoluteUri);
            downloadStatus status = downloadStatus.none;
            // JobSuspend answers within 15 s even though the job is between attempts, and the
            // status then reads suspended.
            Assert.True(Within(() => dm.JobSuspend((int)id)));
            Assert.True(dm.JobStatusGetEx((int)id, ref status));
            Assert.Equal(downloadStatus.suspended, status);
            File.WriteAllBytes(src, new byte[100]);
            Assert.True(Within(() => dm.JobResume((int)id)));
            Assert.True(done.WaitOne(15000));

            markCompleted = false;
            done.Reset();
            Assert.True(dm.JobAdd(new Uri(Source(100)).AbsoluteUri, new DownLoadItem(), ref id, null, null, null, OnCompleted));
            Assert.True(done.WaitOne(15000));
            // The unmarked second job has finished, so JobSuspend and JobResume on it both return
            // false.
            Assert.False(Within(() => dm.JobSuspend((int)id)));
            Assert.False(Within(() => dm.JobResume((int)id)));
        }

        /// <summary>"drop:" URLs: the first response breaks off with an IOException after 8192 bytes, as .NET Framework
        /// reports a dropped connection; later ones give the whole body.</summary>
        class DropOnce : WebRequest, IWebRequestCreate
        {
            public static readonly byte[] Body = Enumerable.Range(0, 20000).Select(i => (byte)(i * 3)).ToArray();
            public static int Requests;

            /// <summary>
            /// Returns the same instance for every URI, so all "drop:" requests share the static
            /// counter.
            /// </summary>
            public WebRequest Create(Uri uri) { return this; }

            /// <summary>
            /// Interlocked makes the first call, and only that one, get a reply that drops.
            /// </summary>
            public override WebResponse GetResponse() { return new Reply(Interlocked.Increment(ref Requests) == 1); }

            class Reply : WebResponse
            {
                readonly bool drop;
                public Reply(bool drop) { this.drop = drop; }
                /// <summary>
                /// Reports the full 20000 bytes even for the dropping reply.
                /// </summary>
                public override long ContentLength { get { return Body.Length; } }
                public override Stream GetResponseStream() { return new Dropping(drop); }
            }

            class Dropping : MemoryStream
            {
                readonly bool drop;
                public Dropping(bool drop) : base(Body) { this.drop = drop; }
                public override int Read(byte[] buffer, int offset, int count)
                {
                    // Position is checked before reading, so a read starting at 8000 with count
                    // 4096 still returns 4096 bytes and the next read, at 12096, throws.
                    if (drop && Position >= 8192) throw new IOException("Connection reset by peer");
                    return base.Read(buffer, offset, count);
                }
            }
        }

        /// <summary>
        /// Binding a TcpListener to port 0 and stopping it yields a free loopback port for
        /// HttpListener; a background thread accepts requests until the listener stops and
        /// GetContext throws, ending the loop.
        /// </summary>
        static HttpListener Serve(Action<HttpListenerContext> handle, out string url)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            url = "http://127.0.0.1:" + port + "/";
            HttpListener server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            new Thread(() =>
            {
                try
                {
                    while (server.IsListening)
                    {
                        HttpListenerContext ctx = server.GetContext();
                        // Each request runs on its own pool thread, so a handler blocked on a gate
                        // does not stop later requests, and handle's exceptions are swallowed
                        // before the response is closed.
                        ThreadPool.QueueUserWorkItem(_ => { try { handle(ctx); ctx.Response.Close(); } catch { } });
                    }
                }
                catch { }
            }) { IsBackground = true }.Start();
            return server;
        }
    }
}
