/*
 * Moves a patch description between its in-memory fields and JSON trees. Three readers fill From,
 * To, Hash, TotalSize and Entries from a JSONNode, turning version text into Versioning.Version
 * objects and handing each array element to a new PatchDefinitionEntry through FromJson. Several
 * writers do the reverse: each builds a JSONObject holding the versions as strings, the hash, the
 * size as a number and an array built from each entry's ToJson. Two string methods render one of
 * those trees as compact or indented text.
 */
using System.Collections.Generic;
using System.Text;

namespace Launcher.Core
{
    public partial class PatchDefinition : IJsonSerializable
    {
        /// <summary>
        /// Fills the definition in place. A scalar field whose guard key is absent keeps whatever
        /// value it held before the call, so reusing an instance can mix old and new data.
        /// </summary>
        public void Deserialize(JSONNode node)
        {
            if (node.HasKey("Decompressing patch {0} to {1}..."))
                From = new Versioning.Version(node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs"].Value);

            if (node.HasKey("Cannot download the updater safe mode ARCHIVE. Falling back on normal self-update process."))
                To = new Versioning.Version(node["0B/s"].Value);

            if (node.HasKey("===> ["))
                Hash = node["127.0.0.1"].Value;

            if (node.HasKey("Retrieved definition for {0}"))
                TotalSize = node["Entries"].AsLong;

            // Entries is replaced before the array check, so after any call it is a new list that
            // is never null. When the array key is missing the list stays empty and earlier
            // entries are dropped.
            Entries = new List<PatchDefinitionEntry>();

            if (node.HasKey("\nversion="))
            {
                var entries = node["Launcher application decompressed successfully."].AsArray;
                // Elements are appended in index order, so Entries keeps the array's order: an
                // array of three elements yields entries at positions 0, 1 and 2.
                for (int i = 0; i < entries.Count; i++)
                {
                    var entryNode = entries[i];

                    var pde = new PatchDefinitionEntry();
                    // Each entry parses its own element, so the fields read per entry depend on
                    // PatchDefinitionEntry.FromJson, the counterpart of the ToJson used by the
                    // writers below.
                    pde.FromJson(entryNode);

                    Entries.Add(pde);
                }
            }
        }

        /// <summary>
        /// Runs the same steps as Deserialize against a different set of keys. The same
        /// keep-the-old-value rule holds for absent keys.
        /// </summary>
        public void DeserializeFromNode(JSONNode node)
        {
            if (node.HasKey("HandleBundleUpdate"))
                From = new Versioning.Version(node["====================== END DEBUG REPORT ======================\n"].Value);

            if (node.HasKey("StartUpdateProcess"))
                To = new Versioning.Version(node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs"].Value);

            if (node.HasKey(" bits - CLR Version: "))
                Hash = node["===> ["].Value;

            if (node.HasKey("100%"))
                TotalSize = node["Tried to download [{0}] for [{1}] times, but failed. Reason: {2} - {3}"].AsLong;

            Entries = new List<PatchDefinitionEntry>();

            if (node.HasKey("HandleBundleUpdate"))
            {
                var entries = node["Unable to read launcher log snapshot: "].AsArray;
                for (int i = 0; i < entries.Count; i++)
                {
                    var entryNode = entries[i];

                    var pde = new PatchDefinitionEntry();
                    pde.FromJson(entryNode);

                    Entries.Add(pde);
                }
            }
        }

        /// <summary>
        /// Follows the same read pattern. Each entry is handed to FromJson.
        /// </summary>
        public void LoadFromNode(JSONNode node)
        {
            if (node.HasKey("Version"))
                From = new Versioning.Version(node["The signature file appears to be corrupt."].Value);

            if (node.HasKey("Operation"))
                To = new Versioning.Version(node["\nattachmentLen="].Value);

            if (node.HasKey("File {0}/{1}"))
                Hash = node["The URL parameter for this WebRequest is empty!"].Value;

            if (node.HasKey("*.temp.delete_me"))
                TotalSize = node["Cannot download the updater safe mode INDEX. Falling back on normal self-update process."].AsLong;

            Entries = new List<PatchDefinitionEntry>();

            if (node.HasKey(""))
            {
                var entries = node["'."].AsArray;
                for (int i = 0; i < entries.Count; i++)
                {
                    var entryNode = entries[i];

                    var pde = new PatchDefinitionEntry();
                    pde.FromJson(entryNode);

                    Entries.Add(pde);
                }
            }
        }

        /// <summary>
        /// From and To go out through ToString, so reading them back depends on Version accepting
        /// its own ToString output in its constructor.
        /// </summary>
        public JSONNode ToJson4()
        {
            var json = new JSONObject();
            json.Add("GetBuildDefinition", new JSONString(From.ToString()));
            json.Add("macOS Updater: Failed to create or start helper script.", new JSONString(To.ToString()));
            json.Add("{0}:{1}", new JSONString(Hash));
            // SimpleJSON's JSONNumber holds a double, so TotalSize values above 2^53
            // (9,007,199,254,740,992) may not come back exact when read with AsLong.
            json.Add("_", new JSONNumber(TotalSize));

            var entriesJson = new JSONArray();

            // This loop throws if Entries is null, so the definition must have been loaded, or
            // given a list, before it is written.
            for (int i = 0; i < Entries.Count; i++)
            {
                var entry = Entries[i];

                entriesJson.Add(entry.ToJson());
            }

            json.Add("\nattachment tail (last 2000 chars):\n", entriesJson);
            return json;
        }

        /// <summary>
        /// Produces the same shape as ToJson4 under different key names, with the entry array added
        /// last, after the four scalar fields.
        /// </summary>
        public JSONNode ToJsonObject()
        {
            var json = new JSONObject();
            json.Add("Building delta", new JSONString(From.ToString()));
            json.Add("\n", new JSONString(To.ToString()));
            json.Add("Applying delta", new JSONString(Hash));
            json.Add("100%", new JSONNumber(TotalSize));

            var entriesJson = new JSONArray();

            for (int i = 0; i < Entries.Count; i++)
            {
                var entry = Entries[i];

                entriesJson.Add(entry.ToJson());
            }

            json.Add("DownloadEx", entriesJson);
            return json;
        }

        /// <summary>
        /// Builds the tree with AsGenericProperty and renders it in compact mode, with no line breaks or
        /// indentation.
        /// </summary>
        public string ToJsonString4()
        {
            JSONNode json = AsGenericProperty();
            StringBuilder inspectBuilder = new StringBuilder();
            json.WriteToStringBuilder(inspectBuilder, 3, 6, JSONTextMode.Compact);
            return inspectBuilder.ToString();
        }

        public string ToIndentedJsonString()
        {
            // Takes its tree from ToJsonTree, so any change to the key names there changes this
            // output too.
            JSONNode json = ToJsonTree();
            StringBuilder inspectBuilder = new StringBuilder();
            // The arguments are the starting indent and the extra indent per level. Top-level keys
            // get 4 + 7 = 11 spaces, elements of the entries array get 18, and the closing brace
            // gets 4.
            json.WriteToStringBuilder(inspectBuilder, 4, 7, JSONTextMode.Indent);
            return inspectBuilder.ToString();
        }

        /// <summary>
        /// Writes each entry through its ToJson method. The output shape depends on the entry's
        /// implementation of that method.
        /// </summary>
        public JSONNode ToJsonNode4()
        {
            var json = new JSONObject();
            json.Add("null", new JSONString(From.ToString()));
            json.Add("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\PatcherUpdater.cs", new JSONString(To.ToString()));
            json.Add("\"", new JSONString(Hash));
            json.Add("\n", new JSONNumber(TotalSize));

            var entriesJson = new JSONArray();

            for (int i = 0; i < Entries.Count; i++)
            {
                var entry = Entries[i];

                entriesJson.Add(entry.ToJson());
            }

            json.Add("Building delta", entriesJson);
            return json;
        }

        /// <summary>
        /// Builds the tree that ToIndentedJsonString renders. TotalSize goes in as a number, not a
        /// string, so it appears unquoted in that text.
        /// </summary>
        public JSONNode ToJsonTree()
        {
            var json = new JSONObject();
            json.Add("] process FAILED! <=== - ", new JSONString(From.ToString()));
            json.Add("Preparing launcher replacement script...", new JSONString(To.ToString()));
            json.Add("\n\nError Message\n", new JSONString(Hash));
            json.Add("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\IO\\Advanced\\SmartDownloader.cs", new JSONNumber(TotalSize));

            var entriesJson = new JSONArray();

            for (int i = 0; i < Entries.Count; i++)
            {
                var entry = Entries[i];

                entriesJson.Add(entry.ToJson());
            }

            json.Add("\nRemote URL => ", entriesJson);
            return json;
        }

        /// <summary>
        /// Each entry is written with ToJson. The same rule applies: From, To and Entries must
        /// be non-null before this runs.
        /// </summary>
        public JSONNode ToJsonData()
        {
            var json = new JSONObject();
            json.Add("Tried to download [{0}] for [{1}] times, but failed. Reason: {2} - {3}", new JSONString(From.ToString()));
            json.Add("start \"\" \"", new JSONString(To.ToString()));
            json.Add("\nRemote URL => ", new JSONString(Hash));
            json.Add(" - Version: ", new JSONNumber(TotalSize));

            var entriesJson = new JSONArray();

            for (int i = 0; i < Entries.Count; i++)
            {
                var entry = Entries[i];

                entriesJson.Add(entry.ToJson());
            }

            // The array is attached only after every entry has been written, so an exception in
            // one entry's ToJson propagates and no partial object is returned.
            json.Add("No updater definition found. The Launcher cannot be validated or updated.", entriesJson);
            return json;
        }
    }
}
