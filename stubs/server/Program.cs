// Stand-in for the product's servers (the XML query host, the JSON push API, the web pages, the
// analytics log, the recommendations and the store-version lookup): the console start.
using System;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace ixnefen.StubServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string settings = args.Length > 0 ? args[0] : FindUp("stubs/settings/settings.json");
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(settings)))
            {
                string server = doc.RootElement.GetProperty("server").GetString().TrimEnd('/') + "/";
                StubServer.Start(server, doc.RootElement.GetProperty("aesKey").GetString(), Path.Combine(AppContext.BaseDirectory, "data.json"));
                Console.WriteLine("stand-in server listening on " + server);
            }
            Thread.Sleep(Timeout.Infinite);
        }

        static string FindUp(string rel)
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, rel)))
                        return Path.Combine(d.FullName, rel);
            throw new FileNotFoundException(rel);
        }
    }
}
