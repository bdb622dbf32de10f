// Stand-in for VoxelBusters CloudServices: the cloud key-value store of the account (StandIns.Settings.UserId) is
// the JSON file <StandIns.Settings.DataFolder>/cloud-<UserId>.json (an object of key -> number/bool/string).
// Set* writes through to the file; Synchronise answers on a later frame, first reporting keys that someone else
// changed in the file (KeyValueStoreDidChangeExternallyEvent, SERVER_CHANGE), then KeyValueStoreDidSynchroniseEvent.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using StandIns;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public delegate void KeyValueStoreDidSynchronise(bool _success);
    public delegate void KeyValueStoreDidChangeExternally(eCloudDataStoreValueChangeReason _reason, string[] _changedKeys);

    public enum eCloudDataStoreValueChangeReason { SERVER_CHANGE, INITIAL_SYNC_CHANGE }

    public class CloudServices
    {
        public static event KeyValueStoreDidSynchronise KeyValueStoreDidSynchroniseEvent;
        public static event KeyValueStoreDidChangeExternally KeyValueStoreDidChangeExternallyEvent;

        JsonObject store = new JsonObject();
        string path;          // file the store was loaded from
        string lastText;      // file content this process last loaded or wrote
        readonly HashSet<string> externallyChanged = new HashSet<string>();

        static string FilePath => Path.Combine(Settings.DataFolder, "cloud-" + Settings.UserId + ".json");

        static string ReadFile(string file) => File.Exists(file) ? File.ReadAllText(file) : null;

        static JsonObject Parse(string text) =>
            string.IsNullOrWhiteSpace(text) ? new JsonObject() : (JsonNode.Parse(text) as JsonObject ?? new JsonObject());

        public void Initialise()
        {
            path = FilePath;
            lastText = ReadFile(path);
            store = Parse(lastText);
            externallyChanged.Clear();
        }

        /// <summary>Loads on first use, or when the data folder or the account changed (a fresh test folder starts clean).</summary>
        void EnsureLoaded()
        {
            if (path != FilePath) Initialise();
        }

        /// <summary>Takes in what someone else wrote to the file since we last read or wrote it.</summary>
        void PullExternalChanges()
        {
            EnsureLoaded();
            var text = ReadFile(path);
            if (text == lastText) return;
            var disk = Parse(text);
            foreach (var key in store.Select(p => p.Key).Union(disk.Select(p => p.Key)).ToList())
                if (!JsonNode.DeepEquals(store[key], disk[key])) externallyChanged.Add(key);
            store = disk;
            lastText = text;
        }

        void Write(string key, JsonNode value)
        {
            PullExternalChanges();
            store[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            lastText = store.ToJsonString(new JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(path, lastText);
        }

        JsonValue Read(string key)
        {
            EnsureLoaded();
            return store[key] as JsonValue;
        }

        public void SetLong(string _key, long _value) => Write(_key, JsonValue.Create(_value));
        public void SetBool(string _key, bool _value) => Write(_key, JsonValue.Create(_value));
        public void SetString(string _key, string _value) => Write(_key, _value == null ? null : JsonValue.Create(_value));

        /// <summary>Missing key: 0. A bool reads as 1/0.</summary>
        public long GetLong(string _key)
        {
            var v = Read(_key);
            if (v == null) return 0;
            if (v.TryGetValue(out long l)) return l;
            if (v.TryGetValue(out double d)) return (long)d;
            if (v.TryGetValue(out bool b)) return b ? 1 : 0;
            return v.TryGetValue(out string s) && long.TryParse(s, out l) ? l : 0;
        }

        /// <summary>Missing key: false. A number reads as true when not 0.</summary>
        public bool GetBool(string _key)
        {
            var v = Read(_key);
            if (v == null) return false;
            if (v.TryGetValue(out bool b)) return b;
            if (v.TryGetValue(out double d)) return d != 0;
            return v.TryGetValue(out string s) && bool.TryParse(s, out b) && b;
        }

        /// <summary>Missing key: null.</summary>
        public string GetString(string _key)
        {
            var v = Read(_key);
            if (v == null) return null;
            return v.TryGetValue(out string s) ? s : v.ToJsonString();
        }

        /// <summary>Answers on a later frame; offline (settings) the sync fails and reports no changes.</summary>
        public void Synchronise()
        {
            EnsureLoaded();
            Debug.Log("[CloudServices] synchronise");
            Later.Run(() =>
            {
                bool online = Settings.NetworkOn;
                if (online)
                {
                    PullExternalChanges();
                    if (externallyChanged.Count > 0)
                    {
                        var keys = externallyChanged.ToArray();
                        externallyChanged.Clear();
                        KeyValueStoreDidChangeExternallyEvent?.Invoke(eCloudDataStoreValueChangeReason.SERVER_CHANGE, keys);
                    }
                }
                KeyValueStoreDidSynchroniseEvent?.Invoke(online);
            });
        }

        internal void Reset()
        {
            KeyValueStoreDidSynchroniseEvent = null;
            KeyValueStoreDidChangeExternallyEvent = null;
            path = null;
            store = new JsonObject();
            lastText = null;
            externallyChanged.Clear();
        }
    }
}
