/*
 * Holds one patch step as a pair of versions, From and To, and converts it to and from JSON nodes.
 * The two interface methods at the end route only through Serialize and Deserialize, which use the
 * keys "From" and "To", so that pair is the round-trip format. The numbered variants repeat the
 * same shape with other key strings. Each SerializeVariantN builds a two-entry JSONObject from the
 * current fields, each ToJsonVariantN renders one such object to text, and each
 * DeserializeVariantN overwrites a field only when its gating key is present. The two public
 * fields are the only state.
 */
using Launcher.Core.Versioning;
using System.Text;

namespace Launcher.Core
{
    /// <summary>
    /// The attribute lets field-based serializers store the two public Version fields directly,
    /// independent of the JSON methods below.
    /// </summary>
    [System.Serializable]
    public class PatchIndexEntry : IJsonSerializable
    {
        /// <summary>
        /// Source version of the step. A deserializer whose gate key for this field is missing
        /// leaves it untouched, so a reused instance keeps its previous value.
        /// </summary>
        public Version From;
        /// <summary>
        /// Target version. Every deserializer sets it independently of From, so one input may
        /// update only one of the pair.
        /// </summary>
        public Version To;

        /// <summary>
        /// Sets each field from one key, but only when a different key is present. If the tested
        /// key is absent the field is left as it was, and the key actually read is never tested on
        /// its own.
        /// </summary>
        public void DeserializeVariant1(JSONNode node)
        {
            if (node.HasKey(", "))
            {
                From = new Version(node["input"].Value);
            }
            if (node.HasKey("Reading signature"))
            {
                To = new Version(node["\nRemote URL => "].Value);
            }
        }

        /// <summary>
        /// Writes both fields as JSON strings under two fixed keys; ToJsonVariant7 renders this
        /// object. These keys are not the ones DeserializeVariant1 tests, so that method does not
        /// read this output back.
        /// </summary>
        public JSONNode SerializeVariant1()
        {
            JSONObject entry = new JSONObject();
            entry.Add("/s", new JSONString(From.ToString()));
            entry.Add("Installed {0}", new JSONString(To.ToString()));
            return entry;
        }

        /// <summary>
        /// Same gate-then-read pattern as DeserializeVariant1, with its own set of keys.
        /// </summary>
        public void DeserializeVariant2(JSONNode node)
        {
            if (node.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\BackgroundLauncherUpdater.cs"))
            {
                From = new Version(node[""].Value);
            }
            if (node.HasKey("Unable to start the Launcher at "))
            {
                To = new Version(node["GetVersionFilePath() => "].Value);
            }
        }

        /// <summary>
        /// Same two-field shape as SerializeVariant1, with a different key pair.
        /// </summary>
        public JSONNode SerializeVariant2()
        {
            JSONObject entry = new JSONObject();
            entry.Add("{0}:{1}", new JSONString(From.ToString()));
            entry.Add("Closed", new JSONString(To.ToString()));
            return entry;
        }

        /// <summary>
        /// Renders SerializeVariant12's object in Compact mode. In that mode the indent 4 and
        /// increment 7 add no whitespace, so the result is a single line.
        /// </summary>
        public string ToJsonVariant1()
        {
            JSONNode node = SerializeVariant12();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 4, 7, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Compact rendering of SerializeVariant9's object. The zero indent arguments are unused in
        /// this mode.
        /// </summary>
        public string ToJsonVariant2()
        {
            JSONNode node = SerializeVariant9();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 0, 0, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Gated reads again. To comes from the key "Entries", the same key DeserializeVariant14
        /// reads To from.
        /// </summary>
        public void DeserializeVariant3(JSONNode node)
        {
            if (node.HasKey("The signature file appears to be corrupt."))
            {
                From = new Version(node["LastWriting"].Value);
            }
            if (node.HasKey("Updating file: {0}"))
            {
                To = new Version(node["Entries"].Value);
            }
        }

        /// <summary>
        /// Counterpart of Serialize and the method FromJsonNode calls. For
        /// {"From":"1.2","To":"1.3"} both fields are replaced; for {"To":"1.3"} only To changes and
        /// From keeps what it held. Each string goes straight to the Version constructor, so its
        /// parsing decides which text is accepted.
        /// </summary>
        public void Deserialize(JSONNode node)
        {
            if (node.HasKey("From"))
            {
                From = new Version(node["From"].Value);
            }
            if (node.HasKey("To"))
            {
                To = new Version(node["To"].Value);
            }
        }

        /// <summary>
        /// Gate-then-read with different keys. The key tested for From here is the one
        /// DeserializeVariant1 and DeserializeVariant5 read To from.
        /// </summary>
        public void DeserializeVariant4(JSONNode node)
        {
            if (node.HasKey("\nRemote URL => "))
            {
                From = new Version(node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\BackgroundLauncherUpdater.cs"].Value);
            }
            if (node.HasKey("StartGame"))
            {
                To = new Version(node["Commandline arguments: "].Value);
            }
        }

        /// <summary>
        /// Same pattern. The From gate is a key spelled false, which HasKey matches as an ordinary
        /// string, not as a boolean.
        /// </summary>
        public void DeserializeVariant5(JSONNode node)
        {
            if (node.HasKey("false"))
            {
                From = new Version(node["Background Launcher Updating"].Value);
            }
            if (node.HasKey("mainswitch"))
            {
                To = new Version(node["\nRemote URL => "].Value);
            }
        }

        /// <summary>
        /// Same pattern; a format-string literal serves only as the gate key for From.
        /// </summary>
        public void DeserializeVariant6(JSONNode node)
        {
            if (node.HasKey("{0,6}:{1,6} |{2,20}| {3}"))
            {
                From = new Version(node[" - "].Value);
            }
            if (node.HasKey("UpdateCompleted"))
            {
                To = new Version(node["MHz ("].Value);
            }
        }

        /// <summary>
        /// The key read for From is also the gate for To. An input holding that key plus the From
        /// gate therefore sets both fields.
        /// </summary>
        public void DeserializeVariant7(JSONNode node)
        {
            if (node.HasKey("System Memory: "))
            {
                From = new Version(node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Launcher.cs"].Value);
            }
            if (node.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Launcher.cs"))
            {
                To = new Version(node["Fixed metadata for {0}"].Value);
            }
        }

        /// <summary>
        /// Compact rendering of SerializeVariant13; indent 5 has no effect in this mode.
        /// </summary>
        public string ToJsonVariant3()
        {
            JSONNode node = SerializeVariant13();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 5, 0, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Compact rendering of SerializeVariant16; the indent arguments 6 and 5 are ignored.
        /// </summary>
        public string ToJsonVariant4()
        {
            JSONNode node = SerializeVariant16();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 6, 5, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Tests for the plain "To" key yet assigns From from a different key. To itself is gated
        /// on a third key.
        /// </summary>
        public void DeserializeVariant8(JSONNode node)
        {
            if (node.HasKey("To"))
            {
                From = new Version(node["Update process failed due to file path length exceeding the Windows limit."].Value);
            }
            if (node.HasKey("desktop.ini"))
            {
                To = new Version(node["100%"].Value);
            }
        }

        /// <summary>
        /// The only Indent-mode renderer of SerializeVariant12. The opening brace is written
        /// unindented, each entry line starts at 8 + 3 = 11 spaces, and the closing brace goes back
        /// to 8 spaces.
        /// </summary>
        public string ToJsonVariant5()
        {
            JSONNode node = SerializeVariant12();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 8, 3, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// Same two-field shape under another key pair.
        /// </summary>
        public JSONNode SerializeVariant3()
        {
            JSONObject entry = new JSONObject();
            entry.Add("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\PatcherUpdater.cs", new JSONString(From.ToString()));
            entry.Add("OS: ", new JSONString(To.ToString()));
            return entry;
        }

        /// <summary>
        /// Builds the pair that ToJsonVariant14 renders.
        /// </summary>
        public JSONNode SerializeVariant4()
        {
            JSONObject entry = new JSONObject();
            entry.Add("Launcher update started. The update contains {0} operations.", new JSONString(From.ToString()));
            entry.Add("mac_update_helper.sh", new JSONString(To.ToString()));
            return entry;
        }

        /// <summary>
        /// Compact rendering of SerializeVariant5. ToJsonVariant13 renders the same object with
        /// other indent values that are also ignored, so both return identical text.
        /// </summary>
        public string ToJsonVariant6()
        {
            JSONNode node = SerializeVariant5();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 3, 7, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Object rendered by ToJsonVariant6 and ToJsonVariant13.
        /// </summary>
        public JSONNode SerializeVariant5()
        {
            JSONObject entry = new JSONObject();
            entry.Add(" - Version: ", new JSONString(From.ToString()));
            entry.Add("PatcherUpdaterSafeMode", new JSONString(To.ToString()));
            return entry;
        }

        /// <summary>
        /// Object rendered by ToJsonVariant16. Both key strings are used only as names.
        /// </summary>
        public JSONNode SerializeVariant6()
        {
            JSONObject entry = new JSONObject();
            entry.Add(" - ", new JSONString(From.ToString()));
            entry.Add("https://api.patch-downloads.example/downloads?type=TPV", new JSONString(To.ToString()));
            return entry;
        }

        /// <summary>
        /// Compact rendering of SerializeVariant1.
        /// </summary>
        public string ToJsonVariant7()
        {
            JSONNode node = SerializeVariant1();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 3, 8, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Same shape; its second key matches the To key of SerializeVariant12.
        /// </summary>
        public JSONNode SerializeVariant7()
        {
            JSONObject entry = new JSONObject();
            entry.Add("\nRemote URL => ", new JSONString(From.ToString()));
            entry.Add("===> [", new JSONString(To.ToString()));
            return entry;
        }

        /// <summary>
        /// Indent rendering of SerializeVariant17: brace at column 0, entries at 8 spaces.
        /// ToJsonVariant12 produces identical text, while ToJsonVariant11 uses 5 and 4.
        /// </summary>
        public string ToJsonVariant8()
        {
            JSONNode node = SerializeVariant17();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 0, 8, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// Compact text of the Serialize output, for example {"From":"1.2","To":"1.3"} when
        /// Version.ToString yields 1.2 and 1.3. Once parsed, Deserialize reads it back.
        /// ToJsonVariant15 returns the same text.
        /// </summary>
        public string ToJsonVariant9()
        {
            JSONNode node = Serialize();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 2, 8, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Gated reads; To is read from one key after a gate on "Entries".
        /// </summary>
        public void DeserializeVariant9(JSONNode node)
        {
            if (node.HasKey("A restart is needed!"))
            {
                From = new Version(node["SHA1"].Value);
            }
            if (node.HasKey("Entries"))
            {
                To = new Version(node["application/x-www-form-urlencoded"].Value);
            }
        }

        /// <summary>
        /// Indent rendering of SerializeVariant10: entries at 4 + 3 = 7 spaces, closing brace at 4.
        /// </summary>
        public string ToJsonVariant10()
        {
            JSONNode node = SerializeVariant10();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 4, 3, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// Same shape. The second key is a multi-line message; its newlines are escaped when the
        /// object is rendered to text.
        /// </summary>
        public JSONNode SerializeVariant8()
        {
            JSONObject entry = new JSONObject();
            entry.Add("Operation", new JSONString(From.ToString()));
            entry.Add("\n\nThe most likely reason for this is an\nAnti-Virus Scanner or Firewall running on your computer\nthat is blocking GalsaRix Virtual from running.\n\nPlease add GalsaRix Virtual as a trusted application, and try again.", new JSONString(To.ToString()));
            return entry;
        }

        /// <summary>
        /// Object rendered by ToJsonVariant2. The second key holds a carriage return and a newline,
        /// which appear escaped in the output.
        /// </summary>
        public JSONNode SerializeVariant9()
        {
            JSONObject entry = new JSONObject();
            entry.Add("Size", new JSONString(From.ToString()));
            entry.Add("'\r\n            LOG_PATH='", new JSONString(To.ToString()));
            return entry;
        }

        /// <summary>
        /// Object rendered by ToJsonVariant10.
        /// </summary>
        public JSONNode SerializeVariant10()
        {
            JSONObject entry = new JSONObject();
            entry.Add("MB\n", new JSONString(From.ToString()));
            entry.Add("Remote URL => ", new JSONString(To.ToString()));
            return entry;
        }

        /// <summary>
        /// Gated reads with separate test and read keys.
        /// </summary>
        public void DeserializeVariant10(JSONNode node)
        {
            if (node.HasKey("PatcherUpdaterSafeMode"))
            {
                From = new Version(node["Update"].Value);
            }
            if (node.HasKey("The server does not support chunked downloading. Consider using a different downloader."))
            {
                To = new Version(node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs"].Value);
            }
        }

        /// <summary>
        /// Both fields are gated on the same key, so they are either both assigned or both left
        /// unchanged.
        /// </summary>
        public void DeserializeVariant11(JSONNode node)
        {
            if (node.HasKey(".bak"))
            {
                From = new Version(node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\Utilities\\ValidatorHelper.cs"].Value);
            }
            if (node.HasKey(".bak"))
            {
                To = new Version(node["The response stream for "].Value);
            }
        }

        /// <summary>
        /// Same two-field shape under another key pair.
        /// </summary>
        public JSONNode SerializeVariant11()
        {
            JSONObject entry = new JSONObject();
            entry.Add("BravoZo", new JSONString(From.ToString()));
            entry.Add("runas", new JSONString(To.ToString()));
            return entry;
        }

        /// <summary>
        /// Gated reads. The To gate is "Size", the key SerializeVariant9 writes From under.
        /// </summary>
        public void DeserializeVariant12(JSONNode node)
        {
            if (node.HasKey("MHz ("))
            {
                From = new Version(node["_"].Value);
            }
            if (node.HasKey("Size"))
            {
                To = new Version(node["\""].Value);
            }
        }

        /// <summary>
        /// Object rendered by ToJsonVariant1 in Compact mode and by ToJsonVariant5 in Indent mode.
        /// </summary>
        public JSONNode SerializeVariant12()
        {
            JSONObject entry = new JSONObject();
            entry.Add("{0}-{1}", new JSONString(From.ToString()));
            entry.Add("===> [", new JSONString(To.ToString()));
            return entry;
        }

        /// <summary>
        /// Indent rendering of SerializeVariant17 starting at 5, with entries at 5 + 4 = 9 spaces.
        /// </summary>
        public string ToJsonVariant11()
        {
            JSONNode node = SerializeVariant17();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 5, 4, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// Same arguments and result as ToJsonVariant8.
        /// </summary>
        public string ToJsonVariant12()
        {
            JSONNode node = SerializeVariant17();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 0, 8, JSONTextMode.Indent);
            return builder.ToString();
        }

        /// <summary>
        /// Object rendered by ToJsonVariant3.
        /// </summary>
        public JSONNode SerializeVariant13()
        {
            JSONObject entry = new JSONObject();
            entry.Add("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs", new JSONString(From.ToString()));
            entry.Add("Downloading", new JSONString(To.ToString()));
            return entry;
        }

        /// <summary>
        /// Canonical form, returned by ToJsonNode. Both fields are written regardless of how they
        /// were set, and the Add order fixes From before To in the rendered text.
        /// </summary>
        public JSONNode Serialize()
        {
            JSONObject entry = new JSONObject();
            entry.Add("From", new JSONString(From.ToString()));
            entry.Add("To", new JSONString(To.ToString()));
            return entry;
        }

        /// <summary>
        /// Gated reads; From comes from the same key DeserializeVariant6 uses for From.
        /// </summary>
        public void DeserializeVariant13(JSONNode node)
        {
            if (node.HasKey("Current version file cannot be read. Error: "))
            {
                From = new Version(node[" - "].Value);
            }
            if (node.HasKey("Downloaded and stored on disk [{0}/{1}] chunks in [{2}s] on [{3}] threads."))
            {
                To = new Version(node["\" /grant \"Users\":M"].Value);
            }
        }

        public string ToJsonVariant13()
        {
            JSONNode node = SerializeVariant5();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 2, 0, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Gate "Attributes" matches the first key SerializeVariant14 writes, but From is read from
        /// another key.
        /// </summary>
        public void DeserializeVariant14(JSONNode node)
        {
            if (node.HasKey("Attributes"))
            {
                From = new Version(node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs"].Value);
            }
            if (node.HasKey("The delta file appears to be corrupt."))
            {
                To = new Version(node["Entries"].Value);
            }
        }

        /// <summary>
        /// The To read key is the two characters backslash and r, not a carriage return. Its gate
        /// is a single newline character.
        /// </summary>
        public void DeserializeVariant15(JSONNode node)
        {
            if (node.HasKey("timeout /t {0} /nobreak > nul\n"))
            {
                From = new Version(node["The delta file uses a newer file format than this program can handle."].Value);
            }
            if (node.HasKey("\n"))
            {
                To = new Version(node["\\r"].Value);
            }
        }

        /// <summary>
        /// Compact rendering of SerializeVariant4.
        /// </summary>
        public string ToJsonVariant14()
        {
            JSONNode node = SerializeVariant4();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 5, 4, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Same shape under another key pair.
        /// </summary>
        public JSONNode SerializeVariant14()
        {
            JSONObject entry = new JSONObject();
            entry.Add("Attributes", new JSONString(From.ToString()));
            entry.Add("HandleBundleUpdate", new JSONString(To.ToString()));
            return entry;
        }

        /// <summary>
        /// Same shape under another key pair.
        /// </summary>
        public JSONNode SerializeVariant15()
        {
            JSONObject entry = new JSONObject();
            entry.Add("LauncherErrorReporter background send failure: ", new JSONString(From.ToString()));
            entry.Add("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\LauncherBase.cs", new JSONString(To.ToString()));
            return entry;
        }

        /// <summary>
        /// Same text as ToJsonVariant9, because Compact mode ignores the indent values 2 and 2.
        /// </summary>
        public string ToJsonVariant15()
        {
            JSONNode node = Serialize();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 2, 2, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Compact rendering of SerializeVariant6.
        /// </summary>
        public string ToJsonVariant16()
        {
            JSONNode node = SerializeVariant6();
            StringBuilder builder = new StringBuilder();
            node.WriteToStringBuilder(builder, 8, 1, JSONTextMode.Compact);
            return builder.ToString();
        }

        /// <summary>
        /// Object rendered by ToJsonVariant4.
        /// </summary>
        public JSONNode SerializeVariant16()
        {
            JSONObject entry = new JSONObject();
            entry.Add(" : ", new JSONString(From.ToString()));
            entry.Add("Verified {0} files. All good.", new JSONString(To.ToString()));
            return entry;
        }

        /// <summary>
        /// Gated reads with separate test and read keys for each field.
        /// </summary>
        public void DeserializeVariant16(JSONNode node)
        {
            if (node.HasKey("debug_report_pregame.txt"))
            {
                From = new Version(node["\nMessage: "].Value);
            }
            if (node.HasKey("TryCheckForSafeModeLockFile"))
            {
                To = new Version(node[""].Value);
            }
        }

        /// <summary>
        /// Keeps the canonical "From" key but writes To under another key. Deserialize applied to
        /// this output therefore updates From and leaves To unchanged. ToJsonVariant8, 11 and 12
        /// render it.
        /// </summary>
        public JSONNode SerializeVariant17()
        {
            JSONObject entry = new JSONObject();
            entry.Add("From", new JSONString(From.ToString()));
            entry.Add("] process FAILED! <=== - ", new JSONString(To.ToString()));
            return entry;
        }

        /// <summary>
        /// Gated reads. "Update" gates From here and is the key DeserializeVariant10 reads From
        /// from.
        /// </summary>
        public void DeserializeVariant17(JSONNode node)
        {
            if (node.HasKey("Update"))
            {
                From = new Version(node["mac_update_helper.sh"].Value);
            }
            if (node.HasKey(") is an invalid HTTP resource."))
            {
                To = new Version(node["Verifying"].Value);
            }
        }

        /// <summary>
        /// Explicit interface implementation, reachable only through an IJsonSerializable
        /// reference; it returns the canonical "From"/"To" object.
        /// </summary>
        JSONNode IJsonSerializable.ToJsonNode()
        {
            return Serialize();
        }

        /// <summary>
        /// Loads through Deserialize, so nodes handed in via the interface must use the "From" and
        /// "To" keys.
        /// </summary>
        void IJsonSerializable.FromJsonNode(JSONNode node)
        {
            Deserialize(node);
        }
    }
}
