/*
 * Checks what unInstall2.exe leaves of a temporary root folder. Each test lays out files under a
 * fresh root and runs the uninstaller through the compiled host under mono. The root and the
 * dialog texts go in as one argument, and the test compares the printed text and what is left. The
 * host is compiled lazily into the uninstaller's folder the first time Run needs it, and Dispose
 * deletes the root.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Microsoft.CSharp;
using Xunit;

namespace prinoDor.Tests
{
    /// <summary>
    /// Runs unInstall2.exe's own Program.Main in a child process whose only argument is the uninstaller's
    /// argument. The child is a small host (compiled once here) that answers the message dialog by
    /// clicking its OK button and prints the text it showed. The uninstaller kills processes named
    /// prinoDor and unInstaller only, so neither the test host nor the child is touched.
    /// </summary>
    public class UninstallTests : IDisposable
    {
        /// <summary>
        /// Every 100 ms the timer looks for a visible frmSysQuestion, writes its MSGContent to
        /// standard output and clicks each Button on it. The "" pairs are quotes inside this
        /// verbatim string.
        /// </summary>
        const string HostSource = @"
using System; using System.Reflection; using System.Windows.Forms;
static class UninstallHost {
    [STAThread] static void Main() {
        Timer t = new Timer { Interval = 100 };
        t.Tick += delegate {
            foreach (Form f in Application.OpenForms)
                if (f.GetType().Name == ""frmSysQuestion"" && f.Visible) {
                    Console.WriteLine(f.GetType().GetProperty(""MSGContent"").GetValue(f, null));
                    foreach (Control c in f.Controls) if (c is Button) ((Button)c).PerformClick();
                    return;
                }
        };
        t.Start();
        Assembly.LoadFrom(Environment.GetEnvironmentVariable(""UNINSTALL2_EXE"")).EntryPoint.Invoke(null, null);
    }
}";
        /// <summary>
        /// The uninstaller's assembly path, passed to the host through UNINSTALL2_EXE.
        /// </summary>
        static readonly string exe = typeof(global::prinoDor.unInstall2.frmUninstall2).Assembly.Location;
        /// <summary>
        /// Static and lazy, so the host is compiled at most once per test run; a compile error
        /// fails the first test that runs with the first error's text.
        /// </summary>
        static readonly Lazy<string> host = new Lazy<string>(() =>
        {
            string path = Path.Combine(Path.GetDirectoryName(exe), "UninstallHost.exe");
            CompilerParameters p = new CompilerParameters(new[] { "System.dll", "System.Windows.Forms.dll" }, path) { GenerateExecutable = true };
            CompilerResults r = new CSharpCodeProvider().CompileAssemblyFromSource(p, HostSource);
            Assert.False(r.Errors.HasErrors, r.Errors.Count > 0 ? r.Errors[0].ToString() : "");
            return path;
        });
        readonly string root = Path.Combine(Path.GetTempPath(), "uninst_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        static string Run(string arg)
        {
            // A null arg starts the host with no argument at all; otherwise the argument is quoted
            // so a root path with spaces stays one argument.
            ProcessStartInfo si = new ProcessStartInfo("mono", "\"" + host.Value + "\"" + (arg == null ? "" : " \"" + arg + "\""))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true, RedirectStandardError = true
            };
            si.EnvironmentVariables["UNINSTALL2_EXE"] = exe;
            // MONO_IOMAP=all makes mono match paths without regard to case or slash direction.
            si.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(si))
            {
                // Reading standard output before waiting keeps a full output pipe from blocking
                // the child.
                Task<string> output = p.StandardOutput.ReadToEndAsync();
                // A child still running after 30 seconds is killed and the test fails.
                if (!p.WaitForExit(30000)) { p.Kill(); Assert.Fail("uninstaller did not exit"); }
                Assert.True(p.ExitCode == 0, p.StandardError.ReadToEnd());
                return output.Result.Trim();
            }
        }

        [Fact]
        public void RemovesProgramFolderAndRootFilesThenShowsSuccessText()
        {
            Directory.CreateDirectory(Path.Combine(root, "prinoDor", "Config"));
            Directory.CreateDirectory(Path.Combine(root, "Music"));
            File.WriteAllText(Path.Combine(root, "prinoDor", "prinoDor.exe.config"), "x");
            string readOnly = Path.Combine(root, "prinoDor", "Config", "AppConfig.xml");
            File.WriteAllText(readOnly, "x");
            File.SetAttributes(readOnly, FileAttributes.ReadOnly);
            foreach (string f in new[] { "autorun.inf", "prinoDor.exe", "unInstaller.exe", "keep.txt" })
                File.WriteAllText(Path.Combine(root, f), "x");

            // The argument is root, then '*'-separated texts; the uninstaller shows "Done#!" as
            // "Done !". The read-only config file must go too.
            Assert.Equal("Done !", Run(root + "*OK*Done#!*Failed"));

            // Only keep.txt stays among the root's files and only Music among its folders.
            Assert.Equal(new[] { Path.Combine(root, "keep.txt") }, Directory.GetFiles(root));
            Assert.Equal(new[] { Path.Combine(root, "Music") }, Directory.GetDirectories(root));
        }

        [Fact]
        public void MissingProgramFolderShowsFailureText()
        {
            Directory.CreateDirectory(root);
            // Without a prinoDor folder under root the last text is shown.
            Assert.Equal("Failed", Run(root + "*OK*Done#!*Failed"));
        }

        [Fact]
        public void RootWithoutMessageTextsShowsUsageAndExits()
        {
            Directory.CreateDirectory(Path.Combine(root, "prinoDor"));
            // With only the root and no texts, the usage text is shown and the program folder is
            // left in place.
            Assert.Equal("Invalid parameter!" + Environment.NewLine + "Usage: unInstall2 <root path>", Run(root));
            Assert.True(Directory.Exists(Path.Combine(root, "prinoDor")));
        }

        [Fact]
        public void WithoutArgumentShowsUsageAndExits()
        {
            Assert.Equal("Invalid parameter!" + Environment.NewLine + "Usage: unInstall2 <root path>", Run(null));
        }
    }
}
