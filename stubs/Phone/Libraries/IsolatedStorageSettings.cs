// Stand-in for the phone's IsolatedStorageSettings: string values kept in a file beside the running
// program, written by Save() at once and, as the phone does when the app closes, when the program ends,
// and read back on the next start.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace System.IO.IsolatedStorage {
    public sealed class IsolatedStorageSettings : IEnumerable<KeyValuePair<string, object>> {
        private static IsolatedStorageSettings _ApplicationSettings;
        private readonly Dictionary<string, object> _Values = new Dictionary<string, object>();
        private readonly string _File;

        private IsolatedStorageSettings(string file) {
            this._File = file;
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => this.Save();
            if (File.Exists(file)) {
                foreach (var entry in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))) {
                    this._Values[entry.Key] = entry.Value;
                }
            }
        }

        public static IsolatedStorageSettings ApplicationSettings {
            get {
                return _ApplicationSettings ?? (_ApplicationSettings = new IsolatedStorageSettings(Path.Combine(AppContext.BaseDirectory, "ApplicationSettings.json")));
            }
        }

        public object this[string key] {
            get { return this._Values[key]; }
            set { this._Values[key] = value; }
        }

        public bool Contains(string key) {
            return this._Values.ContainsKey(key);
        }

        public void Add(string key, object value) {
            this._Values.Add(key, value);
        }

        public bool Remove(string key) {
            return this._Values.Remove(key);
        }

        public void Save() {
            // Only strings can be stored here: Save casts every value to string, and values come
            // back from the file as strings. The phone's settings also keep values of other
            // serializable types.
            File.WriteAllText(this._File, JsonSerializer.Serialize(this._Values.ToDictionary(e => e.Key, e => (string)e.Value)));
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() {
            return this._Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return this.GetEnumerator();
        }
    }
}
