using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace tests
{
    public class FindFilesTests
    {
        // Runs FindFiles through setpriv with a recording mplayer.exe first on its PATH; returns the player's arguments, one a line, or null.
        static string RunFindFiles(params string[] args)
        {
            // A new folder for each run means no .args file from an earlier run can be read.
            string bin = Directory.CreateTempSubdirectory().FullName;
            string player = Path.Combine(bin, "mplayer.exe");
            // The stub writes a .tmp file and then renames it, so the polling loop never reads a
            // half-written record.
            File.WriteAllText(player, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$0.tmp\"; mv \"$0.tmp\" \"$0.args\"\n");
            File.SetUnixFileMode(player, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            var start = new ProcessStartInfo("setpriv");
            // As root, drop the rights that pass over file modes, so that a locked folder stays locked.
            if (Environment.IsPrivilegedProcess)
                start.ArgumentList.Add("--bounding-set=-dac_override,-dac_read_search");
            start.ArgumentList.Add("dotnet");
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "FindFiles.dll"));
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            // The stub comes first on PATH, so it is found instead of any real player.
            start.Environment["PATH"] = bin + ":" + Environment.GetEnvironmentVariable("PATH");
            Process.Start(start).WaitForExit();
            // FindFiles does not wait for the player, so this polls for up to 5 s.
            for (int i = 0; i < 50 && !File.Exists(player + ".args"); i++)
                Thread.Sleep(100);
            return File.Exists(player + ".args") ? File.ReadAllText(player + ".args") : null;
        }

        [Fact]
        public void HandsMediaPlaylistToPlayer()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            string root = Directory.CreateTempSubdirectory().FullName;
            string folder = Directory.CreateDirectory(Path.Combine(root, "folder", "sub")).Parent.FullName;
            // These cover an upper-case extension in a nested folder and a Cyrillic name given
            // directly as a file argument.
            string[] media = { Path.Combine(folder, "sub", "a.mp4"), Path.Combine(folder, "B.AVI"), Path.Combine(root, "фильм.mkv") };
            foreach (string file in media.Append(Path.Combine(folder, "c.txt")).Append(Path.Combine(root, "d.txt")))
                File.WriteAllText(file, "");
            string locked = Directory.CreateDirectory(Path.Combine(folder, "locked")).FullName;
            File.WriteAllText(Path.Combine(locked, "e.avi"), "");
            // The e.avi file inside must stay out of the list, and the scan must still go on.
            File.SetUnixFileMode(locked, UnixFileMode.None);
            string[] record = RunFindFiles(folder, media[2], Path.Combine(root, "d.txt")).Split('\n');
            // The three entries are "-playlist", the temp path, and the empty entry after the
            // final newline.
            Assert.Equal(3, record.Length);
            Assert.Equal("-playlist", record[0]);
            string playList = File.ReadAllText(record[1], Encoding.GetEncoding("windows-1251"));
            Assert.EndsWith("\r\n", playList);
            // The lists are sorted before comparing because GetFiles promises no order.
            Assert.Equal(media.Order(), playList.Split("\r\n", StringSplitOptions.RemoveEmptyEntries).Order());
        }

        [Fact]
        public void StartsNoPlayerWithoutMedia()
        {
            // An existing non-media file and a missing path give an empty list, so no player
            // starts.
            Assert.Null(RunFindFiles(Path.GetTempFileName(), "/nonexistent/missing.avi"));
        }
    }
}
