// Stand-in for the Android host: the program's start. Boots the app (Host) and reads commands from stdin, one a line.
using System;

namespace TelviVo.AndroidHost
{
    public static class Program
    {
        public static void Main()
        {
            var host = Host.Start(Environment.GetEnvironmentVariable("TELVIVO_DATA") ?? "telvivo-data");
            Console.Write(host.Screen());
            string line;
            while (!host.Closed && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                    continue;
                // A script's commands are echoed, so its output reads as a transcript.
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + line);
                Console.Write(host.Run(line));
            }
            // End of input: the user leaves the app.
            host.Close();
        }
    }
}
