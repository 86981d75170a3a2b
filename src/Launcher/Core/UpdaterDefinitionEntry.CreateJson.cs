/*
 * Maps an update entry's six properties (Operation, RelativePath, Attributes, LastWriting, Size,
 * Hash) to and from JSON nodes in several parallel variants. The CreateJson methods each build a
 * fresh JSONObject with one member per property, storing the two enums as integers, the timestamp
 * as formatted text and the rest as they are. The FromJson methods read a node back, assigning
 * each property only when its guard key exists. The ToJsonString methods render the node returned
 * by a matching ToJson method into text, differing only in layout. They share no state beyond the
 * entry's own properties, so they can be called in any order.
 */
using System;
using System.IO;
using System.Text;

namespace Launcher.Core
{
    public partial class UpdaterDefinitionEntry : IJsonSerializable
    {
        /// <summary>
        /// Serializes the node from ToJson into a single string, using a new StringBuilder on each
        /// call.
        /// </summary>
        public string ToJsonStringB()
        {
            JSONNode node = ToJson();
            var sb = new StringBuilder();
            // In Compact mode the writer emits no line breaks or indentation, so the two indent
            // arguments have no visible effect here.
            node.WriteToStringBuilder(sb, 2, 2, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Updates this entry in place rather than creating a new one; a property whose guard key
        /// is absent keeps its current value, so a node carrying only some keys changes only those
        /// properties.
        /// </summary>
        public void FromJsonB(JSONNode node)
        {
            if (node.HasKey("Update context initializing..."))
            {
                // The number is read as a long and cast straight to the enum type, without a check
                // that it names a defined PatchOperation member.
                Operation = (PatchOperation)node["Entries"].AsLong;
            }

            if (node.HasKey("Initialize"))
            {
                RelativePath = node["Attributes"].Value;
            }

            if (node.HasKey("Error trying to save file \"{0}\": {1}"))
            {
                // FileAttributes is a flags enum, so one number can stand for several flags: 33
                // becomes ReadOnly (1) plus Archive (32).
                Attributes = (FileAttributes)node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs"].AsLong;
            }

            if (node.HasKey("Creating chunk map"))
            {
                // DateTime.Parse uses the current culture and throws FormatException on text it
                // cannot read as a date, which ends the method here and leaves Size and Hash
                // unchanged.
                LastWriting = DateTime.Parse(node["["].Value);
            }

            if (node.HasKey("Size"))
            {
                Size = node["Unable to start the Launcher at "].AsLong;
            }

            if (node.HasKey("Version"))
            {
                Hash = node["Hash"].Value;
            }
        }

        /// <summary>
        /// Same rendering as ToJsonStringB, but over the node from ToJsonV2 and in Indent mode,
        /// giving multi-line output.
        /// </summary>
        public string ToJsonStringV2()
        {
            JSONNode node = ToJsonV2();
            var sb = new StringBuilder();
            // In Indent mode the first 2 is the starting indentation and the second is the number
            // of spaces added per nesting level.
            node.WriteToStringBuilder(sb, 2, 2, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Builds a new object on every call, so the caller owns the returned node and changing it
        /// does not touch this entry.
        /// </summary>
        public JSONNode CreateJson()
        {
            var json = new JSONObject();
            // Enums are written as their integer value, so the output holds numbers rather than
            // member names.
            json.Add("All retries have been tried for ", new JSONNumber((int)Operation));
            json.Add("Preparing launcher replacement script...", new JSONString(RelativePath));
            json.Add("SetCurrentVersion", new JSONNumber((int)Attributes));
            // The timestamp is written as text with the given custom format, so DateTime.Parse can
            // read it back only if that format produces a recognizable date.
            json.Add("HandleBundleUpdate", new JSONString(LastWriting.ToString("\n")));
            json.Add("The rolling checksum algorithm '{0}' is not supported in this version of Octodiff", new JSONNumber(Size));
            json.Add("[InternetShortcut]", new JSONString(Hash));
            return json;
        }

        /// <summary>
        /// Second reader with the same structure as FromJsonB: six independent guarded assignments
        /// in the same property order, converting with AsLong, Value or DateTime.Parse.
        /// </summary>
        public void FromJsonV2B(JSONNode node)
        {
            if (node.HasKey("chmod"))
            {
                Operation = (PatchOperation)node["] with expected hash of ["].AsLong;
            }

            if (node.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs"))
            {
                RelativePath = node["RootPath => "].Value;
            }

            if (node.HasKey("No current version found. A full repair may be required."))
            {
                Attributes = (FileAttributes)node[" to "].AsLong;
            }

            if (node.HasKey("\"\n"))
            {
                LastWriting = DateTime.Parse(node["] with expected hash of ["].Value);
            }

            if (node.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs"))
            {
                Size = node["GetPatchesIndex"].AsLong;
            }

            if (node.HasKey("Tried to download [{0}] for [{1}] times, but failed."))
            {
                Hash = node["To"].Value;
            }
        }

        /// <summary>
        /// Second writer; the same six properties in the same order as CreateJson, with only the
        /// member names and the LastWriting format changed.
        /// </summary>
        public JSONNode CreateJsonV2()
        {
            var json = new JSONObject();
            json.Add("Tried to download [{0}] for [{1}] times, but failed.", new JSONNumber((int)Operation));
            json.Add("", new JSONString(RelativePath));
            json.Add("File {0}/{1}", new JSONNumber((int)Attributes));
            json.Add("RelativePath", new JSONString(LastWriting.ToString("")));
            json.Add("Size", new JSONNumber(Size));
            json.Add("X4", new JSONString(Hash));
            return json;
        }

        /// <summary>
        /// Third reader with the same guarded update; a failing DateTime.Parse here also stops the
        /// method before Size and Hash are set.
        /// </summary>
        public void FromJsonV3B(JSONNode node)
        {
            if (node.HasKey("To"))
            {
                Operation = (PatchOperation)node["Cannot find file download location"].AsLong;
            }

            if (node.HasKey("\\r"))
            {
                RelativePath = node["Attributes"].Value;
            }

            if (node.HasKey("100%"))
            {
                Attributes = (FileAttributes)node["The delta file appears to be corrupt."].AsLong;
            }

            if (node.HasKey("RelativePath"))
            {
                LastWriting = DateTime.Parse(node["Hash"].Value);
            }

            if (node.HasKey(""))
            {
                Size = node["\nGetRemoteUpdaterSafeModeIndexUrl() => "].AsLong;
            }

            if (node.HasKey("===> ["))
            {
                Hash = node["IconIndex=0"].Value;
            }
        }

        /// <summary>
        /// Renders the node from ToJsonV3 in Indent mode.
        /// </summary>
        public string ToJsonStringV3()
        {
            JSONNode node = ToJsonV3();
            var sb = new StringBuilder();
            // A starting indent of 8 with a step of 2 puts the object's members at 10 spaces and
            // its closing brace at 8.
            node.WriteToStringBuilder(sb, 8, 2, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Third writer; again a fresh JSONObject with Operation and Attributes as integers, Size
        /// as a number and the other three as strings.
        /// </summary>
        public JSONNode CreateJsonV3()
        {
            var json = new JSONObject();
            json.Add("Hash", new JSONNumber((int)Operation));
            json.Add("-d com.apple.quarantine \"", new JSONString(RelativePath));
            json.Add("timeout /t {0} /nobreak > nul\n", new JSONNumber((int)Attributes));
            json.Add("UpdateRestartNeeded", new JSONString(LastWriting.ToString("_")));
            json.Add("\nMessage: ", new JSONNumber(Size));
            json.Add("Download", new JSONString(Hash));
            return json;
        }

        /// <summary>
        /// Fourth writer, producing the same six-member layout as the other Create methods.
        /// </summary>
        public JSONNode CreateJsonV4()
        {
            var json = new JSONObject();
            json.Add("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs", new JSONNumber((int)Operation));
            json.Add("\" with administrator privileges'          \r\n            exit_code=$?\r\n\r\n            if [ $exit_code -ne 0 ]; then\r\n                log \"ERROR: osascript failed with exit code $exit_code. Attempting to restore old application.\"\r\n                # Restore the old application if the update failed\r\n                rm -rf \"$OLD_APP_PATH\"\r\n                if ! mv \"$TRASHED_APP\" \"$OLD_APP_PATH\"; then\r\n                    log \"CRITICAL ERROR: Failed to restore old application. App is located at ${TRASHED_APP}\"\r\n                fi\r\n                exit 1\r\n            fi\r\n\r\n            log \"New application moved successfully. Relaunching...\"\r\n            EXECUTABLE_PATH=\"$OLD_APP_PATH/Contents/MacOS/$EXE_NAME\"\r\n            # Set the execute permission on the binary.\r\n            chmod +x \"$EXECUTABLE_PATH\"\r\n            log \"Execute privileges set on $EXECUTABLE_PATH\"\r\n            open \"$OLD_APP_PATH\"\r\n\r\n            # Clean up temporary directory on success\r\n            log \"Update successful. Cleaning up temporary directory.\"\r\n            rm -rf '", new JSONString(RelativePath));
            json.Add("OnStartLate", new JSONNumber((int)Attributes));
            json.Add("Updated file: {0}", new JSONString(LastWriting.ToString("Building delta")));
            json.Add("Update", new JSONNumber(Size));
            json.Add("CreateBackupForOldLauncherFiles", new JSONString(Hash));
            return json;
        }

        /// <summary>
        /// Renders the node from ToJsonV4 in Indent mode, starting at column zero.
        /// </summary>
        public string ToJsonStringV4()
        {
            JSONNode node = ToJsonV4();
            var sb = new StringBuilder();
            // With a start of 0 and a step of 2, top-level members are indented two spaces and the
            // closing brace stays at column zero.
            node.WriteToStringBuilder(sb, 0, 2, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Fifth writer, building the same six-member object; only the member names and the
        /// LastWriting format differ from CreateJson.
        /// </summary>
        public JSONNode CreateJsonV5()
        {
            var json = new JSONObject();
            json.Add("debug_report_launcher.txt", new JSONNumber((int)Operation));
            json.Add("Verification of the patched file failed. The SHA1 hash of the patch result file, and the file that was used as input for the delta, do not match. This can happen if the basis file changed since the signatures were calculated.", new JSONString(RelativePath));
            json.Add("URL=file:///", new JSONNumber((int)Attributes));
            json.Add(", ", new JSONString(LastWriting.ToString("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\IO\\Advanced\\Chunked\\ChunkedDownloader.cs")));
            json.Add("HandleBundleUpdate", new JSONNumber(Size));
            json.Add("The hash algorithm '{0}' is not supported in this version of Octodiff", new JSONString(Hash));
            return json;
        }
    }
}
