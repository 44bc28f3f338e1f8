/*
 * Runs the calcLineCount program as an external process and checks what it prints. The line-count
 * test starts it in a detached tmux session and polls the captured pane until the prompt appears.
 * It then checks the line reporting the file, sends a key, and waits for the session to end. The
 * message test reads redirected stdout directly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace tests
{
    public class CalcLineCountTests
    {
        /// <summary>
        /// The program under test is expected beside the test assembly in the output directory.
        /// </summary>
        static readonly string Dll = Path.Combine(AppContext.BaseDirectory, "calcLineCount.dll");

        // Returns what tmux printed, or null when it failed.
        static string Tmux(string args)
        {
            var proc = Process.Start(new ProcessStartInfo("tmux", args) { RedirectStandardOutput = true, RedirectStandardError = true });
            string output = proc.StandardOutput.ReadToEnd();
            proc.WaitForExit();
            return proc.ExitCode == 0 ? output : null;
        }

        [Theory]
        [InlineData(25000, "25,000")]
        [InlineData(0, "0")]
        public void CountsLinesInTerminal(int lines, string count)
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, Enumerable.Range(1, lines).Select(i => "line " + i));
            // Built from the unique temp file name, so each theory case gets its own tmux session.
            string session = "calcLineCount" + Path.GetFileNameWithoutExtension(file);
            Assert.NotNull(Tmux($"new-session -d -s {session} -x 200 -y 20 \"dotnet {Dll} {file}\""));
            string screen = "";
            // Polls up to 200 times at 100 ms, about 20 seconds, before giving up.
            for (int i = 0; i < 200 && !screen.Contains("Press any key to continue..."); i++)
            {
                Thread.Sleep(100);
                screen = Tmux($"capture-pane -p -t {session}") ?? "";
            }
            // Exactly one pane line may start with the file path; TrimEnd removes the blank
            // padding of the 200-column pane.
            Assert.Equal(new[] { file + ": " + count + " lines." }, screen.Split('\n').Where(l => l.StartsWith(file)).Select(l => l.TrimEnd()));
            Tmux($"send-keys -t {session} x");
            // Waits up to about 5 seconds; has-session fails once the program exits and its
            // session closes.
            for (int i = 0; i < 50 && Tmux($"has-session -t {session}") != null; i++)
                Thread.Sleep(100);
            Assert.Null(Tmux($"has-session -t {session}"));
        }

        [Theory]
        [InlineData("", "Wrong paremeter, watch this:\n\tcalcLineCount <filename>")]
        [InlineData("/nonexistent/file.txt", "File `/nonexistent/file.txt` not exists!")]
        public void PrintsMessageWithoutFile(string args, string message)
        {
            var proc = Process.Start(new ProcessStartInfo("dotnet", Dll + " " + args) { RedirectStandardOutput = true });
            // TrimEnd drops the trailing newline so only the message text is compared.
            Assert.Equal(message, proc.StandardOutput.ReadToEnd().TrimEnd());
        }
    }
}
