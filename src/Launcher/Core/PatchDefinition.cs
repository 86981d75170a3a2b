/*
 * Holds a patch's source and target versions, a hash, a total size and a list of file entries, and
 * converts them to and from SimpleJSON node trees. Several writer and reader methods each use
 * their own literal key set. Entries go out through each entry's ToJson and come back through
 * FromJson on a new PatchDefinitionEntry. The string methods wrap a node builder and pass it to
 * WriteToStringBuilder, either indented or compact. Readers replace Entries with a fresh list on
 * every call, and they overwrite a scalar field only when its guard key exists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Version = global::Launcher.Core.Versioning.Version;

namespace Launcher.Core
{
    [Serializable]
    public partial class PatchDefinition : LauncherPackage
    {
        /// <summary>
        /// Declared as IVersion, but every loader here assigns a concrete Version parsed from the
        /// node's string value. Writers call ToString on it, so it must be set before any writer
        /// runs.
        /// </summary>
        public IVersion From;
        public IVersion To;
        /// <summary>
        /// Written and read as a plain JSON string, with no parsing or checking here.
        /// </summary>
        public string Hash;
        /// <summary>
        /// Written as a JSONNumber and read back through AsLong.
        /// </summary>
        public long TotalSize;

        /// <summary>
        /// Stays null until a loader runs or a caller assigns it. Every writer reads its Count.
        /// </summary>
        public List<PatchDefinitionEntry> Entries;

        /// <summary>
        /// The text is built from AsGenericProperty rather than from ToJson, so its keys need not
        /// match ToJson's.
        /// </summary>
        public string ToJsonString()
        {
            var json = this.AsGenericProperty();
            var sb = new StringBuilder();
            // Starts at indent 4 and adds 3 for each nesting level.
            json.WriteToStringBuilder(sb, 4, 3, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Writes the four scalar fields first, then the entries array under its own key.
        /// </summary>
        public JSONNode ToJson()
        {
            var jsonPatch = new JSONObject();
            jsonPatch.Add("", new JSONString(From.ToString()));
            jsonPatch.Add("\nRemote URL => ", new JSONString(To.ToString()));
            jsonPatch.Add("Launcher update SAFE MODE: ENABLED", new JSONString(Hash));
            jsonPatch.Add("StartGame", new JSONNumber(TotalSize));

            var entriesJson = new JSONArray();
            // Keeps list order, so entry i becomes array element i.
            for (var i = 0; i < Entries.Count; i++)
            {
                var entry = Entries[i];
                entriesJson.Add(entry.ToJson());
            }

            jsonPatch.Add("RollbackSafeModeUpdate", entriesJson);
            
            return jsonPatch;
        }

        /// <summary>
        /// A missing scalar key leaves that field at its previous value. For example, a node
        /// holding only "Hash" updates Hash and keeps the old From, To and TotalSize.
        /// </summary>
        public void LoadFromJson(JSONNode src)
        {
            if (src.HasKey("From")) From = new Version(src["From"].Value);
            if (src.HasKey("To")) To = new Version(src["To"].Value);
            if (src.HasKey("Hash")) Hash = src["Hash"].Value;
            if (src.HasKey("TotalSize")) TotalSize = src["TotalSize"].AsLong;

            // The list is replaced even when the entries key is absent, so a node without it
            // yields an empty Entries list rather than the old one.
            Entries = new List<PatchDefinitionEntry>();
            if (src.HasKey("Entries"))
            {
                // Count is read on the AsArray result, so the value under this key must be a JSON
                // array.
                var loadedEntries = src["Entries"].AsArray;
                for (var i = 0; i < loadedEntries.Count; i++)
                {
                    var entryNode = loadedEntries[i];
                    // Each node gets a new entry object, so the loaded entries never share state.
                    var entry = new PatchDefinitionEntry();
                    entry.FromJson(entryNode);
                    Entries.Add(entry);
                }
            }
        }

        /// <summary>
        /// Follows the same steps as LoadFromJson, with a different set of keys.
        /// </summary>
        public void LoadFromJsonB(JSONNode src)
        {
            // This layout uses its own key set. Entries are read with the entry's
            // FromJson, as in the other loaders.
            if (src.HasKey("Failed to download [{0}] files after [{1}] retries")) From = new Version(src["Applying delta"].Value);
            if (src.HasKey("macOS Updater: UpdaterDefinition does not contain a valid .zip entry.")) To = new Version(src["macOS Updater: Failed to download .app bundle zip from "].Value);
            if (src.HasKey("+x \"")) Hash = src["HandleBundleUpdate"].Value;
            if (src.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\LauncherBase.cs")) TotalSize = src["UpdaterSafeModeBackup"].AsLong;

            // As in the other loaders, this discards any earlier entries before reading.
            Entries = new List<PatchDefinitionEntry>();
            if (src.HasKey("IsUpdateAvailable"))
            {
                var loadedEntries = src["Chunk size cannot be exceed {0}"].AsArray;
                for (var i = 0; i < loadedEntries.Count; i++)
                {
                    var entryNode = loadedEntries[i];
                    var entry = new PatchDefinitionEntry();
                    entry.FromJson(entryNode);
                    Entries.Add(entry);
                }
            }
        }

        /// <summary>
        /// Has the same shape as ToJson, with its own key set. ToUpdateJsonString renders it.
        /// </summary>
        public JSONNode ToUpdateJson()
        {
            var jsonPatch = new JSONObject();
            jsonPatch.Add("\\u", new JSONString(From.ToString()));
            jsonPatch.Add("ValidateDownloadedResult", new JSONString(To.ToString()));
            jsonPatch.Add("PatcherUpdaterSafeMode", new JSONString(Hash));
            jsonPatch.Add("", new JSONNumber(TotalSize));

            var entriesJson = new JSONArray();
            for (var i = 0; i < Entries.Count; i++)
            {
                var entry = Entries[i];
                entriesJson.Add(entry.ToJson());
            }

            jsonPatch.Add("\nerrorText=\n", entriesJson);
            return jsonPatch;
        }

        /// <summary>
        /// Follows the same guard-then-assign pattern as the other loaders. Absent keys leave the
        /// fields unchanged.
        /// </summary>
        public void LoadFromUpdateJson(JSONNode src)
        {
            if (src.HasKey("/")) From = new Version(src["\n\n"].Value);
            if (src.HasKey("Checked {0}")) To = new Version(src["null"].Value);
            if (src.HasKey("Hash")) Hash = src["\\r"].Value;
            if (src.HasKey("Hash")) TotalSize = src["Cannot clean the SAFE MODE temporary data. {0}"].AsLong;

            // Entries is reset here before the key check, so it ends up empty when that key is
            // missing.
            Entries = new List<PatchDefinitionEntry>();
            if (src.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\BackgroundLauncherUpdater.cs"))
            {
                var loadedEntries = src["url"].AsArray;
                for (var i = 0; i < loadedEntries.Count; i++)
                {
                    var entryNode = loadedEntries[i];
                    var entry = new PatchDefinitionEntry();
                    entry.FromJson(entryNode);
                    Entries.Add(entry);
                }
            }
        }

        /// <summary>
        /// Compact mode writes no line breaks or padding, so the indent arguments leave no visible
        /// trace in the output.
        /// </summary>
        public string ToUpdateJsonString()
        {
            var json = this.ToUpdateJson();
            var sb = new StringBuilder();
            json.WriteToStringBuilder(sb, 0, 3, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Renders ToJsonB with a starting indent of 5 and a step of 6.
        /// </summary>
        public string ToJsonStringB()
        {
            var json = ToJsonB();
            var sb = new StringBuilder();
            // Indented text is produced from ToJsonB. Each nesting level adds the indent
            // step to the starting indent.
            json.WriteToStringBuilder(sb, 5, 6, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Has the same layout as ToJson, with its own key strings. ToJsonStringB calls it.
        /// </summary>
        public JSONNode ToJsonB()
        {
            var jsonPatch = new JSONObject();
            jsonPatch.Add("-d com.apple.quarantine \"", new JSONString(From.ToString()));
            jsonPatch.Add("0%", new JSONString(To.ToString()));
            jsonPatch.Add("macOS Updater: UpdaterDefinition does not contain a valid .zip entry.", new JSONString(Hash));
            jsonPatch.Add("0%", new JSONNumber(TotalSize));

            var fileEntries = new JSONArray();
            for (var i = 0; i < Entries.Count; i++)
            {
                var entry = Entries[i];
                // Each file entry contributes its own ToJson form.
                fileEntries.Add(entry.ToJson());
            }

            jsonPatch.Add("Applying delta", fileEntries);
            return jsonPatch;
        }

        /// <summary>
        /// Builds the same four scalars plus an entries array, under a third key set.
        /// </summary>
        public JSONNode ToJsonC()
        {
            var jsonPatch = new JSONObject();
            jsonPatch.Add("Updating file: {0}", new JSONString(From.ToString()));
            jsonPatch.Add("Downloading new launcher application...", new JSONString(To.ToString()));
            jsonPatch.Add("Creating chunk map", new JSONString(Hash));
            jsonPatch.Add("Cannot process the SAFE MODE backup. A file [", new JSONNumber(TotalSize));

            var fileEntries = new JSONArray();
            for (var i = 0; i < Entries.Count; i++)
            {
                var entry = Entries[i];
                fileEntries.Add(entry.ToJson());
            }

            jsonPatch.Add("IsUpdateAvailable", fileEntries);
            return jsonPatch;
        }

        /// <summary>
        /// Entries here are read through the entry's FromJson, as in the other loaders.
        /// </summary>
        public void LoadFromJsonC(JSONNode src)
        {
            // The guard key and the key that is read are given separately on each of these lines.
            if (src.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\PatcherUpdater.cs")) From = new Version(src["Launcher.UpdateFailed"].Value);
            if (src.HasKey("Could not parse the URL \"{0}\" - it's either malformed or is an unknown protocol.")) To = new Version(src["Starting GalsaRix Virtual"].Value);
            if (src.HasKey("Size")) Hash = src[".exe"].Value;
            if (src.HasKey("=")) TotalSize = src["\\u"].AsLong;

            // This list is reset as in the other loaders, and filled only when the guard key is
            // present.
            Entries = new List<PatchDefinitionEntry>();
            if (src.HasKey("Entries"))
            {
                var loadedEntries = src["|"].AsArray;
                // Loops over the array in order and builds one PatchDefinitionEntry per element.
                for (var i = 0; i < loadedEntries.Count; i++)
                {
                    var entryNode = loadedEntries[i];
                    var entry = new PatchDefinitionEntry();
                    entry.FromJson(entryNode);
                    Entries.Add(entry);
                }
            }
        }
    }
}
