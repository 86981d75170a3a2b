using System;
using System.Text;

namespace Launcher.Core
{
    [Serializable]
    public class UpdaterDefinition : IJsonSerializable
    {
        /// <summary>
        /// Written as a JSON string and read back through the node's Value. Every reader sets it to
        /// string.Empty, not null, when its presence check for Version fails.
        /// </summary>
        public string Version;
        /// <summary>
        /// Every writer walks this array from index 0 to Length - 1 without a null check. It must
        /// be non-null and hold no null elements before any ToJSONObject variant runs, or
        /// Entries.Length or Entries[i].ToJSONObject throws. Every reader replaces it with a newly
        /// allocated array and never leaves it null.
        /// </summary>
        public UpdaterDefinitionEntry[] Entries;

        /// <summary>
        /// Builds the node with ToJSONObjectA and renders it in compact mode. In SimpleJSON's
        /// WriteToStringBuilder the two integers are the starting indent and the indent step, and
        /// compact mode adds no line breaks or spaces, so 4 and 8 leave the text unchanged.
        /// </summary>
        public string ToJSONStringA()
        {
            var node = ToJSONObjectA();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 4, 8, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Follows the same steps as FromJSON with its own key literals. It tests one key and then
        /// reads Version from another, so Version comes from the read key whenever the tested key
        /// exists.
        /// </summary>
        public void FromJSONA(JSONNode json)
        {
            if (json.HasKey("ProcessJob"))
            {
                this.Version = json["."].Value;
            }
            else
            {
                this.Version = string.Empty;
            }

            // When the tested key is absent, Entries becomes an empty array and the method returns
            // early. Version has already been set by this point, and no array lookup takes place.
            if (!json.HasKey("[{0}] with expected size of [{1}]. Found [{2}]"))
            {
                this.Entries = new UpdaterDefinitionEntry[0];
                return;
            }

            // The node under this key is used only when IsArray is true. An object, string or
            // number there leaves Entries as an empty array instead of failing.
            var arr = json["===> ["];
            if (arr.IsArray)
            {
                var list = arr.AsArray;
                // The array is sized to list.Count before filling, and slot i is filled from
                // list[i]. The resulting Entries therefore has the same count and order as the
                // JSON array: a three-element array gives Length 3.
                this.Entries = new UpdaterDefinitionEntry[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    // A fresh entry is created for each element and fills itself through its own
                    // ReadJson, so entries never share state.
                    var entry = new UpdaterDefinitionEntry();
                    entry.ReadJson(list[i]);
                    this.Entries[i] = entry;
                }
            }
            else
            {
                this.Entries = new UpdaterDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Renders ToJSONObjectI compactly. The indent arguments 4 and 0 have no effect in compact
        /// mode.
        /// </summary>
        public string ToJSONStringB()
        {
            var node = ToJSONObjectI();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 4, 0, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Builds the canonical form: a "Version" string member, then an "Entries" array holding
        /// each entry's own ToJSONObject in index order. For example, Version "1.2" with two
        /// entries gives {"Version":"1.2","Entries":[{…},{…}]}, and an empty Entries gives
        /// "Entries":[]. These are the keys FromJSON reads, so passing this node to FromJSON
        /// restores Version and the entry count.
        /// </summary>
        public JSONNode ToJSONObject()
        {
            var obj = new JSONObject();
            obj.Add("Version", JSONNode.FromString(Version));
            var arr = new JSONArray();
            // Entries.Length is read directly, so a null Entries, as after the parameterless
            // constructor, throws here.
            for (int i = 0; i < Entries.Length; i++)
            {
                arr.Add(Entries[i].ToJSONObject());
            }
            obj.Add("Entries", arr);
            return obj;
        }

        /// <summary>
        /// Uses the same pattern as FromJSON under its own literals. The key tested before reading
        /// Version differs from the key read, and the same is true for the entries array.
        /// </summary>
        public void FromJSONB(JSONNode json)
        {
            if (json.HasKey("Launcher update started. The update contains {0} operations."))
            {
                this.Version = json["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\LauncherUpdater.cs"].Value;
            }
            else
            {
                this.Version = string.Empty;
            }

            if (!json.HasKey("macOS Updater: Failed to download .app bundle zip from "))
            {
                this.Entries = new UpdaterDefinitionEntry[0];
                return;
            }

            var arr = json["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs"];
            if (arr.IsArray)
            {
                var list = arr.AsArray;
                this.Entries = new UpdaterDefinitionEntry[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    var entry = new UpdaterDefinitionEntry();
                    entry.ReadJson(list[i]);
                    this.Entries[i] = entry;
                }
            }
            else
            {
                this.Entries = new UpdaterDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Has the same shape as ToJSONObject, with one string member from Version and one array of
        /// entry objects, but under its own two key literals. ToJSONStringA, ToJSONStringD and
        /// ToJSONStringJ render this node.
        /// </summary>
        public JSONNode ToJSONObjectA()
        {
            var obj = new JSONObject();
            obj.Add("Downloaded and stored on disk [{0}/{1}] chunks in [{2}s] on [{3}] threads.", JSONNode.FromString(Version));
            var arr = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                arr.Add(Entries[i].ToJSONObject());
            }
            obj.Add("+x \"", arr);
            return obj;
        }

        /// <summary>
        /// Renders ToJSONObjectF compactly. The arguments 7 and 6 do not change compact output.
        /// </summary>
        public string ToJSONStringC()
        {
            var node = ToJSONObjectF();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 7, 6, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Has the same shape as ToJSONObject, with its own key literals. ToJSONStringL renders
        /// this node.
        /// </summary>
        public JSONNode ToJSONObjectB()
        {
            var obj = new JSONObject();
            obj.Add("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\Updater.cs", JSONNode.FromString(Version));
            var arr = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                arr.Add(Entries[i].ToJSONObject());
            }
            obj.Add("Adler32", arr);
            return obj;
        }

        /// <summary>
        /// Has the same shape as ToJSONObject, with its own key literals for the Version string and
        /// the entries array.
        /// </summary>
        public JSONNode ToJSONObjectC()
        {
            var obj = new JSONObject();
            obj.Add("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\PatcherUpdater.cs", JSONNode.FromString(Version));
            var arr = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                arr.Add(Entries[i].ToJSONObject());
            }
            obj.Add("Hash", arr);
            return obj;
        }

        /// <summary>
        /// Has the same shape as ToJSONObject, with its own key literals. ToJSONStringG renders
        /// this node.
        /// </summary>
        public JSONNode ToJSONObjectD()
        {
            var obj = new JSONObject();
            obj.Add("RelativePath", JSONNode.FromString(Version));
            var arr = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                arr.Add(Entries[i].ToJSONObject());
            }
            obj.Add("00", arr);
            return obj;
        }

        /// <summary>
        /// Renders ToJSONObjectA compactly, as ToJSONStringA does. Only the ignored indent
        /// arguments differ, so both methods return the same text for the same data.
        /// </summary>
        public string ToJSONStringD()
        {
            var node = ToJSONObjectA();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 0, 8, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Writes every entry from index 0 through entry.ToJSONObject. The output keeps the entry
        /// count, under its own key names.
        /// </summary>
        public JSONNode ToJSONObjectE()
        {
            // These key literals differ from "Version" and "Entries". FromJSON applied to this
            // node therefore finds neither key and yields Version string.Empty and an empty
            // Entries array.
            var obj = new JSONObject();
            obj.Add("null", JSONNode.FromString(Version));
            var arr = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                arr.Add(Entries[i].ToJSONObject());
            }
            obj.Add("IconFile=", arr);
            return obj;
        }

        /// <summary>
        /// The entries array is read from "Entries", but only after a different key passes the
        /// presence check. Version is likewise tested and read under two separate literals.
        /// </summary>
        public void FromJSONC(JSONNode json)
        {
            if (json.HasKey("sender="))
            {
                this.Version = json["The server does not support chunked downloading. Consider using a different downloader."].Value;
            }
            else
            {
                this.Version = string.Empty;
            }

            if (!json.HasKey("Process: "))
            {
                this.Entries = new UpdaterDefinitionEntry[0];
                return;
            }

            var arr = json["Entries"];
            if (arr.IsArray)
            {
                var list = arr.AsArray;
                this.Entries = new UpdaterDefinitionEntry[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    var entry = new UpdaterDefinitionEntry();
                    entry.ReadJson(list[i]);
                    this.Entries[i] = entry;
                }
            }
            else
            {
                this.Entries = new UpdaterDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Uses the same three-step pattern as FromJSON: set Version or default it, return early
        /// with an empty array, then fill Entries only from an array node. Each step uses its own
        /// key literals.
        /// </summary>
        public void FromJSOND(JSONNode json)
        {
            if (json.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Launcher.cs"))
            {
                this.Version = json["UpdateCompleted"].Value;
            }
            else
            {
                this.Version = string.Empty;
            }

            if (!json.HasKey("*"))
            {
                this.Entries = new UpdaterDefinitionEntry[0];
                return;
            }

            var arr = json["LauncherErrorReporter send succeeded. HTTP "];
            if (arr.IsArray)
            {
                var list = arr.AsArray;
                this.Entries = new UpdaterDefinitionEntry[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    var entry = new UpdaterDefinitionEntry();
                    entry.ReadJson(list[i]);
                    this.Entries[i] = entry;
                }
            }
            else
            {
                this.Entries = new UpdaterDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Renders ToJSONObjectF compactly. The arguments 5 and 0 do not change the output.
        /// </summary>
        public string ToJSONStringE()
        {
            var node = ToJSONObjectF();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 5, 0, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Renders the canonical ToJSONObject compactly. This text carries the "Version" and
        /// "Entries" keys that FromJSON reads, so parsing it back and calling FromJSON restores
        /// Version and the entry count.
        /// </summary>
        public string ToJSONStringF()
        {
            var node = ToJSONObject();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 2, 4, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Renders ToJSONObjectD compactly, with indent arguments that compact mode ignores.
        /// </summary>
        public string ToJSONStringG()
        {
            var node = ToJSONObjectD();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 5, 0, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Renders ToJSONObjectF in indent mode with a start of 6 and a step of 6. The top-level
        /// members sit at 12 spaces and the entry objects inside the array at 18. The closing brace
        /// is indented by 6 spaces.
        /// </summary>
        public string ToJSONStringH()
        {
            var node = ToJSONObjectF();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 6, 6, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Uses the same read pattern under its own literals. The array key here is the same one
        /// FromJSONA reads, but the key tested before reading it is different.
        /// </summary>
        public void FromJSONE(JSONNode json)
        {
            if (json.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs"))
            {
                this.Version = json["HandleBundleUpdate"].Value;
            }
            else
            {
                this.Version = string.Empty;
            }

            if (!json.HasKey("Unable to read launcher log snapshot: "))
            {
                this.Entries = new UpdaterDefinitionEntry[0];
                return;
            }

            var arr = json["===> ["];
            if (arr.IsArray)
            {
                var list = arr.AsArray;
                this.Entries = new UpdaterDefinitionEntry[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    var entry = new UpdaterDefinitionEntry();
                    entry.ReadJson(list[i]);
                    this.Entries[i] = entry;
                }
            }
            else
            {
                this.Entries = new UpdaterDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Renders the canonical ToJSONObject in indent mode with a start of 2 and a step of 2.
        /// "Version" and "Entries" sit at 4 spaces, the entries inside the array at 6, and the
        /// closing brace at 2. This is the readable counterpart of ToJSONStringF.
        /// </summary>
        public string ToJSONStringI()
        {
            var node = ToJSONObject();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 2, 2, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Renders ToJSONObjectA in indent mode with a start of 8 and a step of 0. Each nesting
        /// level adds nothing, so the top-level members and the nested array elements all sit at 8
        /// spaces.
        /// </summary>
        public string ToJSONStringJ()
        {
            var node = ToJSONObjectA();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 8, 0, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Has the same shape as ToJSONObject, with its own key literals. ToJSONStringC,
        /// ToJSONStringE, ToJSONStringH and ToJSONStringK all render this node.
        /// </summary>
        public JSONNode ToJSONObjectF()
        {
            var obj = new JSONObject();
            obj.Add("The response stream for ", JSONNode.FromString(Version));
            var arr = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                arr.Add(Entries[i].ToJSONObject());
            }
            obj.Add("Attributes", arr);
            return obj;
        }

        /// <summary>
        /// Is the canonical reader, used by IJsonSerializable.FromJsonNode.
        /// {"Version":"1.0","Entries":[{…},{…}]} yields Version "1.0" and two entries.
        /// {"Entries":5} yields Version string.Empty and an empty array, and {} yields the same.
        /// Both fields are always reassigned, so nothing from a previous load survives.
        /// </summary>
        public void FromJSON(JSONNode json)
        {
            if (json.HasKey("Version"))
            {
                // Value returns the node's text, so a non-string JSON value under "Version" is
                // still stored as text.
                this.Version = json["Version"].Value;
            }
            else
            {
                this.Version = string.Empty;
            }

            // A missing "Entries" key and a non-array "Entries" both end with a zero-length array.
            // Callers can therefore read Entries.Length without a null check after any call to
            // FromJSON.
            if (!json.HasKey("Entries"))
            {
                this.Entries = new UpdaterDefinitionEntry[0];
                return;
            }

            var arr = json["Entries"];
            if (arr.IsArray)
            {
                var list = arr.AsArray;
                this.Entries = new UpdaterDefinitionEntry[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    var entry = new UpdaterDefinitionEntry();
                    entry.ReadJson(list[i]);
                    this.Entries[i] = entry;
                }
            }
            else
            {
                this.Entries = new UpdaterDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Has the same shape as ToJSONObject: the Version string under one key literal and the
        /// entries array under another.
        /// </summary>
        public JSONNode ToJSONObjectG()
        {
            var obj = new JSONObject();
            obj.Add("/Contents/MacOS/", JSONNode.FromString(Version));
            var arr = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                arr.Add(Entries[i].ToJSONObject());
            }
            obj.Add("\nGetRemotePatchesIndexUrl() => ", arr);
            return obj;
        }

        /// <summary>
        /// Has the same shape as ToJSONObject, with its own key literals. ToJSONStringM renders
        /// this node.
        /// </summary>
        public JSONNode ToJSONObjectH()
        {
            var obj = new JSONObject();
            obj.Add("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\Repairer.cs", JSONNode.FromString(Version));
            var arr = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                arr.Add(Entries[i].ToJSONObject());
            }
            obj.Add("\"", arr);
            return obj;
        }

        /// <summary>
        /// Uses the same read pattern under its own literals. Version is read from one key after
        /// another key passes the check, and the array is read from a third key after a fourth
        /// passes.
        /// </summary>
        public void FromJSONF(JSONNode json)
        {
            if (json.HasKey("] process INCOMPLETE: restart is needed! <==="))
            {
                this.Version = json["null"].Value;
            }
            else
            {
                this.Version = string.Empty;
            }

            if (!json.HasKey("Downloading file: "))
            {
                this.Entries = new UpdaterDefinitionEntry[0];
                return;
            }

            var arr = json["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\IO\\Advanced\\Chunked\\ChunkedDownloader.cs"];
            if (arr.IsArray)
            {
                var list = arr.AsArray;
                this.Entries = new UpdaterDefinitionEntry[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    var entry = new UpdaterDefinitionEntry();
                    entry.ReadJson(list[i]);
                    this.Entries[i] = entry;
                }
            }
            else
            {
                this.Entries = new UpdaterDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Uses the same pattern under its own literals. The early return leaves Entries empty
        /// whenever the second tested key is absent, whatever the read key holds.
        /// </summary>
        public void FromJSONG(JSONNode json)
        {
            if (json.HasKey("UpdateRestartNeeded"))
            {
                this.Version = json["GetLocalFiles"].Value;
            }
            else
            {
                this.Version = string.Empty;
            }

            if (!json.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\IO\\Advanced\\SmartDownloader.cs"))
            {
                this.Entries = new UpdaterDefinitionEntry[0];
                return;
            }

            var arr = json["====================== END DEBUG REPORT ======================\n"];
            if (arr.IsArray)
            {
                var list = arr.AsArray;
                this.Entries = new UpdaterDefinitionEntry[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    var entry = new UpdaterDefinitionEntry();
                    entry.ReadJson(list[i]);
                    this.Entries[i] = entry;
                }
            }
            else
            {
                this.Entries = new UpdaterDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Renders ToJSONObjectF in indent mode with a start of 1 and a step of 7. The top-level
        /// members sit at 8 spaces, the array's entry objects at 15, and the closing brace at 1.
        /// </summary>
        public string ToJSONStringK()
        {
            var node = ToJSONObjectF();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 1, 7, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Leaves Version and Entries null. A FromJSON variant or a direct assignment must run
        /// before any ToJSONObject or ToJSONString method.
        /// </summary>
        public UpdaterDefinition()
        { }

        /// <summary>
        /// Renders ToJSONObjectB compactly. The arguments 6 and 2 do not change the output.
        /// </summary>
        public string ToJSONStringL()
        {
            var node = ToJSONObjectB();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 6, 2, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Uses the same read pattern with its own literals. Its array key is the one FromJSONB
        /// reads, while the key tested first is different.
        /// </summary>
        public void FromJSONH(JSONNode json)
        {
            if (json.HasKey("ERR"))
            {
                this.Version = json["RelativePath"].Value;
            }
            else
            {
                this.Version = string.Empty;
            }

            if (!json.HasKey("Initialize"))
            {
                this.Entries = new UpdaterDefinitionEntry[0];
                return;
            }

            var arr = json["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs"];
            if (arr.IsArray)
            {
                var list = arr.AsArray;
                this.Entries = new UpdaterDefinitionEntry[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    var entry = new UpdaterDefinitionEntry();
                    entry.ReadJson(list[i]);
                    this.Entries[i] = entry;
                }
            }
            else
            {
                this.Entries = new UpdaterDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Has the same shape as ToJSONObject, with its own key literals. ToJSONStringB renders
        /// this node.
        /// </summary>
        public JSONNode ToJSONObjectI()
        {
            var obj = new JSONObject();
            obj.Add("\nStage: ", JSONNode.FromString(Version));
            var arr = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                arr.Add(Entries[i].ToJSONObject());
            }
            obj.Add("LastWriting", arr);
            return obj;
        }

        /// <summary>
        /// Uses the same read pattern. The entries check here uses the key that FromJSONF tests
        /// before reading Version.
        /// </summary>
        public void FromJSONI(JSONNode json)
        {
            if (json.HasKey("Unknown read error"))
            {
                this.Version = json["2.6.3"].Value;
            }
            else
            {
                this.Version = string.Empty;
            }

            if (!json.HasKey("] process INCOMPLETE: restart is needed! <==="))
            {
                this.Entries = new UpdaterDefinitionEntry[0];
                return;
            }

            var arr = json["macOS Updater: Failed to create or start helper script."];
            if (arr.IsArray)
            {
                var list = arr.AsArray;
                this.Entries = new UpdaterDefinitionEntry[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    var entry = new UpdaterDefinitionEntry();
                    entry.ReadJson(list[i]);
                    this.Entries[i] = entry;
                }
            }
            else
            {
                this.Entries = new UpdaterDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Renders ToJSONObjectH compactly, with indent arguments that compact mode ignores.
        /// </summary>
        public string ToJSONStringM()
        {
            var node = ToJSONObjectH();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 7, 8, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Uses the same read pattern under its own literals. The array is taken from the key that
        /// FromJSONE reads Version from.
        /// </summary>
        public void FromJSONJ(JSONNode json)
        {
            if (json.HasKey("pro"))
            {
                this.Version = json[""].Value;
            }
            else
            {
                this.Version = string.Empty;
            }

            if (!json.HasKey("Updating process completed successfully!"))
            {
                this.Entries = new UpdaterDefinitionEntry[0];
                return;
            }

            var arr = json["HandleBundleUpdate"];
            if (arr.IsArray)
            {
                var list = arr.AsArray;
                this.Entries = new UpdaterDefinitionEntry[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    var entry = new UpdaterDefinitionEntry();
                    entry.ReadJson(list[i]);
                    this.Entries[i] = entry;
                }
            }
            else
            {
                this.Entries = new UpdaterDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Callers that go through IJsonSerializable always get the canonical ToJSONObject. Its
        /// "Version" and "Entries" keys are the ones FromJsonNode reads, so a save and load through
        /// the interface agree.
        /// </summary>
        JSONNode IJsonSerializable.ToJsonNode()
        {
            return ToJSONObject();
        }

        /// <summary>
        /// Routes to the canonical FromJSON, so loading through the interface always resets both
        /// fields, with defaults for missing or non-array input.
        /// </summary>
        void IJsonSerializable.FromJsonNode(JSONNode node)
        {
            FromJSON(node);
        }
    }
}
