/*
 * Static key-value store for app settings. Typed properties map to string entries in a dictionary;
 * the dictionary is read once from a JSON file in the personal folder on first use and is
 * rewritten in full on every change. One lock guards every read and write. Setting a property to
 * null removes its key, and a key that is missing or cannot be parsed reads as a default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace EvlaTec.Core.Common
{
    /// <summary>
    /// App settings kept across restarts in a small JSON file beside the databases.
    /// </summary>
    public static class Settings
    {
        private const string FileName = "EvlaTecSettings.json";

        private static readonly object s_Lock = new object();
        private static Dictionary<string, string> s_Values;

        private static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), FileName);

        public static string CultureInfo
        {
            get => Get(nameof(CultureInfo));
            set => Set(nameof(CultureInfo), value);
        }

        public static int? CurrentWebApiId
        {
            get => int.TryParse(Get(nameof(CurrentWebApiId)), out int id) ? id : (int?)null;
            set => Set(nameof(CurrentWebApiId), value?.ToString());
        }

        public static string UserId
        {
            get => Get(nameof(UserId));
            set => Set(nameof(UserId), value);
        }

        public static bool IsAPITracingEnabled
        {
            // The value is stored as "True" or "False"; anything other than exactly "True" reads
            // as false.
            get => Get(nameof(IsAPITracingEnabled)) == bool.TrueString;
            set => Set(nameof(IsAPITracingEnabled), value.ToString());
        }

        public static TimeSpan SynchronizationInterval
        {
            // The value is stored as whole minutes and defaults to 5 when missing. Setting 90
            // seconds stores "1", so it reads back as 1 minute.
            get => int.TryParse(Get(nameof(SynchronizationInterval)), out int minutes) ? TimeSpan.FromMinutes(minutes) : TimeSpan.FromMinutes(5);
            set => Set(nameof(SynchronizationInterval), ((int)value.TotalMinutes).ToString());
        }

        private static string Get(string key)
        {
            lock (s_Lock)
            {
                return Values.TryGetValue(key, out string value) ? value : null;
            }
        }

        private static void Set(string key, string value)
        {
            lock (s_Lock)
            {
                if (value == null)
                {
                    Values.Remove(key);
                }
                else
                {
                    Values[key] = value;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                // Set writes the whole dictionary each time. If the write throws, the exception
                // reaches the setter, and the in-memory value has already changed.
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
            }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                // The file is read on first access only, and always under s_Lock, because only Get
                // and Set use this property. A file that holds JSON null becomes an empty
                // dictionary.
                if (s_Values == null)
                {
                    s_Values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                }

                return s_Values;
            }
        }
    }
}
