// Part of the stand-ins: the console start of the Android app on the stand-in Android. Applies the
// local setting, starts the app (DroidSession) and prints the screen after each input line.
// Arguments: [--data DIR] [--location LAT LON] [--grant]; the data folder defaults to
// .android-data/ at the repository root.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using ixnefen.Stubs;

namespace ixnefen.DroidRunner
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            // The screen goes to stdout; what the app writes to the console is its log, so stderr.
            TextWriter screen = Console.Out;
            Console.SetOut(Console.Error);
            LocalSetting.Load();
            DroidOptions options = new DroidOptions();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data") options.DataDir = args[++i];
                else if (args[i] == "--grant") options.GrantAll = true;
                else if (args[i] == "--location")
                {
                    options.Latitude = double.Parse(args[++i], CultureInfo.InvariantCulture);
                    options.Longitude = double.Parse(args[++i], CultureInfo.InvariantCulture);
                }
                else
                {
                    Console.Error.WriteLine("usage: DroidRunner [--data DIR] [--location LAT LON] [--grant]");
                    return 2;
                }
            }
            if (options.DataDir == null)
            {
                string dir = AppContext.BaseDirectory;
                while (dir != null && !File.Exists(Path.Combine(dir, "ixnefen.slnx"))) dir = Path.GetDirectoryName(dir);
                options.DataDir = Path.Combine(dir ?? Directory.GetCurrentDirectory(), ".android-data");
            }
            using (DroidSession session = new DroidSession())
            {
                screen.Write(session.Start(options));
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit" && line.Trim() != "exit")
                {
                    screen.WriteLine("> " + line);
                    screen.Write(session.Run(line));
                    screen.Flush();
                }
            }
            return 0;
        }
    }
}
