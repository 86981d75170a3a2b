/*
 * Converts an entry's six fields (operation, relative path, attributes, last-write time, size and
 * hash) to and from JSON objects in several key layouts. Each writer builds a fresh object and
 * adds every field once: enums as integer numbers, the timestamp as formatted text, the size as a
 * number and strings as they are. Each reader works field by field, checking for one key with
 * HasKey and, when it is present, reading a value by key and assigning it to the field.
 */
using System;
using System.IO;

namespace Launcher.Core
{
    public partial class UpdaterDefinitionEntry
    {
        /// <summary>
        /// Builds a new object on every call and only reads the entry's fields, so calling it
        /// changes nothing on the entry.
        /// </summary>
        public JSONNode ToJsonF() {
            var result = new JSONObject();
            // The cast stores the enum as its underlying number; readers turn it back with AsLong
            // and a cast, so a number that matches no defined member is still assigned without an
            // exception.
            result.Add("BravoZo", new JSONNumber((int)this.Operation));
            result.Add("LauncherErrorReporter send succeeded. HTTP ", new JSONString(this.RelativePath));
            // FileAttributes is a flags enum, so a combination is written as one integer: ReadOnly
            // (1) together with Hidden (2) is written as 3.
            result.Add("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\Utilities\\ValidatorHelper.cs", new JSONNumber((int)this.Attributes));
            // The timestamp is written as text built from this format string, so its exact form
            // depends on that format and on the current culture.
            result.Add("GetBuildDefinition", new JSONString(this.LastWriting.ToString("MHz (")));
            // Size is a long and is added as a number; readers take it back with AsLong.
            result.Add("Not enough disk space for the update. Required space [{0}], available space [{1}]", new JSONNumber(this.Size));
            result.Add("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\IO\\Advanced\\Chunked\\ChunkedDownloader.IDownloader.cs", new JSONString(this.Hash));
            return result;
        }

        /// <summary>
        /// Each field is guarded on its own, so a node that passes only some checks updates only
        /// those fields, and every other field keeps the value it already had.
        /// </summary>
        public void FromJson(JSONNode node) {
            if (node.HasKey("\n\n")) {
                this.Operation = (PatchOperation)node["Decompressed patch {0} to {1}."].AsLong;
            }
            if (node.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\IO\\Advanced\\Chunked\\ChunkedDownloader.IDownloader.cs")) {
                this.RelativePath = node["PatcherUpdaterSafeMode"].Value;
            }
            if (node.HasKey("LastWriting")) {
                this.Attributes = (FileAttributes)node["Building signatures"].AsLong;
            }
            if (node.HasKey("DecompressSafeModeArchive")) {
                // DateTime.Parse uses the current culture and throws a FormatException on text it
                // cannot read; the size and hash steps below are then skipped, while fields
                // assigned above stay changed.
                this.LastWriting = DateTime.Parse(node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\PatcherUpdater.cs"].Value);
            }
            if (node.HasKey("Unable to start the application\n")) {
                // AsLong converts the node's value to a long before it is assigned to Size.
                this.Size = node["Creating chunk map"].AsLong;
            }
            if (node.HasKey("Launcher update started. The update contains {0} operations.")) {
                this.Hash = node["\nGetGamePath() => "].Value;
            }
        }

        /// <summary>
        /// Same six fields with the same encodings as ToJsonF, under a different set of keys.
        /// </summary>
        public JSONNode ToJsonV2() {
            var result = new JSONObject();
            result.Add("Workspace cleaned. Removed {0} files", new JSONNumber((int)this.Operation));
            result.Add(" - Family: ", new JSONString(this.RelativePath));
            result.Add("Re-downloading invalid files - attempt {0}", new JSONNumber((int)this.Attributes));
            // The text again depends on this format string and the current culture.
            result.Add(" - Type: ", new JSONString(this.LastWriting.ToString("Cannot decompress the SAFE MODE archive.")));
            result.Add("Size", new JSONNumber(this.Size));
            result.Add("Attributes", new JSONString(this.Hash));
            return result;
        }

        /// <summary>
        /// Same guarded, field-by-field pattern as FromJson, using its own set of keys.
        /// </summary>
        public void FromJsonV2(JSONNode node) {
            if (node.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs")) {
                this.Operation = (PatchOperation)node[" have been replaced."].AsLong;
            }
            if (node.HasKey("0%")) {
                this.RelativePath = node["HandleBundleUpdate"].Value;
            }
            if (node.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\Utilities\\ValidatorHelper.cs")) {
                this.Attributes = (FileAttributes)node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\IO\\Advanced\\Chunked\\ChunkedDownloader.cs"].AsLong;
            }
            if (node.HasKey("Remote URL => ")) {
                // A string that DateTime.Parse cannot read throws a FormatException here, so the
                // size and hash steps below do not run.
                this.LastWriting = DateTime.Parse(node["Downloaded and stored on disk [{0}/{1}] chunks in [{2}s] on [{3}] threads."].Value);
            }
            if (node.HasKey("UpdateRestartNeeded")) {
                this.Size = node["*"].AsLong;
            }
            if (node.HasKey("Operation")) {
                this.Hash = node["] cannot be moved back. There is a high chance that the Launcher is now corrupted and you need to re-download it from scratch."].Value;
            }
        }

        /// <summary>
        /// Same six fields and encodings as the other writers, with its own key layout.
        /// </summary>
        public JSONNode ToJsonV3() {
            var result = new JSONObject();
            result.Add("DownloadPatch", new JSONNumber((int)this.Operation));
            result.Add("'\r\n            APP_NAME='", new JSONString(this.RelativePath));
            result.Add("'\r\n            APP_NAME='", new JSONNumber((int)this.Attributes));
            result.Add("{0}{1}{2}", new JSONString(this.LastWriting.ToString("Initialize")));
            result.Add("UpdateFailed", new JSONNumber(this.Size));
            result.Add("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\BackgroundLauncherUpdater.cs", new JSONString(this.Hash));
            return result;
        }

        /// <summary>
        /// Another writer with the same field encodings and its own keys; it returns a new object
        /// and leaves the entry unchanged.
        /// </summary>
        public JSONNode ToJsonV4() {
            var result = new JSONObject();
            result.Add(".", new JSONNumber((int)this.Operation));
            result.Add("] with expected hash of [", new JSONString(this.RelativePath));
            result.Add("The signature file appears to be corrupt.", new JSONNumber((int)this.Attributes));
            result.Add("Found {0} applicable updates.", new JSONString(this.LastWriting.ToString("&errorText=")));
            result.Add(" - Vendor: ", new JSONNumber(this.Size));
            result.Add("] process FAILED! <=== - ", new JSONString(this.Hash));
            return result;
        }

        /// <summary>
        /// Fields whose check fails keep their earlier values, so reuse on an already filled entry
        /// mixes old and new data.
        /// </summary>
        public void FromJsonV3(JSONNode node) {
            if (node.HasKey("virtual")) {
                this.Operation = (PatchOperation)node["] cannot be moved. Maybe it's locked by another process."].AsLong;
            }
            if (node.HasKey("===> Debug Mode: ENABLED <===")) {
                this.RelativePath = node["LastWriting"].Value;
            }
            if (node.HasKey("-d com.apple.quarantine \"")) {
                this.Attributes = (FileAttributes)node["00"].AsLong;
            }
            if (node.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\LauncherUpdater.cs")) {
                // Parse failure throws a FormatException and skips the size and hash assignments
                // below.
                this.LastWriting = DateTime.Parse(node["Updating process completed successfully!"].Value);
            }
            if (node.HasKey("|")) {
                this.Size = node["*"].AsLong;
            }
            if (node.HasKey("ExecutableToRun")) {
                this.Hash = node["\""].Value;
            }
        }

        /// <summary>
        /// Same guarded assignments as the other readers; the enum fields are rebuilt by casting
        /// the long read from the node.
        /// </summary>
        public void FromJsonV4(JSONNode node) {
            if (node.HasKey("UpdaterSafeModeBackup")) {
                this.Operation = (PatchOperation)node["===> ["].AsLong;
            }
            if (node.HasKey("StartUpdateProcess")) {
                this.RelativePath = node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs"].Value;
            }
            if (node.HasKey("")) {
                this.Attributes = (FileAttributes)node["\nRemote URL => "].AsLong;
            }
            if (node.HasKey("] process STARTED! <===")) {
                // As in the other readers, unreadable date text throws a FormatException and
                // leaves Size and Hash unchanged.
                this.LastWriting = DateTime.Parse(node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\PatcherUpdater.cs"].Value);
            }
            if (node.HasKey("From")) {
                this.Size = node["DBG"].AsLong;
            }
            if (node.HasKey("GalsaRix Virtual main application")) {
                this.Hash = node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\PatcherUpdater.cs"].Value;
            }
        }
    }
}
