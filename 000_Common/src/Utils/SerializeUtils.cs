using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Common.Utils
{
    /// <summary>
    /// Local settings, one file per type (binary serialization of a [Serializable] class) in
    /// %APPDATA%\Common\Settings, named after the type's full name.
    /// </summary>
    public static class SerializeUtils
    {
        private static readonly Dictionary<Type, object> Cache = new Dictionary<Type, object>();

        private static string FileOf(Type type)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Common", "Settings", type.FullName + ".dat");
        }

        /// <summary>
        /// The settings of type T: one shared instance per type, read from its file on first use,
        /// or a new T when nothing was saved. Changes made to it are written by Save&lt;T&gt;().
        /// </summary>
        public static T Get<T>() where T : new()
        {
            lock (Cache)
            {
                object value;
                if (!Cache.TryGetValue(typeof(T), out value))
                {
                    value = Deserialize<T>();
                    if (value == null)
                    {
                        value = new T();
                    }
                    Cache[typeof(T)] = value;
                }
                return (T)value;
            }
        }

        /// <summary>
        /// Writes the instance that Get&lt;T&gt;() hands out to its file.
        /// </summary>
        public static void Save<T>() where T : new()
        {
            T value = Get<T>();
            string file = FileOf(typeof(T));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            lock (Cache)
            {
                using (FileStream stream = File.Create(file))
                {
                    new BinaryFormatter().Serialize(stream, value);
                }
            }
        }

        /// <summary>
        /// Reads the saved T from its file; default(T) when nothing was saved.
        /// </summary>
        public static T Deserialize<T>()
        {
            string file = FileOf(typeof(T));
            if (!File.Exists(file))
            {
                return default(T);
            }
            using (FileStream stream = File.OpenRead(file))
            {
                return (T)new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}
