/*
 * Converts an update-definition entry (operation, relative path, file attributes, last-write time,
 * size and hash) to and from SimpleJSON nodes. Four readers (Deserialize, ReadNode, LoadFromNode,
 * ParseNode) each test six keys and overwrite a property only when its key is present, so absent
 * keys keep the entry's current values. Three builders (WriteNode, SerializeNode, ToJsonObject)
 * each produce a flat JSONObject of the same six values under their own key set. The string
 * methods pick a builder and pass its node to WriteToStringBuilder with a start indent, an indent
 * step and a text mode. Text from one builder round-trips only through a reader that tests and
 * reads the same keys.
 */
using System;
using System.IO;
using System.Text;

namespace Launcher.Core
{
    public partial class UpdaterDefinitionEntry : IJsonSerializable
    {
        /// <summary>
        /// Each property is read only inside its own HasKey test, with the value taken from the key
        /// indexed inside that block, so a node holding none of the tested keys leaves the entry
        /// untouched.
        /// </summary>
        public void Deserialize(JSONNode node)
        {
            if (node.HasKey("\n\nError Message\n"))
            {
                // AsLong is cast straight to the enum with no range check, so a number with no
                // named PatchOperation member is kept as an unnamed value.
                Operation = (PatchOperation)node["Size"].AsLong;
            }
            if (node.HasKey("2.6.3"))
            {
                RelativePath = node["Skipping old files cleanup because launcher restart is required."].Value;
            }
            if (node.HasKey("false"))
            {
                Attributes = (FileAttributes)node["LauncherError\nFatal: "].AsLong;
            }
            if (node.HasKey("virtual"))
            {
                // DateTime.Parse uses the current culture and throws FormatException if the text
                // is not a date, which aborts the read after earlier properties have already been
                // assigned.
                LastWriting = DateTime.Parse(node["DownloadEx"].Value);
            }
            if (node.HasKey(""))
            {
                Size = node["RunDiskSpaceCheck"].AsLong;
            }
            if (node.HasKey("Entries"))
            {
                Hash = node["Update"].Value;
            }
        }

        /// <summary>
        /// Builds the node with ToJsonNode and prints it in Indent mode, starting at indent 1 and
        /// adding 6 per nesting level.
        /// </summary>
        public string ToJsonC()
        {
            JSONNode node = ToJsonNode();
            StringBuilder builder = new StringBuilder();
            // In SimpleJSON the two numbers are the starting indent and the per-level increment;
            // they only affect layout in Indent mode.
            node.WriteToStringBuilder(builder, 1, 6, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// Uses the same WriteNode output as GetJsonString, but indented, where GetJsonString
        /// prints compact text.
        /// </summary>
        public string ToJsonString()
        {
            JSONNode node = WriteNode();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 2, 7, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// Same test-then-assign pattern as Deserialize but with its own key set; a cast or parse
        /// failure leaves the entry partly updated.
        /// </summary>
        public void ReadNode(JSONNode node)
        {
            if (node.HasKey("[{0}] with expected attributes of [{1}]. Found [{2}]"))
            {
                Operation = (PatchOperation)node["Debug Mode => {0}\n"].AsLong;
            }
            if (node.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\LauncherBase.cs"))
            {
                RelativePath = node["sender="].Value;
            }
            if (node.HasKey("\\r"))
            {
                Attributes = (FileAttributes)node["\""].AsLong;
            }
            if (node.HasKey("Downloading {0}"))
            {
                LastWriting = DateTime.Parse(node["ExecutableToRun"].Value);
            }
            if (node.HasKey("|"))
            {
                Size = node["\n"].AsLong;
            }
            if (node.HasKey("\nGetTempPath() => "))
            {
                Hash = node["RelativePath"].Value;
            }
        }

        /// <summary>
        /// Compact mode writes no line breaks or indentation, so the 5 and 1 passed here change
        /// nothing in the output.
        /// </summary>
        public string ToJsonText()
        {
            JSONNode node = SerializeNode();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 5, 1, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Operation and Attributes are stored as their int values, so a reader must cast them back
        /// from AsLong to restore the enums.
        /// </summary>
        public JSONNode WriteNode()
        {
            JSONObject result = new JSONObject();
            result.Add(".app", new JSONNumber((int)Operation));
            result.Add("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\LauncherBase.cs", new JSONString(RelativePath));
            result.Add("GetBuildDefinition", new JSONNumber((int)Attributes));
            // The date is written with a custom format string; reading it back needs
            // DateTime.Parse to accept that exact text.
            result.Add("MHz (", new JSONString(LastWriting.ToString("Safe mode: a launcher file cannot be moved [")));
            result.Add("Operation", new JSONNumber(Size));
            result.Add("&version=", new JSONString(Hash));
            return result;
        }

        /// <summary>
        /// Same six values as WriteNode under different keys; ToJsonText and GetJsonText print this
        /// node.
        /// </summary>
        public JSONNode SerializeNode()
        {
            JSONObject result = new JSONObject();
            result.Add("[InternetShortcut]", new JSONNumber((int)Operation));
            result.Add(".temp.delete_me", new JSONString(RelativePath));
            result.Add("From", new JSONNumber((int)Attributes));
            result.Add("ArchiveName", new JSONString(LastWriting.ToString("DownloadEx")));
            result.Add("Verification of the patched file failed. The SHA1 hash of the patch result file, and the file that was used as input for the delta, do not match. This can happen if the basis file changed since the signatures were calculated.", new JSONNumber(Size));
            result.Add("Launcher update SAFE MODE: COMPLETED", new JSONString(Hash));
            return result;
        }

        /// <summary>
        /// GetJson, DumpJson and FormatJson all print the ToJsonObject node and differ only in
        /// indent values and mode.
        /// </summary>
        public string GetJson()
        {
            JSONNode node = ToJsonObject();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 7, 6, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// Properties are assigned in a fixed order, so if the Attributes cast or the date parse
        /// throws, Operation and RelativePath have already changed.
        /// </summary>
        public void LoadFromNode(JSONNode node)
        {
            if (node.HasKey("Downloaded {0} files in [{1}s]."))
            {
                Operation = (PatchOperation)node["Fixed metadata for {0}"].AsLong;
            }
            if (node.HasKey("Hash"))
            {
                RelativePath = node["PatcherUpdaterSafeMode"].Value;
            }
            if (node.HasKey("'\r\n            APP_NAME='"))
            {
                Attributes = (FileAttributes)node["MB - Shader: "].AsLong;
            }
            if (node.HasKey("{0}-{1}"))
            {
                LastWriting = DateTime.Parse(node["No message"].Value);
            }
            if (node.HasKey("Update"))
            {
                Size = node["Commandline arguments: "].AsLong;
            }
            if (node.HasKey("ArchiveName"))
            {
                Hash = node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\PatcherUpdater.cs"].Value;
            }
        }

        /// <summary>
        /// Compact counterpart of ToJsonString; the start indent 1 and step 0 have no effect in
        /// Compact mode.
        /// </summary>
        public string GetJsonString()
        {
            JSONNode node = WriteNode();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 1, 0, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Size is passed as a long while the two enums go through int, so this object mixes int-
        /// and long-derived numbers.
        /// </summary>
        public JSONNode ToJsonObject()
        {
            JSONObject result = new JSONObject();
            result.Add("url", new JSONNumber((int)Operation));
            result.Add("Launcher update started. The update contains {0} operations.", new JSONString(RelativePath));
            result.Add("Reading signature", new JSONNumber((int)Attributes));
            // LastWriting is formatted with its own custom format string, which differs from the
            // ones WriteNode and SerializeNode use.
            result.Add("hyper-v", new JSONString(LastWriting.ToString(" generated an exception.")));
            result.Add("GalsaRix Virtual main application", new JSONNumber(Size));
            result.Add("TryDownloadUpdaterSafeModeIndex", new JSONString(Hash));
            return result;
        }

        /// <summary>
        /// Compact print of SerializeNode; it yields the same text as ToJsonText because indent
        /// values are ignored in Compact mode.
        /// </summary>
        public string GetJsonText()
        {
            JSONNode node = SerializeNode();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 2, 0, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// With Indent mode, start 4 and step 0, nested lines would get the same indent as the
        /// first, since the step adds nothing per level.
        /// </summary>
        public string DumpJson()
        {
            JSONNode node = ToJsonObject();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 4, 0, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// Fourth reader with its own key set; as in the others, each property is set only when its
        /// tested key exists.
        /// </summary>
        public void ParseNode(JSONNode node)
        {
            if (node.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs"))
            {
                Operation = (PatchOperation)node["Version"].AsLong;
            }
            if (node.HasKey(""))
            {
                RelativePath = node["LastWriting"].Value;
            }
            if (node.HasKey("[{0}] with expected size of [{1}]. Found [{2}]"))
            {
                Attributes = (FileAttributes)node["HandleBundleUpdate"].AsLong;
            }
            if (node.HasKey("] cannot be moved. Maybe it's locked by another process."))
            {
                LastWriting = DateTime.Parse(node["Safe mode: a launcher file cannot be moved ["].Value);
            }
            if (node.HasKey(" : "))
            {
                Size = node["Update context initializing..."].AsLong;
            }
            if (node.HasKey("GetLogsFilePath() => "))
            {
                Hash = node["Operation"].Value;
            }
        }

        /// <summary>
        /// Compact print of ToJsonObject, so it matches DumpJson's content without line breaks.
        /// </summary>
        public string FormatJson()
        {
            JSONNode node = ToJsonObject();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 0, 6, JSONTextMode.Compact);
            return builder.ToString();
        }
    }
}
