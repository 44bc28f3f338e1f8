/*
 * Builds a playlist of video files from command-line arguments and opens it in mplayer.exe. Each
 * argument is either a folder, searched recursively through FindMedia, or a single file; both
 * paths keep only the extensions that isMedia accepts. Matches are joined one path per line,
 * written to a temporary file in windows-1251, and passed to the player.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace FindFiles
{
    class Program
    {
        static void Main(string[] args)
        {
            // Registering this provider lets the windows-1251 lookup below succeed on .NET Core
            // and later.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            string playList = "";

            foreach (string s in args)
            {
                // Arguments that are neither a folder nor an existing media file are skipped
                // silently.
                if (Directory.Exists(s))
                    playList += FindMedia(s);
                else
                {
                    if (File.Exists(s) && isMedia(s))
                        playList += s + "\r\n";
                }
            }

            // If nothing matched, the program exits without starting the player.
            if (playList.Trim().Length == 0) return;

            string tmp = Path.GetTempFileName();
            File.WriteAllText(tmp, playList, Encoding.GetEncoding("windows-1251"));
            Process proc;
            proc = new Process();
            // Quoting the path keeps a temp path with spaces as one argument.
            proc.StartInfo.Arguments = "-playlist \"" + tmp + "\"";
            proc.StartInfo.FileName = "mplayer.exe";
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            proc.Start();
        }

        static Boolean isMedia(string s)
        {
            // Lowercasing makes ".AVI" match; a name without an extension gives "" and returns
            // false.
            if (Path.GetExtension(s).ToLower() == ".avi" ||
                Path.GetExtension(s).ToLower() == ".mpg" ||
                Path.GetExtension(s).ToLower() == ".mp4" ||
                Path.GetExtension(s).ToLower() == ".mkv" ||
                Path.GetExtension(s).ToLower() == ".mpeg" ||
                Path.GetExtension(s).ToLower() == ".wmv" ||
                Path.GetExtension(s).ToLower() == ".mov" ||
                Path.GetExtension(s).ToLower() == ".flv" ||
                Path.GetExtension(s).ToLower() == ".m2v")
                return true;

            return false;

        }

        static string FindMedia(string s)
        {
            string result = "";

            // Scans every subfolder, hidden ones too, and skips a folder it cannot read.
            string[] files = Directory.GetFiles(s, "*.*", new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, AttributesToSkip = 0 });
            foreach (string file in files)
            {
                if (isMedia(file))
                {
                    result += file + "\r\n";
                }
            }

            return result;
        }
    }
}
