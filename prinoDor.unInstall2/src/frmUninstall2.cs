/*
 * Reads one command-line argument that holds a drive root and three message texts, then starts two
 * timers. The one-shot trigger timer runs UninstallAsync through a delegate's BeginInvoke, so the
 * removal happens on a pool thread while the UI thread animates the bar. The removal kills
 * processes by name, waits, then deletes a folder and three root files, and it swallows each
 * error; a failed folder deletion or an early error marks the run as failed. CallBack sets shared
 * flags that the progress timer polls. When they are set, the timer shows the success or failure
 * text in a modal dialog and closes the form, and closing exits the application.
 */
namespace prinoDor.unInstall2
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Runtime.Remoting.Messaging;
    using System.Threading;
    using System.Windows.Forms;

    public class frmUninstall2 : Form
    {
        /// <summary>
        /// Message texts filled from the command line in frmUninstall2_Load; showFinalStatus shows
        /// strSucess or strFailed.
        /// </summary>
        private string strOK = string.Empty;
        private string strSucess = string.Empty;
        private string strFailed = string.Empty;
        private string sDriveRoot;
        /// <summary>
        /// Set only by CallBack after EndInvoke returns, unless UninstallAsync set bUninstallFailed,
        /// while bReady2Exit is also set on failure paths; the progress timer ends the run on
        /// bReady2Exit and picks the message by bUninstallComplete.
        /// </summary>
        private bool bUninstallComplete;
        private bool bUninstallFailed;
        private bool bReady2Exit;
        private IContainer components;
        private ProgressBar progressBar1;
        private System.Windows.Forms.Timer tmrProgressBar;
        private System.Windows.Forms.Timer tmrTrigger;

        public frmUninstall2()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs on the pool thread when UninstallAsync returns; EndInvoke completes the
        /// asynchronous call and would rethrow an exception escaping it.
        /// </summary>
        private void CallBack(IAsyncResult ar)
        {
            UninstallDelegate asyncDelegate = (UninstallDelegate) ((AsyncResult) ar).AsyncDelegate;
            asyncDelegate.EndInvoke(ar);
            this.bUninstallComplete = !this.bUninstallFailed;
            this.bReady2Exit = true;
        }

        /// <summary>
        /// The read-only attribute is cleared first because File.Delete fails on read-only files;
        /// returns false when the file is absent, while other errors reach the caller.
        /// </summary>
        private bool deleteFile(string sFile)
        {
            if (File.Exists(sFile))
            {
                FileInfo info = new FileInfo(sFile);
                if (info.Exists)
                {
                    if ((info.Attributes & FileAttributes.ReadOnly) != 0)
                    {
                        info.Attributes = FileAttributes.Normal;
                    }
                    File.Delete(sFile);
                    return true;
                }
            }
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (null != this.components))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void frmUninstall2_FormClosed(object sender, FormClosedEventArgs e)
        {
            Application.Exit();
        }

        private void frmUninstall2_Load(object sender, EventArgs e)
        {
            try
            {
                string[] commandLineArgs = Environment.GetCommandLineArgs();
                // GetCommandLineArgs puts the executable path at index 0, so exactly one user
                // argument is required.
                if (commandLineArgs.Length == 2)
                {
                    // '#' stands for a space and '*' separates four fields; "E:*OK*Done#!*Failed"
                    // gives root "E:", success text "Done !" and failure text "Failed". With fewer
                    // fields the indexing throws, and the catch shows the usage and closes.
                    string sParameter = commandLineArgs[1].Replace("#", " ");
                    this.sDriveRoot = sParameter.Split(new char[] { '*' })[0];
                    this.strOK = sParameter.Split(new char[] { '*' })[1];
                    this.strSucess = sParameter.Split(new char[] { '*' })[2];
                    this.strFailed = sParameter.Split(new char[] { '*' })[3];
                    // The trigger starts the work after its interval while the progress timer
                    // animates and polls for completion.
                    this.tmrTrigger.Enabled = true;
                    this.tmrProgressBar.Enabled = true;
                }
                else
                {
                    this.showResult("Invalid parameter!" + Environment.NewLine + "Usage: unInstall2 <root path>");
                    base.Close();
                }
            }
            catch
            {
                this.showResult("Invalid parameter!" + Environment.NewLine + "Usage: unInstall2 <root path>");
                base.Close();
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmUninstall2));
            this.progressBar1 = new ProgressBar();
            this.tmrProgressBar = new System.Windows.Forms.Timer(this.components);
            this.tmrTrigger = new System.Windows.Forms.Timer(this.components);
            base.SuspendLayout();
            this.progressBar1.Location = new Point(13, 10);
            this.progressBar1.Margin = new Padding(3, 4, 3, 4);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(375, 19);
            this.progressBar1.Step = 1;
            this.progressBar1.TabIndex = 0;
            this.tmrProgressBar.Interval = 200;
            this.tmrProgressBar.Tick += new EventHandler(this.tmrProgressBar_Tick);
            this.tmrTrigger.Interval = 1000;
            this.tmrTrigger.Tick += new EventHandler(this.tmrTrigger_Tick);
            base.AutoScaleDimensions = new SizeF(6f, 14f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.AutoValidate = AutoValidate.Disable;
            base.ClientSize = new Size(400, 42);
            base.Controls.Add(this.progressBar1);
            base.Font = new Font("Arial", 8.25f);
            base.FormBorderStyle = FormBorderStyle.None;
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.Margin = new Padding(3, 4, 3, 4);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "frmUninstall2";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "unInstalling prinoDor";
            base.Load += new EventHandler(this.frmUninstall2_Load);
            base.FormClosed += new FormClosedEventHandler(this.frmUninstall2_FormClosed);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Names are compared after ToUpper, so case is ignored; a process whose name cannot be read
        /// (it has ended) is skipped; if Kill throws for one match, the later matches are still
        /// tried.
        /// </summary>
        private void Kill(string sApp)
        {
            string sAppUpper = sApp.ToUpper();
            Process[] processes = Process.GetProcesses();
            foreach (Process process in processes)
            {
                string name; try { name = process.ProcessName; } catch { continue; }
                if (name.ToUpper() == sAppUpper)
                {
                    try
                    {
                        process.Kill();
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the attribute and deletes only read-only files, leaves other files, and recurses
        /// into every subdirectory; any error ends the whole walk silently.
        /// </summary>
        public void SetFileAttribute(string sFolder)
        {
            try
            {
                DirectoryInfo info = new DirectoryInfo(sFolder);
                if (info.Exists)
                {
                    foreach (FileInfo file in info.GetFiles())
                    {
                        if ((file.Attributes & FileAttributes.ReadOnly) != 0)
                        {
                            file.Attributes = FileAttributes.Normal;
                            file.Delete();
                        }
                    }
                    foreach (DirectoryInfo subFolder in info.GetDirectories())
                    {
                        this.SetFileAttribute(subFolder.FullName);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reached from the progress timer once bReady2Exit is set; on success the bar is filled
        /// and the UI thread sleeps 1000 ms before hiding. Close raises FormClosed, which calls
        /// Application.Exit.
        /// </summary>
        private void showFinalStatus()
        {
            this.stopTimer();
            if (this.bUninstallComplete)
            {
                this.progressBar1.Value = this.progressBar1.Maximum;
                Thread.Sleep(1000);
                this.Hide();
                this.showResult(this.strSucess);
            }
            else
            {
                this.showResult(this.strFailed);
            }
            base.Close();
        }

        /// <summary>
        /// ShowDialog runs its own message loop, so the progress timer is stopped first to keep its
        /// ticks from re-entering.
        /// </summary>
        private void showResult(string sMsg)
        {
            this.stopTimer();
            frmSysQuestion question = new frmSysQuestion {
                MSGContent = sMsg,
                StartPosition = FormStartPosition.CenterParent,
                TopLevel = true
            };
            question.ShowDialog();
        }

        private void stopTimer()
        {
            if (this.tmrProgressBar.Enabled)
            {
                this.tmrProgressBar.Stop();
                this.tmrProgressBar.Enabled = false;
            }
        }

        /// <summary>
        /// Each tick either ends the run or advances the bar by one, holding at 95 until the work
        /// finishes; past 50 the interval grows with the value, so at 51 it becomes 510 ms and at
        /// 95 it is 950 ms.
        /// </summary>
        private void tmrProgressBar_Tick(object sender, EventArgs e)
        {
            if (this.bReady2Exit)
            {
                this.showFinalStatus();
            }
            else
            {
                if (this.progressBar1.Value < 95)
                {
                    this.progressBar1.Value += 1;
                }
                if (this.progressBar1.Value > 50)
                {
                    this.tmrProgressBar.Interval = this.progressBar1.Value * 10;
                }
            }
        }

        private void tmrTrigger_Tick(object sender, EventArgs e)
        {
            // Stopped on its first tick so the removal starts once, 1000 ms after load.
            this.tmrTrigger.Stop();
            this.tmrTrigger.Enabled = false;
            try
            {
                UninstallDelegate method = new UninstallDelegate(this.UninstallAsync);
                method.BeginInvoke(new AsyncCallback(this.CallBack), null);
            }
            catch
            {
                // If BeginInvoke throws, only bReady2Exit is set, so showFinalStatus shows the
                // failure text.
                this.bReady2Exit = true;
            }
        }

        private void UninstallAsync()
        {
            try
            {
                // Processes are ended and given 1000 ms before deleting, so their files are no
                // longer held open.
                this.Kill("prinoDor");
                this.Kill("unInstaller");
                Thread.Sleep(1000);
                string path = this.sDriveRoot + @"\prinoDor";
                try
                {
                    Directory.Delete(path, true);
                }
                catch
                {
                    // Retried after SetFileAttribute has removed read-only files that can make the
                    // recursive delete fail.
                    try
                    {
                        this.SetFileAttribute(path);
                        Directory.Delete(path, true);
                    }
                    catch
                    {
                        this.bUninstallFailed = true;
                    }
                }
                // Each deletion has its own catch so one failure does not stop the rest; errors
                // caught here leave CallBack free to report completion.
                try
                {
                    this.deleteFile(this.sDriveRoot + @"\autorun.inf");
                }
                catch
                {
                }
                try
                {
                    this.deleteFile(this.sDriveRoot + @"\prinoDor.exe");
                }
                catch
                {
                }
                try
                {
                    this.deleteFile(this.sDriveRoot + @"\unInstaller.exe");
                }
                catch
                {
                }
            }
            catch
            {
                this.bUninstallFailed = true;
                this.bReady2Exit = true;
            }
        }

        /// <summary>
        /// Parameterless delegate whose BeginInvoke and EndInvoke pair runs UninstallAsync
        /// asynchronously.
        /// </summary>
        private delegate void UninstallDelegate();
    }
}
