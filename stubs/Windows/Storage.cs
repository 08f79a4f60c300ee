// Stand-in for the UWP Windows.Storage application settings: the local settings are kept in a JSON
// file under the user's local application data folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Windows.Storage
{
    public sealed class ApplicationData
    {
        private static readonly ApplicationData _current = new ApplicationData();

        private ApplicationData()
        {
        }

        public static ApplicationData Current => _current;

        public ApplicationDataContainer LocalSettings { get; } = new ApplicationDataContainer(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NucSoftwareStudio", "LocalSettings.json"));
    }

    public sealed class ApplicationDataContainer
    {
        internal ApplicationDataContainer(string path)
        {
            Values = new ApplicationDataContainerSettings(path);
        }

        public ApplicationDataContainerSettings Values { get; }
    }

    /// <summary>Named values; a value set is written to the file at once.</summary>
    public sealed class ApplicationDataContainerSettings
    {
        private readonly string _path;

        internal ApplicationDataContainerSettings(string path)
        {
            _path = path;
        }

        /// <summary>The stored value, or null when the key has none.</summary>
        public object this[string key]
        {
            get => Read().TryGetValue(key, out object value) ? value : null;
            set
            {
                Dictionary<string, object> values = Read();
                values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                File.WriteAllText(_path, JsonConvert.SerializeObject(values));
            }
        }

        private Dictionary<string, object> Read()
        {
            return File.Exists(_path)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(_path)) ?? new Dictionary<string, object>()
                : new Dictionary<string, object>();
        }
    }
}
