// Stand-in for the practice-management server behind the bridge library: the server is a folder, the
// store, named by the environment variable BRIDGE_STORE (layout in README.md). No variable or no
// folder means the server is not running.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TALDARENOfficeBridgeLibrary
{
    internal static class Store
    {
        internal static bool Running
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("BRIDGE_STORE");
                return !string.IsNullOrEmpty(root) && Directory.Exists(root);
            }
        }

        /// <summary>A path in the store; throws when the server is not running.</summary>
        internal static string PathOf(params object[] parts)
        {
            if (!Running)
                throw new InvalidOperationException("The practice server is not running (BRIDGE_STORE names no folder).");
            return Path.Combine(new[] { Environment.GetEnvironmentVariable("BRIDGE_STORE") }
                .Concat(parts.Select(Convert.ToString)).ToArray());
        }

        /// <summary>A key=value file; a missing file reads as empty.</summary>
        internal static Dictionary<string, string> Read(params object[] parts)
        {
            var file = PathOf(parts);
            var values = new Dictionary<string, string>();
            if (File.Exists(file))
                foreach (var line in File.ReadAllLines(file).Where(l => l.Contains('=')))
                    values[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
            return values;
        }

        internal static void Write(Dictionary<string, string> values, params object[] parts)
        {
            File.WriteAllLines(PathOf(parts), values.Select(p => p.Key + "=" + p.Value));
        }

        internal static string Get(this Dictionary<string, string> values, string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : string.Empty;
        }

        /// <summary>Whether the server runs and matters.txt holds a matter with that info id.</summary>
        internal static bool HasMatter(int infoId)
        {
            return Running && Read("matters.txt").ContainsKey(infoId.ToString());
        }

        internal static Dictionary<string, string> Record(int documentId)
        {
            return Read("documents", documentId + ".txt");
        }

        internal static void SaveRecord(int documentId, Dictionary<string, string> record)
        {
            Write(record, "documents", documentId + ".txt");
        }

        /// <summary>The stored content of the document's current version.</summary>
        internal static string Content(int documentId, Dictionary<string, string> record)
        {
            return PathOf("documents", documentId, record.Get("version"));
        }

        /// <summary>Copies the current version to a folder under work/, creating it.</summary>
        internal static string CopyOut(int documentId, Dictionary<string, string> record, string folder)
        {
            var path = Path.Combine(folder, record.Get("name"));
            Directory.CreateDirectory(folder);
            File.Copy(Content(documentId, record), path, true);
            return path;
        }
    }
}
