// Part of the stand-ins: applies the local setting (stubs/settings/settings.json) to Consts before
// the app's classes run. Every server address in Consts is a placeholder that resolves nowhere, so
// each one is pointed at the stand-in server on this machine, keeping its path; the AES key
// placeholder is not a valid AES size, so the setting gives one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace ixnefen.Stubs
{
    public static class LocalSetting
    {
        static readonly Dictionary<FieldInfo, string> original = new Dictionary<FieldInfo, string>();

        public static string Server { get; private set; }

        /// <summary>Finds settings.json above the program's folder (or at path) and applies it.</summary>
        public static void Load(string path = null)
        {
            path = path ?? Find(AppContext.BaseDirectory);
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                Apply(doc.RootElement.GetProperty("server").GetString(), doc.RootElement.GetProperty("aesKey").GetString());
            }
        }

        public static string Find(string dir)
        {
            for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "stubs", "settings", "settings.json");
                if (File.Exists(candidate))
                    return candidate;
            }
            throw new FileNotFoundException("stubs/settings/settings.json not found above " + dir);
        }

        public static void Apply(string server, string aesKey)
        {
            Server = server.TrimEnd('/');
            foreach (FieldInfo field in typeof(Consts).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.FieldType != typeof(string))
                    continue;
                if (!original.ContainsKey(field))
                    original[field] = (string)field.GetValue(null);
                string value = original[field];
                if (value == null || !(value.StartsWith("http://") || value.StartsWith("https://")))
                    continue;
                int pathStart = value.IndexOf('/', value.IndexOf("://") + 3);
                field.SetValue(null, Server + (pathStart < 0 ? "" : value.Substring(pathStart)));
            }
            Consts.AES_KEY = aesKey;
        }
    }
}
