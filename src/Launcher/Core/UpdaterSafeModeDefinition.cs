/*
 * Holds an archive name and an executable name, and converts the pair to and from SimpleJSON nodes
 * and JSON text. ToJson writes a two-entry object keyed by the field names, and FromJson reads
 * those same two keys back. The explicit IJsonSerializable members route to exactly this pair, so
 * a definition written through the interface can be read back through it. The numbered ToJsonNodeN
 * builders write the same two fields under other literal keys, each ToJsonStringN renders one
 * builder's object as text, and each FromJsonNodeN sets fields only when a tested key is present.
 * The two public fields are the only shared state, and no call order is required.
 */
using System;

namespace Launcher.Core
{
    /// <summary>
    /// The attribute marks the type for .NET serialization of its public fields; the JSON members
    /// below are a separate path over the same two fields.
    /// </summary>
    [Serializable]
    public class UpdaterSafeModeDefinition : IJsonSerializable
    {
        /// <summary>
        /// Null on a new instance until a caller or a FromJson* method sets it; every ToJsonNode*
        /// builder writes it as the first entry.
        /// </summary>
        public string ArchiveName;
        /// <summary>
        /// Null on a new instance like ArchiveName; every ToJsonNode* builder writes it as the
        /// second entry.
        /// </summary>
        public string ExecutableToRun;

        /// <summary>
        /// Builds a fresh object with ArchiveName under the first literal key and ExecutableToRun
        /// under the second. Neither key is a field name, so FromJson finds nothing to read in this
        /// object. ToJsonString3 renders it.
        /// </summary>
        public JSONNode ToJsonNode1()
        {
            var value = new JSONObject();
            value.Add(
                "D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs",
                new JSONString(ArchiveName));
            value.Add(
                "",
                new JSONString(ExecutableToRun));
            return value;
        }

        /// <summary>
        /// Renders ToJsonNode8's object rather than ToJsonNode1's. The two integers are the
        /// starting indent and the indent step, which the writer applies only in Indent mode, so 1
        /// and 8 add no whitespace here and the text is a single line shaped like
        /// {"key1":"a","key2":"b"}.
        /// </summary>
        public string ToJsonString1()
        {
            var node = ToJsonNode8();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 1, 8, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Same two fields under a different pair of literal keys. The second key contains a
        /// newline, which the writer emits as the escape \n inside the key's quotes. ToJsonString7,
        /// 19, 20 and 23 all render this object.
        /// </summary>
        public JSONNode ToJsonNode2()
        {
            var value = new JSONObject();
            value.Add(
                "Initialize",
                new JSONString(ArchiveName));
            value.Add(
                "\nRemote URL => ",
                new JSONString(ExecutableToRun));
            return value;
        }

        /// <summary>
        /// Each field is assigned only when its tested key exists, and the value is then read from
        /// a different key. For a key the object lacks, SimpleJSON's indexer returns a placeholder
        /// whose Value is an empty string, so the field becomes "" rather than keeping its old
        /// value; when the tested key is absent, the field is left unchanged.
        /// </summary>
        public void FromJsonNode1(JSONNode node)
        {
            if (node.HasKey(""))
            {
                ArchiveName = node["Fixed attributes for {0}"].Value;
            }
            if (node.HasKey("Patches"))
            {
                ExecutableToRun = node[".patch"].Value;
            }
        }

        /// <summary>
        /// Renders ToJsonNode4 compactly; as with every Compact call here, the indent numbers 5 and
        /// 8 have no effect on the text.
        /// </summary>
        public string ToJsonString2()
        {
            var node = ToJsonNode4();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 5, 8, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Uses nameof, so the keys follow the field names and stay in step with FromJson if a
        /// field is renamed. Example: ArchiveName "a.zip" and ExecutableToRun "run" give an object
        /// whose compact text is {"ArchiveName":"a.zip","ExecutableToRun":"run"}.
        /// </summary>
        public JSONNode ToJson()
        {
            var value = new JSONObject();
            value.Add(
                nameof(ArchiveName),
                new JSONString(ArchiveName));
            value.Add(
                nameof(ExecutableToRun),
                new JSONString(ExecutableToRun));
            return value;
        }

        /// <summary>
        /// Follows the same pattern as FromJsonNode1: a field is set only when its tested key is
        /// present, and the value comes from a second key.
        /// </summary>
        public void FromJsonNode2(JSONNode node)
        {
            if (node.HasKey("Current version file cannot be read. Error: "))
            {
                ArchiveName = node["DeleteOldFile"].Value;
            }
            if (node.HasKey("\nGetRemoteUpdaterSafeModeIndexUrl() => "))
            {
                ExecutableToRun = node["RelativePath"].Value;
            }
        }

        /// <summary>
        /// Another pair of literal keys for the two fields; ToJsonString12 and ToJsonString21
        /// render it in Indent mode.
        /// </summary>
        public JSONNode ToJsonNode3()
        {
            var value = new JSONObject();
            value.Add(
                "D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\Repairer.cs",
                new JSONString(ArchiveName));
            value.Add(
                "RelativePath",
                new JSONString(ExecutableToRun));
            return value;
        }

        /// <summary>
        /// Compact text of ToJsonNode1; the 2 and 0 have no effect in this mode.
        /// </summary>
        public string ToJsonString3()
        {
            var node = ToJsonNode1();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 2, 0, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Presence of each tested key decides whether that field is overwritten; otherwise the
        /// field keeps whatever value it had.
        /// </summary>
        public void FromJsonNode3(JSONNode node)
        {
            if (node.HasKey("SetCurrentVersion"))
            {
                ArchiveName = node["[InternetShortcut]"].Value;
            }
            if (node.HasKey("runas"))
            {
                ExecutableToRun = node["{0}:{1}"].Value;
            }
        }

        /// <summary>
        /// Indented text of ToJsonNode6. With start 6 and step 2, each entry goes on its own line
        /// indented 8 spaces (6 + 2), keys and values are joined by " : ", and the closing brace
        /// sits on a new line indented 6 spaces.
        /// </summary>
        public string ToJsonString4()
        {
            var node = ToJsonNode6();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 6, 2, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// Same check-then-read pattern; the two fields are handled independently, so one can
        /// change while the other stays as it was.
        /// </summary>
        public void FromJsonNode4(JSONNode node)
        {
            if (node.HasKey("'\r\n            TRASHED_APP='"))
            {
                ArchiveName = node["Network is not available or connectivity is low/weak... Please check your connection."].Value;
            }
            if (node.HasKey("The delta file appears to be corrupt."))
            {
                ExecutableToRun = node["\nRemote URL => "].Value;
            }
        }

        /// <summary>
        /// Indent mode on ToJsonNode11 with start 5 and step 5: entries are indented 10 spaces and
        /// the closing brace 5.
        /// </summary>
        public string ToJsonString5()
        {
            var node = ToJsonNode11();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 5, 5, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// Compact text of ToJson. This is the one string form whose keys FromJson recognises, so
        /// parsing this text back into a node and passing it to FromJson restores both fields.
        /// </summary>
        public string ToJsonString6()
        {
            var node = ToJson();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 2, 2, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Sets ArchiveName and ExecutableToRun from separate tested keys; if neither tested key
        /// exists, the call changes nothing.
        /// </summary>
        public void FromJsonNode5(JSONNode node)
        {
            if (node.HasKey("]"))
            {
                ArchiveName = node["The URL parameter for this WebRequest is empty!"].Value;
            }
            if (node.HasKey(""))
            {
                ExecutableToRun = node["Attributes"].Value;
            }
        }

        /// <summary>
        /// Compact rendering of ToJsonNode2; the newline in its second key comes out escaped, so
        /// the result is still one line.
        /// </summary>
        public string ToJsonString7()
        {
            var node = ToJsonNode2();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 0, 5, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// ToJsonNode13 in Indent mode, start 7 and step 4: entries are indented 11 spaces and the
        /// closing brace 7.
        /// </summary>
        public string ToJsonString8()
        {
            var node = ToJsonNode13();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 7, 4, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// Builds the object that ToJsonString2 and ToJsonString10 render, again with both fields
        /// as string values.
        /// </summary>
        public JSONNode ToJsonNode4()
        {
            var value = new JSONObject();
            value.Add(
                "GetBuildDefinition",
                new JSONString(ArchiveName));
            value.Add(
                "Current version file cannot be read. Error: ",
                new JSONString(ExecutableToRun));
            return value;
        }

        /// <summary>
        /// Builds a third variant of the two-entry object; each call allocates a new JSONObject, so
        /// changes to the returned node never reach the fields.
        /// </summary>
        public JSONNode ToJsonNode5()
        {
            var value = new JSONObject();
            value.Add(
                "Repairing process completed. Checked {0} files, repaired {1} files, skipped {2} files.",
                new JSONString(ArchiveName));
            value.Add(
                " - Type: ",
                new JSONString(ExecutableToRun));
            return value;
        }

        /// <summary>
        /// Same conditional pattern: the tested key only gates the assignment, and the value is
        /// taken from the second key.
        /// </summary>
        public void FromJsonNode6(JSONNode node)
        {
            if (node.HasKey(" - Memory: "))
            {
                ArchiveName = node["true"].Value;
            }
            if (node.HasKey("CreateBackupForOldLauncherFiles"))
            {
                ExecutableToRun = node["GalsaRix Virtual main application"].Value;
            }
        }

        /// <summary>
        /// Second Indent rendering of ToJsonNode11, with start 2 and step 6: entries are indented 8
        /// spaces and the closing brace 2.
        /// </summary>
        public string ToJsonString9()
        {
            var node = ToJsonNode11();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 2, 6, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// Each assignment needs its own tested key; the value read for ArchiveName comes from the
        /// indexer with an empty literal key.
        /// </summary>
        public void FromJsonNode7(JSONNode node)
        {
            if (node.HasKey("\\n"))
            {
                ArchiveName = node[""].Value;
            }
            if (node.HasKey("Added new file: {0}"))
            {
                ExecutableToRun = node["+x \""].Value;
            }
        }

        /// <summary>
        /// Builds the object that ToJsonString4 (indented) and ToJsonString18 (compact) render.
        /// </summary>
        public JSONNode ToJsonNode6()
        {
            var value = new JSONObject();
            value.Add(
                "",
                new JSONString(ArchiveName));
            value.Add(
                "Size",
                new JSONString(ExecutableToRun));
            return value;
        }

        /// <summary>
        /// Conditional reads as above; a node holding both tested keys updates both fields in one
        /// call.
        /// </summary>
        public void FromJsonNode8(JSONNode node)
        {
            if (node.HasKey("Creating chunk map"))
            {
                ArchiveName = node["Installed {0}"].Value;
            }
            if (node.HasKey("Building signatures"))
            {
                ExecutableToRun = node["\nRemote URL => "].Value;
            }
        }

        /// <summary>
        /// Compact text of ToJsonNode4, identical in content to ToJsonString2 because indent
        /// numbers are ignored in this mode.
        /// </summary>
        public string ToJsonString10()
        {
            var node = ToJsonNode4();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 1, 0, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Leaves both fields null so a caller can create an empty definition and fill it through
        /// FromJson or direct assignment.
        /// </summary>
        public UpdaterSafeModeDefinition() {}

        /// <summary>
        /// ArchiveName is set only when the first tested key is present, and ExecutableToRun only
        /// when the second is; the value for ExecutableToRun comes from the empty literal key.
        /// </summary>
        public void FromJsonNode9(JSONNode node)
        {
            if (node.HasKey("TryDownloadUpdaterSafeModeIndex"))
            {
                ArchiveName = node["*/*"].Value;
            }
            if (node.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\IO\\Advanced\\Chunked\\ChunkedDownloader.IDownloader.cs"))
            {
                ExecutableToRun = node[""].Value;
            }
        }

        /// <summary>
        /// Builds the object rendered by ToJsonString24; both keys are plain literals that the
        /// writer escapes as needed.
        /// </summary>
        public JSONNode ToJsonNode7()
        {
            var value = new JSONObject();
            value.Add(
                "\nType: ",
                new JSONString(ArchiveName));
            value.Add(
                "Adding new file: {0}",
                new JSONString(ExecutableToRun));
            return value;
        }

        /// <summary>
        /// ToJsonNode8 in Indent mode with start 2 and step 6: entries are indented 8 spaces and
        /// the closing brace 2.
        /// </summary>
        public string ToJsonString11()
        {
            var node = ToJsonNode8();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 2, 6, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// ToJsonNode3 indented with start 2 and step 3, so entries get 5 spaces and the closing
        /// brace 2.
        /// </summary>
        public string ToJsonString12()
        {
            var node = ToJsonNode3();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 2, 3, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// Its second key is a backslash followed by a quote, both of which the writer escapes in
        /// the output. ToJsonString1, 11, 13 and 22 render this object.
        /// </summary>
        public JSONNode ToJsonNode8()
        {
            var value = new JSONObject();
            value.Add(
                "] with expected hash of [",
                new JSONString(ArchiveName));
            value.Add(
                "\\\"",
                new JSONString(ExecutableToRun));
            return value;
        }

        /// <summary>
        /// Builds the object that ToJsonString25 renders; field values are wrapped in JSONString as
        /// in every builder here.
        /// </summary>
        public JSONNode ToJsonNode9()
        {
            var value = new JSONObject();
            value.Add(
                "Size",
                new JSONString(ArchiveName));
            value.Add(
                "Launcher update SAFE MODE: COMPLETED",
                new JSONString(ExecutableToRun));
            return value;
        }

        /// <summary>
        /// Same gated assignment; the keys read differ from the keys tested, so both must be
        /// present for the intended value to arrive.
        /// </summary>
        public void FromJsonNode10(JSONNode node)
        {
            if (node.HasKey("\nGetRemoteBuildsIndexUrl() => "))
            {
                ArchiveName = node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\BackgroundLauncherUpdater.cs"].Value;
            }
            if (node.HasKey("===> ["))
            {
                ExecutableToRun = node["-d com.apple.quarantine \""].Value;
            }
        }

        /// <summary>
        /// ToJsonNode8 indented with start 8 and step 2: entries are indented 10 spaces and the
        /// closing brace 8.
        /// </summary>
        public string ToJsonString13()
        {
            var node = ToJsonNode8();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 8, 2, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// ToJsonNode13 indented with start 8 and step 5: entries are indented 13 spaces and the
        /// closing brace 8.
        /// </summary>
        public string ToJsonString14()
        {
            var node = ToJsonNode13();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 8, 5, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// Compact text of ToJsonNode13, the same content that ToJsonString8 and ToJsonString14
        /// spread over several lines.
        /// </summary>
        public string ToJsonString15()
        {
            var node = ToJsonNode13();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 5, 7, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Compact text of ToJsonNode11; the 4 and 2 do not change the output.
        /// </summary>
        public string ToJsonString16()
        {
            var node = ToJsonNode11();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 4, 2, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Each field is updated only if its own tested key is present, leaving the other field
        /// untouched.
        /// </summary>
        public void FromJsonNode11(JSONNode node)
        {
            if (node.HasKey("_"))
            {
                ArchiveName = node["===> ["].Value;
            }
            if (node.HasKey("LauncherErrorReporter background send failure: "))
            {
                ExecutableToRun = node["Safe Mode file lock found. Deleting it and exiting Safe Mode."].Value;
            }
        }

        /// <summary>
        /// Produces the same text as ToJsonString6, because Compact mode ignores the 8 and 6.
        /// </summary>
        public string ToJsonString17()
        {
            var node = ToJson();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 8, 6, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Compact text of ToJsonNode6; the indented form of the same object is ToJsonString4.
        /// </summary>
        public string ToJsonString18()
        {
            var node = ToJsonNode6();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 4, 5, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Both assignments follow the check-then-read rule, with the value read from a key other
        /// than the one tested.
        /// </summary>
        public void FromJsonNode12(JSONNode node)
        {
            if (node.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\PatcherUpdater.cs"))
            {
                ArchiveName = node["00"].Value;
            }
            if (node.HasKey("Skipping old files cleanup because launcher restart is required."))
            {
                ExecutableToRun = node["Entries"].Value;
            }
        }

        /// <summary>
        /// A further key pair for the two fields; the result is a new object on every call.
        /// </summary>
        public JSONNode ToJsonNode10()
        {
            var value = new JSONObject();
            value.Add(
                "Context is set to dirty: updater restart required. The files ",
                new JSONString(ArchiveName));
            value.Add(
                "",
                new JSONString(ExecutableToRun));
            return value;
        }

        /// <summary>
        /// Gated reads as above; absent tested keys leave the corresponding field as it was.
        /// </summary>
        public void FromJsonNode13(JSONNode node)
        {
            if (node.HasKey("Downloading new launcher application..."))
            {
                ArchiveName = node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Launcher.cs"].Value;
            }
            if (node.HasKey("Preparing launcher replacement script..."))
            {
                ExecutableToRun = node[""].Value;
            }
        }

        /// <summary>
        /// Builds the object rendered by ToJsonString5, 9 and 16.
        /// </summary>
        public JSONNode ToJsonNode11()
        {
            var value = new JSONObject();
            value.Add(
                "/",
                new JSONString(ArchiveName));
            value.Add(
                "LastWriting",
                new JSONString(ExecutableToRun));
            return value;
        }

        /// <summary>
        /// Writes ArchiveName and ExecutableToRun under yet another pair of literal keys, in the
        /// same order as every builder.
        /// </summary>
        public JSONNode ToJsonNode12()
        {
            var value = new JSONObject();
            value.Add(
                "Attributes",
                new JSONString(ArchiveName));
            value.Add(
                "D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\PatcherUpdater.cs",
                new JSONString(ExecutableToRun));
            return value;
        }

        /// <summary>
        /// Compact rendering of ToJsonNode2; the 3 and 6 have no effect.
        /// </summary>
        public string ToJsonString19()
        {
            var node = ToJsonNode2();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 3, 6, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Same conditional assignment; tested and read keys differ for both fields.
        /// </summary>
        public void FromJsonNode14(JSONNode node)
        {
            if (node.HasKey("]"))
            {
                ArchiveName = node["virtual"].Value;
            }
            if (node.HasKey("desktop.ini"))
            {
                ExecutableToRun = node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\LauncherUpdater.cs"].Value;
            }
        }

        /// <summary>
        /// Builds the object that ToJsonString8, 14 and 15 render.
        /// </summary>
        public JSONNode ToJsonNode13()
        {
            var value = new JSONObject();
            value.Add(
                "D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\IO\\Advanced\\Chunked\\ChunkedDownloader.IDownloader.cs",
                new JSONString(ArchiveName));
            value.Add(
                "[LauncherErrorReporter DRY RUN] Would POST to https://api.sylaza.example/emailerror\nsender=",
                new JSONString(ExecutableToRun));
            return value;
        }

        /// <summary>
        /// ToJsonNode2 indented with start 7 and step 5: entries are indented 12 spaces and the
        /// closing brace 7.
        /// </summary>
        public string ToJsonString20()
        {
            var node = ToJsonNode2();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 7, 5, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// ToJsonNode3 indented with start 1 and step 3: entries are indented 4 spaces and the
        /// closing brace 1.
        /// </summary>
        public string ToJsonString21()
        {
            var node = ToJsonNode3();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 1, 3, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// Sets each field only when its tested key exists; values come from the second key of each
        /// pair.
        /// </summary>
        public void FromJsonNode15(JSONNode node)
        {
            if (node.HasKey("To"))
            {
                ArchiveName = node["StartUpdateProcess"].Value;
            }
            if (node.HasKey("*"))
            {
                ExecutableToRun = node[" : "].Value;
            }
        }

        /// <summary>
        /// Same pattern; a missing read key with a present tested key yields an empty string.
        /// </summary>
        public void FromJsonNode16(JSONNode node)
        {
            if (node.HasKey("] with expected hash of ["))
            {
                ArchiveName = node[" have been replaced."].Value;
            }
            if (node.HasKey("\nRemote URL => "))
            {
                ExecutableToRun = node["Starting GalsaRix Virtual"].Value;
            }
        }

        /// <summary>
        /// Compact text of ToJsonNode8, matching ToJsonString1 since the indent numbers are
        /// ignored.
        /// </summary>
        public string ToJsonString22()
        {
            var node = ToJsonNode8();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 8, 6, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Tests one key per field and reads the value from another, as in the other FromJsonNodeN
        /// methods.
        /// </summary>
        public void FromJsonNode17(JSONNode node)
        {
            if (node.HasKey(""))
            {
                ArchiveName = node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs"].Value;
            }
            if (node.HasKey("."))
            {
                ExecutableToRun = node["No updater definition found on remote server. The Launcher update will be skipped. Problem reference: "].Value;
            }
        }

        /// <summary>
        /// Independent gated assignments for the two fields.
        /// </summary>
        public void FromJsonNode18(JSONNode node)
        {
            if (node.HasKey("Retrieved current version: {0}"))
            {
                ArchiveName = node["100%"].Value;
            }
            if (node.HasKey("_"))
            {
                ExecutableToRun = node["The following files are not valid after debug validation: "].Value;
            }
        }

        /// <summary>
        /// Conditional reads as elsewhere; neither field changes unless its tested key is present.
        /// </summary>
        public void FromJsonNode19(JSONNode node)
        {
            if (node.HasKey("GalsaRix Virtual main application"))
            {
                ArchiveName = node["Chunk size cannot be exceed {0}"].Value;
            }
            if (node.HasKey("{0}-{1}"))
            {
                ExecutableToRun = node["] process COMPLETED! <==="].Value;
            }
        }

        /// <summary>
        /// Compact rendering of ToJsonNode2; 5 and 7 are ignored.
        /// </summary>
        public string ToJsonString23()
        {
            var node = ToJsonNode2();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 5, 7, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Both conditions test the same key, so the two fields are overwritten together or not at
        /// all.
        /// </summary>
        public void FromJsonNode20(JSONNode node)
        {
            if (node.HasKey("Hash"))
            {
                ArchiveName = node["JSON Parse: Quotation marks seems to be messed up."].Value;
            }
            if (node.HasKey("Hash"))
            {
                ExecutableToRun = node["0%"].Value;
            }
        }

        /// <summary>
        /// Each field needs its own tested key; the values then come from the second key of each
        /// pair.
        /// </summary>
        public void FromJsonNode21(JSONNode node)
        {
            if (node.HasKey(""))
            {
                ArchiveName = node["0"].Value;
            }
            if (node.HasKey("0B/s"))
            {
                ExecutableToRun = node["Download"].Value;
            }
        }

        /// <summary>
        /// ExecutableToRun is read from the key that ToJson uses for ArchiveName, so on ToJson
        /// output that passes the empty-key test it receives the archive name.
        /// </summary>
        public void FromJsonNode22(JSONNode node)
        {
            if (node.HasKey("TryDownloadUpdaterSafeModeArchive"))
            {
                ArchiveName = node["Hash"].Value;
            }
            if (node.HasKey(""))
            {
                ExecutableToRun = node["ArchiveName"].Value;
            }
        }

        /// <summary>
        /// ToJsonNode7 indented with start 5 and step 6: entries are indented 11 spaces and the
        /// closing brace 5.
        /// </summary>
        public string ToJsonString24()
        {
            var node = ToJsonNode7();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 5, 6, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// Reads exactly the keys ToJson writes, and a missing key leaves that field unchanged
        /// instead of clearing it. Example: with both fields previously set, the node
        /// {"ArchiveName":"b.zip"} changes ArchiveName to "b.zip" and keeps the old
        /// ExecutableToRun.
        /// </summary>
        public void FromJson(JSONNode node)
        {
            if (node.HasKey("ArchiveName"))
            {
                ArchiveName = node["ArchiveName"].Value;
            }
            if (node.HasKey("ExecutableToRun"))
            {
                ExecutableToRun = node["ExecutableToRun"].Value;
            }
        }

        /// <summary>
        /// ToJsonNode9 indented with start 3 and step 7: entries are indented 10 spaces and the
        /// closing brace 3.
        /// </summary>
        public string ToJsonString25()
        {
            var node = ToJsonNode9();
            var builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 3, 7, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// Builds a two-entry object with the fields in the usual order under its own literal keys.
        /// </summary>
        public JSONNode ToJsonNode14()
        {
            var value = new JSONObject();
            value.Add(
                "BravoZo",
                new JSONString(ArchiveName));
            value.Add(
                "DecompressSafeModeArchive",
                new JSONString(ExecutableToRun));
            return value;
        }

        /// <summary>
        /// Same gated assignment; ExecutableToRun is read from a key other than the one tested for
        /// it.
        /// </summary>
        public void FromJsonNode23(JSONNode node)
        {
            if (node.HasKey("UpdateCompleted"))
            {
                ArchiveName = node["false"].Value;
            }
            if (node.HasKey("true"))
            {
                ExecutableToRun = node["RelativePath"].Value;
            }
        }

        /// <summary>
        /// Builds one more key-pair variant; like the others it allocates a new object per call.
        /// </summary>
        public JSONNode ToJsonNode15()
        {
            var value = new JSONObject();
            value.Add(
                "Safe Mode file lock found. Deleting it and exiting Safe Mode.",
                new JSONString(ArchiveName));
            value.Add(
                "MHz (",
                new JSONString(ExecutableToRun));
            return value;
        }

        /// <summary>
        /// The interface's write path goes to ToJson, the builder keyed by field names.
        /// </summary>
        JSONNode IJsonSerializable.ToJsonNode()
        {
            return ToJson();
        }

        /// <summary>
        /// The interface's read path goes to FromJson, so the interface write and read paths use
        /// the same key names and reading back restores both fields.
        /// </summary>
        void IJsonSerializable.FromJsonNode(JSONNode node)
        {
            FromJson(node);
        }
    }
}
