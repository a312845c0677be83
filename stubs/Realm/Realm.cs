// Stand-in for the Realm package (namespace Realms): the phone's local object database.
// Only what the app calls: Realm.GetInstance(), All<T>(), Write(Action), BeginWrite()/Commit(),
// Add, Remove, RemoveAll, RealmObject, PreserveAttribute.
//
// Settings:
//   REALM_PATH (environment variable) - the JSON file that holds the data. Default:
//     <user profile>/.jalnetix/default.realm.json. Read on every Realm.GetInstance(); when it
//     changes, the store reloads from the new file.
//
// All instances share one in-process store. Every Write/Commit (and any Add/Remove/RemoveAll made
// outside a write) saves the whole store as one JSON object: full type name -> list of objects.
// Only public read/write properties are stored. Objects of a type are read from the file the first
// time All<T>() asks for that type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Realms
{
    /// <summary>Base class of every stored model.</summary>
    public abstract class RealmObject
    {
    }

    /// <summary>Marks members to keep from the linker; does nothing here.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public sealed class PreserveAttribute : Attribute
    {
    }

    /// <summary>
    /// A write transaction: Commit saves. Dispose without Commit ends it without saving; changes
    /// already made in memory are not undone (no rollback here).
    /// </summary>
    public class Transaction : IDisposable
    {
        private bool _done;

        internal Transaction()
        {
            Store.BeginWrite();
        }

        public void Commit()
        {
            if (_done) throw new InvalidOperationException("The transaction has already ended.");
            _done = true;
            Store.EndWrite(save: true);
        }


        public void Dispose()
        {
            if (_done) return;
            _done = true;
            Store.EndWrite(save: false);
        }
    }

    public class Realm : IDisposable
    {
        private Realm()
        {
        }

        /// <summary>Opens the shared store, reloading it if REALM_PATH changed.</summary>
        public static Realm GetInstance()
        {
            Store.EnsurePath(Store.CurrentPath());
            return new Realm();
        }

        /// <summary>The stored objects of type T, read live each time the query runs.</summary>
        public IQueryable<T> All<T>() where T : RealmObject
        {
            return new LiveObjects<T>().AsQueryable();
        }

        public void Write(Action action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            using (var transaction = BeginWrite())
            {
                action();
                transaction.Commit();
            }
        }

        public Transaction BeginWrite()
        {
            return new Transaction();
        }

        /// <summary>Stores obj (once: adding a stored object again changes nothing) and returns it.</summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            if (obj == null) throw new ArgumentNullException(nameof(obj));
            Store.Mutate(() =>
            {
                var list = Store.ListFor(obj.GetType());
                if (!list.Contains(obj)) list.Add(obj);
            });
            return obj;
        }

        public void Remove(RealmObject obj)
        {
            if (obj == null) throw new ArgumentNullException(nameof(obj));
            Store.Mutate(() => Store.ListFor(obj.GetType()).Remove(obj));
        }

        /// <summary>Deletes every stored object of every type.</summary>
        public void RemoveAll()
        {
            Store.Mutate(Store.Clear);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Each enumeration copies the current list, so removing while iterating is safe.</summary>
    internal sealed class LiveObjects<T> : IEnumerable<T> where T : RealmObject
    {
        public IEnumerator<T> GetEnumerator()
        {
            List<T> copy;
            lock (Store.Gate)
            {
                copy = Store.ListFor(typeof(T)).OfType<T>().ToList();
            }
            return copy.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The one in-process store shared by all Realm instances.</summary>
    internal static class Store
    {
        internal static readonly object Gate = new object();

        private static string _path;
        private static JObject _raw = new JObject();                       // types not yet loaded
        private static readonly Dictionary<string, IList> _loaded = new Dictionary<string, IList>();
        private static int _writeDepth;

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new WritablePropertiesResolver(),
            Formatting = Formatting.Indented,
        };

        internal static string CurrentPath()
        {
            var path = Environment.GetEnvironmentVariable("REALM_PATH");
            if (string.IsNullOrWhiteSpace(path))
            {
                var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                path = Path.Combine(home, ".jalnetix", "default.realm.json");
            }
            return Path.GetFullPath(path);
        }

        internal static void EnsurePath(string path)
        {
            lock (Gate)
            {
                if (_path == path) return;
                _path = path;
                _loaded.Clear();
                _writeDepth = 0;
                _raw = File.Exists(path) ? ReadFile(path) : new JObject();
            }
        }

        private static JObject ReadFile(string path)
        {
            var text = File.ReadAllText(path);
            if (string.IsNullOrWhiteSpace(text)) return new JObject();
            return JObject.Parse(text);
        }

        /// <summary>The live list for a type, loaded from the file the first time. Call under Gate.</summary>
        internal static IList ListFor(Type type)
        {
            if (_path == null) EnsurePath(CurrentPath());
            var key = type.FullName;
            if (_loaded.TryGetValue(key, out var list)) return list;

            var listType = typeof(List<>).MakeGenericType(type);
            var token = _raw[key];
            if (token != null)
            {
                list = (IList)token.ToObject(listType, JsonSerializer.Create(Settings));
                _raw.Remove(key);
            }
            list = list ?? (IList)Activator.CreateInstance(listType);
            _loaded[key] = list;
            return list;
        }

        internal static void Clear()
        {
            _raw = new JObject();
            foreach (var list in _loaded.Values) list.Clear();
        }

        internal static void BeginWrite()
        {
            lock (Gate)
            {
                if (_path == null) EnsurePath(CurrentPath());
                _writeDepth++;
            }
        }

        internal static void EndWrite(bool save)
        {
            lock (Gate)
            {
                if (_writeDepth > 0) _writeDepth--;
                if (save && _writeDepth == 0) Save();
            }
        }

        /// <summary>Runs a change; outside a write it is saved at once.</summary>
        internal static void Mutate(Action change)
        {
            lock (Gate)
            {
                change();
                if (_writeDepth == 0) Save();
            }
        }

        private static void Save()
        {
            var all = (JObject)_raw.DeepClone();
            var serializer = JsonSerializer.Create(Settings);
            foreach (var pair in _loaded)
            {
                all[pair.Key] = JArray.FromObject(pair.Value, serializer);
            }
            var dir = Path.GetDirectoryName(_path);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            var temp = _path + ".tmp";
            File.WriteAllText(temp, all.ToString(Formatting.Indented));
            if (File.Exists(_path)) File.Replace(temp, _path, null);
            else File.Move(temp, _path);
        }

        /// <summary>Stores only properties that can be read back (public get and set).</summary>
        private sealed class WritablePropertiesResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (!property.Writable) property.Ignored = true;
                return property;
            }
        }
    }
}
