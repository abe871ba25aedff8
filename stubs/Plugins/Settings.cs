// Stand-in for Xam.Plugins.Settings: the app's settings, kept in a file beside its databases
// (LocalApplicationData/settings.txt, a "key=value" line each) so they last across starts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        /// <summary>
        /// The fileName argument is ignored throughout this stub, so all keys share one file,
        /// whereas the plugin keeps a separate store for each file name.
        /// </summary>
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        bool AddOrUpdateValue(string key, bool value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();

        class FileSettings : ISettings
        {
            static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "settings.txt");

            Dictionary<string, string> Read()
            {
                return File.Exists(FilePath)
                    ? File.ReadAllLines(FilePath).Select(line => line.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
                    : new Dictionary<string, string>();
            }

            public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
            {
                return Read().TryGetValue(key, out var value) ? value : defaultValue;
            }

            public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null)
            {
                return bool.Parse(GetValueOrDefault(key, defaultValue.ToString(), fileName));
            }

            public bool AddOrUpdateValue(string key, string value, string fileName = null)
            {
                lock (this)
                {
                    var values = Read();
                    values[key] = value;
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value));
                }
                return true;
            }

            public bool AddOrUpdateValue(string key, bool value, string fileName = null)
            {
                return AddOrUpdateValue(key, value.ToString(), fileName);
            }
        }
    }
}
