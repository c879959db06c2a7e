/*
 * Keeps one settings object per type in memory and saves the whole set as a single JSON file,
 * Settings.dat under the root path. TypeNameHandling.All writes type names into the JSON, so each
 * entry loads back as its own class.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using NLog;
using Utils;

namespace Rendaro
{
    public class SettingsManager
    {
        private readonly Env _env;
        private readonly JsonSerializerSettings _jsonSerializerSettings;
        private readonly Logger _logger;
        private readonly List<object> _settingsStore = new List<object>();

        public SettingsManager()
        {
            _jsonSerializerSettings = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.All };
        }

        /// <summary>
        /// A missing file leaves the store empty. A parse failure is logged, and JSON that is not a
        /// list is ignored; both also leave the store empty.
        /// </summary>
        private void Ctor()
        {
            var settingsPath = GetSettingsPath();
            if (!File.Exists(settingsPath))
                return;
            var json = File.ReadAllText(settingsPath);
            try
            {
                var loadedSettings = JsonConvert.DeserializeObject(json, _jsonSerializerSettings) as List<object>;
                if (loadedSettings != null)
                    _settingsStore.AddRange(loadedSettings);
            }
            catch (System.Exception e)
            {
                _logger.Error("Could not deserialize default settings", e);
            }
        }



        public T TryGetSettings<T>() where T : class
        {
            // Matches the exact runtime type, so a stored subclass is not returned for its base
            // type. Returns null when nothing matches.
            return _settingsStore.FirstOrDefault(it => it.GetType() == typeof(T)) as T;
        }

        public void UpdateSettings<T>(T settingsObject) where T : class
        {
            // Replaces any stored object of the same type, then rewrites the whole file on every
            // call.
            var loaded = TryGetSettings<T>();
            if (loaded != null)
                _settingsStore.Remove(loaded);
            _settingsStore.Add(settingsObject);
            PersistSettings();
        }

        private void PersistSettings()
        {
            var text = JsonConvert.SerializeObject(_settingsStore, _jsonSerializerSettings);
            File.WriteAllText(GetSettingsPath(), text);
        }

        private string GetSettingsPath()
        {
            return _env.RootPath + "\\Settings.dat";
        }
    }
}
