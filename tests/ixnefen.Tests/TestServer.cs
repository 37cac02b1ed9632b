using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using ixnefen.StubServer;
using ixnefen.Stubs;

namespace ixnefen.Tests
{
    /// <summary>
    /// Starts the stand-in server in-process once per test run, on a free loopback port with the
    /// repository's data.json, and points Consts at it with the setting's AES key.
    /// </summary>
    public static class TestServer
    {
        public static string Address;
        public static string AesKey;
        public static StubServer.StubServer Server;
        static readonly object gate = new object();

        public static void EnsureStarted()
        {
            lock (gate)
            {
                if (Server == null)
                {
                    TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                    string settings = LocalSetting.Find(AppContext.BaseDirectory);
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(settings)))
                        AesKey = doc.RootElement.GetProperty("aesKey").GetString();
                    string repo = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(settings)));
                    Address = "http://127.0.0.1:" + port;
                    Server = StubServer.StubServer.Start(Address + "/", AesKey, Path.Combine(repo, "stubs", "server", "data.json"));
                }
                // Other tests may repoint Consts (e.g. at a dead address); every caller gets it back.
                LocalSetting.Apply(Address, AesKey);
            }
        }
    }
}
