/*
 * Counts the lines of the file named by the first argument, reading it line by line and rewriting
 * one console row with the running total every 10000 lines and at the end.
 */
using System;
using System.IO;

namespace calcLineCount
{
    class Program
    {
        static void Main(string[] args)
        {
            if (0 < args.Length)
            {
                // parameter givven
                string file;
                int cnt = 0;
                file = args[0];
                if (File.Exists(file))
                {
                    // Blank row for the first progress update to step back onto and overwrite.
                    Console.WriteLine("");
						  using (var sr = new StreamReader(file)) {
								 while (!sr.EndOfStream) {
									  sr.ReadLine();
									  cnt++;
									  if ((cnt % 10000) == 0) ShowCurrentCnt(file, cnt);
								 }
						  }
						  ShowCurrentCnt(file, cnt);
                    Console.WriteLine("Press any key to continue...");
                    Console.ReadKey();
					 }
                else
                    Console.WriteLine("File `" + file + "` not exists!");
            }
            else
                Console.WriteLine("Wrong paremeter, watch this:\n\tcalcLineCount <filename>");
        }

        static void ShowCurrentCnt(string file, int cnt)
        {
            // The final 0 digit makes a count of 0 show as 0, and 1234567 shows grouped as
            // 1,234,567.
            WriteOnPreviousConsoleLine(file + ": " + cnt.ToString("###,###,###,###,###,##0") + " lines.");
        }

        static void WriteOnPreviousConsoleLine(string str)
        {
            Console.SetCursorPosition(Console.CursorLeft, Console.CursorTop - 1);
            Console.Write(str);
            // fill with spaces
            for (int i = 0; i < Console.WindowWidth - Console.CursorLeft - 1; i++)
                Console.Write(' ');
            // Ends on the next row, so the next call moves back up to this one.
            Console.WriteLine("");
        }
    }
}
