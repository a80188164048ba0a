// Stand-in for UnityEngine (Unity engine): Resources and the assets it loads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine {
    public class ScriptableObject : Object { }

    public class TextAsset : Object {
        private readonly byte[] data;

        internal TextAsset(byte[] data) { this.data = data; }

        public string text => new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd();
        public byte[] bytes => (byte[])data.Clone();
    }

    /// <summary>Art and sound are blank placeholders: only the name is kept.</summary>
    public class Sprite : Object { }
    public class Texture : Object { }
    public class AudioClip : Object { }

    /// <summary>
    /// Reads the folder Resources/ beside the running program. A path has no extension and uses
    /// '/'; the first file of that name (ordinal order) whose asset is of the asked type is
    /// returned, else null. Nothing is cached: each call reads the file and makes a new object.
    /// </summary>
    public static class Resources {
        public static Object Load(string path) => LoadAs(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => LoadAs(path, typeof(T)) as T;

        private static Object LoadAs(string path, Type type) {
            if (string.IsNullOrEmpty(path))
                return null;
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
            string folder = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(folder))
                return null;
            string[] files = Directory.GetFiles(folder);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files) {
                Object asset = Path.GetFileNameWithoutExtension(file) == name ? Read(file, name, type) : null;
                if ((object)asset != null && type.IsInstanceOfType(asset))
                    return asset;
            }
            return null;
        }

        private static Object Read(string file, string name, Type type) {
            Object asset;
            switch (Path.GetExtension(file).ToLowerInvariant()) {
                case ".txt": case ".csv": case ".json": case ".bytes": case ".xml":
                    asset = new TextAsset(File.ReadAllBytes(file));
                    break;
                case ".png": case ".jpg":
                    asset = type == typeof(Sprite) ? (Object)new Sprite() : new Texture();
                    break;
                case ".wav": case ".mp3": case ".ogg":
                    asset = new AudioClip();
                    break;
                case ".asset":
                    return ReadAsset(file, name, type);
                case ".prefab":
                    return ReadPrefab(file, name);
                default:
                    return null;
            }
            asset.name = name;
            return asset;
        }

        // Lines "member: value"; an optional first line "type: TypeName" names the class, else the
        // asked type is used. Fields (private too) or settable properties are set by name.
        private static Object ReadAsset(string file, string name, Type type) {
            List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();
            foreach (string line in Lines(file)) {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    entries.Add(new KeyValuePair<string, string>(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim()));
            }
            if (entries.Count > 0 && entries[0].Key == "type") {
                type = FindType(entries[0].Value);
                entries.RemoveAt(0);
            }
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
                return null;
            Object asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            foreach (KeyValuePair<string, string> entry in entries) {
                try { SetMember(asset, entry.Key, entry.Value); }
                catch (Exception e) { Debug.LogWarning("Resources: " + file + ": cannot set '" + entry.Key + "': " + e.Message); }
            }
            return asset;
        }

        private static void SetMember(object target, string member, string value) {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType) {
                FieldInfo field = t.GetField(member, flags);
                PropertyInfo property = field == null ? t.GetProperty(member, flags) : null;
                if (field != null)
                    field.SetValue(target, Host.ConvertTo(value, field.FieldType));
                else if (property != null && property.CanWrite)
                    property.SetValue(target, Host.ConvertTo(value, property.PropertyType));
                else
                    continue;
                return;
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        // One component type name a line; the GameObject is a template kept out of the scene, to be
        // cloned into it with Object.Instantiate.
        private static Object ReadPrefab(string file, string name) {
            GameObject prefab = new GameObject(name, false);
            foreach (string line in Lines(file)) {
                Type componentType = FindType(line);
                if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract) {
                    Debug.LogWarning("Resources: " + file + ": unknown component type '" + line + "'.");
                    return null;
                }
                prefab.AddComponent(componentType);
            }
            return prefab;
        }

        private static IEnumerable<string> Lines(string file) {
            foreach (string raw in File.ReadAllLines(file))
                if (raw.Trim().Length > 0 && !raw.Trim().StartsWith("#"))
                    yield return raw.Trim();
        }

        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        /// <summary>A full name match in any loaded assembly, else the first simple name match.</summary>
        internal static Type FindType(string typeName) {
            Type found, byName = null;
            if (types.TryGetValue(typeName, out found))
                return found;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
                if ((found = assembly.GetType(typeName)) != null)
                    return types[typeName] = found;
                if (byName != null)
                    continue;
                Type[] all;
                try { all = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { all = e.Types; }
                byName = Array.Find(all, t => t != null && t.Name == typeName);
            }
            if (byName != null)
                types[typeName] = byName;
            return byName;
        }
    }
}
