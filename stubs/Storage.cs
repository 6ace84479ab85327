// Stand-in for the Windows Runtime (see README.md): the app's local settings, kept in a file in
// its local-state folder so that they outlive the process, and files and folders on the disk.
// Paths take the '\' separator.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.ApplicationModel;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Windows.Storage
{
    public sealed class ApplicationData
    {
        private ApplicationData()
        {
            Directory.CreateDirectory(HostSettings.LocalState);
            LocalFolder = new StorageFolder(HostSettings.LocalState);
            LocalSettings = new ApplicationDataContainer(Path.Combine(HostSettings.LocalState, "settings.json"));
        }

        public static ApplicationData Current { get; } = new ApplicationData();

        public ApplicationDataContainer LocalSettings { get; }

        public StorageFolder LocalFolder { get; }
    }

    public sealed class ApplicationDataContainer
    {
        internal ApplicationDataContainer(string file)
        {
            Values = new SettingsPropertySet(file);
        }

        public IPropertySet Values { get; }
    }

    internal sealed class SettingsPropertySet : IPropertySet
    {
        private readonly string file;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal SettingsPropertySet(string file)
        {
            this.file = file;
            if (File.Exists(file))
            {
                foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
                {
                    // On reload, whole numbers come back as long and others as double, while
                    // Windows returns each value in its stored type, such as int; a null or nested
                    // JSON value throws here.
                    values[pair.Key] = pair.Value.ValueKind switch
                    {
                        JsonValueKind.String => pair.Value.GetString(),
                        JsonValueKind.True or JsonValueKind.False => pair.Value.GetBoolean(),
                        _ => pair.Value.TryGetInt64(out long number) ? number : pair.Value.GetDouble()
                    };
                }
            }
        }

        public object this[string key]
        {
            get { lock (values) { return values.GetValueOrDefault(key); } }
            set { lock (values) { values[key] = value; save(); } }
        }

        public void Add(string key, object value)
        {
            lock (values)
            {
                values.Add(key, value);
                save();
            }
        }

        public bool ContainsKey(string key)
        {
            lock (values) { return values.ContainsKey(key); }
        }

        public bool Remove(string key)
        {
            lock (values)
            {
                bool removed = values.Remove(key);
                if (removed)
                {
                    save();
                }
                return removed;
            }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            lock (values) { return values.ToList().GetEnumerator(); }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void save()
        {
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }
    }

    public sealed class StorageFolder
    {
        internal StorageFolder(string path)
        {
            Path = path;
        }

        public string Name
        {
            get { return System.IO.Path.GetFileName(System.IO.Path.TrimEndingDirectorySeparator(Path)); }
        }

        public string Path { get; }

        public static IAsyncOperation<StorageFolder> GetFolderFromPathAsync(string path)
        {
            return AsyncInfo.Run(token => Task.Run(() =>
            {
                // A relative path resolves against the current directory here, whereas Windows
                // rejects a path that is not absolute.
                string local = toLocal(path);
                if (!Directory.Exists(local))
                {
                    throw new FileNotFoundException("The system cannot find the folder specified.", local);
                }
                return new StorageFolder(local);
            }));
        }

        public IAsyncOperation<StorageFile> GetFileAsync(string name)
        {
            return AsyncInfo.Run(token => Task.Run(() =>
            {
                string local = System.IO.Path.Combine(Path, toLocal(name));
                if (!File.Exists(local))
                {
                    throw new FileNotFoundException("The system cannot find the file specified.", local);
                }
                return new StorageFile(local);
            }));
        }

        public IAsyncOperation<IReadOnlyList<StorageFolder>> GetFoldersAsync()
        {
            return AsyncInfo.Run(token => Task.Run(() =>
                (IReadOnlyList<StorageFolder>)Directory.GetDirectories(Path).Order(StringComparer.Ordinal)
                    .Select(folder => new StorageFolder(folder)).ToList()));
        }

        public IAsyncOperation<IReadOnlyList<StorageFile>> GetFilesAsync()
        {
            return AsyncInfo.Run(token => Task.Run(() =>
                (IReadOnlyList<StorageFile>)Directory.GetFiles(Path).Order(StringComparer.Ordinal)
                    .Select(file => new StorageFile(file)).ToList()));
        }

        private static string toLocal(string path)
        {
            return path.Replace('\\', System.IO.Path.DirectorySeparatorChar);
        }
    }

    public sealed class StorageFile
    {
        internal StorageFile(string path)
        {
            Path = path;
        }

        public string Name
        {
            get { return System.IO.Path.GetFileName(Path); }
        }

        public string Path { get; }
    }

    public static class FileIO
    {
        /// <summary>
        /// The encoding argument is ignored and the file is always read as UTF-8, whereas Windows
        /// decodes with the encoding given.
        /// </summary>
        public static IAsyncOperation<IList<string>> ReadLinesAsync(StorageFile file, Windows.Storage.Streams.UnicodeEncoding encoding)
        {
            return AsyncInfo.Run(async token => (IList<string>)await File.ReadAllLinesAsync(file.Path, Encoding.UTF8, token));
        }
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStorageExtensions
    {
        public static Task<Stream> OpenStreamForReadAsync(this StorageFile file)
        {
            return Task.Run(() => (Stream)File.OpenRead(file.Path));
        }
    }
}
