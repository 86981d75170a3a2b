/*
 * Converts an UpdaterDefinitionEntry's six members (Operation, RelativePath, Attributes,
 * LastWriting, Size, Hash) between JSON nodes and text in several variants. Each ToJsonNode method
 * builds a flat JSONObject with one entry per member, and each ToJsonString method takes one of
 * those nodes and writes it through a StringBuilder with its own layout. The FromJson methods go
 * the other way, assigning each member from a node only when its key check passes. The variants
 * share no state beyond the entry's own members, and no call order is required.
 */
using System;

namespace Launcher.Core
{
    public partial class UpdaterDefinitionEntry: IJsonSerializable
    {
        /// <summary>
        /// Reads into the existing instance instead of building a new one. A member whose key check
        /// fails keeps the value it already held, so calling this with an empty node leaves every
        /// member unchanged.
        /// </summary>
        public void FromJsonC( JSONNode node )
        {
            if ( node.HasKey( "application/x-www-form-urlencoded" ) )
            {
                // Enum values come back through AsLong and a cast, so a stored 2 becomes
                // (PatchOperation)2 whether or not 2 is a declared member.
                Operation = (PatchOperation)node["Update context completed initialization."].AsLong;
            }
            if ( node.HasKey( "\\\\" ) )
            {
                RelativePath = node["Unable to start the Launcher at "].Value;
            }
            if ( node.HasKey( "No current version found. A full repair may be required." ) )
            {
                // Attribute flags travel as their combined integer: ReadOnly (1) plus Hidden (2)
                // is stored as 3, and the cast turns it back into ReadOnly | Hidden.
                Attributes = (System.IO.FileAttributes)node["The following files are not valid after validation: "].AsLong;
            }
            if ( node.HasKey( "true" ) )
            {
                // DateTime.Parse uses the current culture and throws FormatException on text it
                // cannot parse. A malformed date therefore aborts the read, and the members
                // assigned before it stay in place.
                LastWriting = DateTime.Parse( node[" - Type: "].Value );
            }
            if ( node.HasKey( "D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Launcher.cs" ) )
            {
                Size = node["\" "].AsLong;
            }
            if ( node.HasKey( "Update" ) )
            {
                Hash = node["Launcher"].Value;
            }
        }
        /// <summary>
        /// Uses the same field-by-field overlay as FromJsonC and differs only in the keys it checks
        /// and reads.
        /// </summary>
        public void FromJsonD( JSONNode node )
        {
            if ( node.HasKey( "UpdateRestartNeeded" ) )
            {
                Operation = (PatchOperation)node["Cannot apply the SAFE MODE update. A file ["].AsLong;
            }
            if ( node.HasKey( "D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs" ) )
            {
                RelativePath = node["] process FAILED! <=== - "].Value;
            }
            if ( node.HasKey( "] process INCOMPLETE: restart is needed! <===" ) )
            {
                Attributes = (System.IO.FileAttributes)node["TryCheckForSafeModeLockFile"].AsLong;
            }
            if ( node.HasKey( "DeleteOldFile" ) )
            {
                LastWriting = DateTime.Parse( node[" - Family: "].Value );
            }
            if ( node.HasKey( ".app" ) )
            {
                Size = node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs"].AsLong;
            }
            if ( node.HasKey( "Retrieved current version: {0}" ) )
            {
                Hash = node["\nRemote URL => "].Value;
            }
        }
        /// <summary>
        /// Serializes the node from ToJsonNodeB as indented text.
        /// </summary>
        public string ToJsonStringC()
        {
            JSONNode node = ToJsonNodeB();
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // In Indent mode each key is indented by the first integer plus the second, and the
            // closing brace by the first alone. Here that puts the keys 12 spaces in and the brace
            // at 4.
            node.WriteToStringBuilder(builder, 4, 8, JSONTextMode.Indent);
            return builder.ToString();
        }
        /// <summary>
        /// Pairs ToJsonNodeC with a smaller indentation, so keys sit four spaces in (2 + 2) and the
        /// closing brace at 2.
        /// </summary>
        public string ToJsonStringD()
        {
            JSONNode node = ToJsonNodeC();
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 2, 2, JSONTextMode.Indent);
            return builder.ToString();
        }
        /// <summary>
        /// Another overlay reader. Like the others, it never clears members, and it stops at the
        /// first exception from DateTime.Parse with earlier assignments kept.
        /// </summary>
        public void FromJsonE( JSONNode node )
        {
            if ( node.HasKey( "Applying update " ) )
            {
                Operation = (PatchOperation)node["100%"].AsLong;
            }
            if ( node.HasKey( "[{0}] {1}" ) )
            {
                RelativePath = node["Failed to download [{0}] files after [{1}] retries"].Value;
            }
            if ( node.HasKey( "The response from {0} has an unexpected size. Expected: {1} - Actual: {2}" ) )
            {
                Attributes = (System.IO.FileAttributes)node["\\r"].AsLong;
            }
            if ( node.HasKey( " - Vendor: " ) )
            {
                LastWriting = DateTime.Parse( node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs"].Value );
            }
            if ( node.HasKey( "BravoZo" ) )
            {
                Size = node["Operation"].AsLong;
            }
            if ( node.HasKey( "100%" ) )
            {
                Hash = node["To"].Value;
            }
        }
        /// <summary>
        /// Produces single-line text from ToJsonNodeA. In Compact mode the indentation arguments 3
        /// and 0 add no whitespace.
        /// </summary>
        public string ToJsonStringE()
        {
            JSONNode node = ToJsonNodeA();
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 3, 0, JSONTextMode.Compact);
            return builder.ToString();
        }
        /// <summary>
        /// Another overlay reader. Size takes AsLong directly, so a non-numeric or empty value
        /// under the read key yields 0 rather than an error.
        /// </summary>
        public void FromJsonF( JSONNode node )
        {
            if ( node.HasKey( "StartCheckingForLauncherUpdates" ) )
            {
                Operation = (PatchOperation)node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Launcher.cs"].AsLong;
            }
            if ( node.HasKey( "Tried to download [{0}] for [{1}] times, but failed. Reason: {2} - {3}" ) )
            {
                RelativePath = node[" - "].Value;
            }
            if ( node.HasKey( "Initialize" ) )
            {
                Attributes = (System.IO.FileAttributes)node["Safe mode: a launcher file cannot be moved ["].AsLong;
            }
            if ( node.HasKey( "D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs" ) )
            {
                LastWriting = DateTime.Parse( node["===> ["].Value );
            }
            if ( node.HasKey( "ProcessJob" ) )
            {
                Size = node["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\PatcherUpdater.cs"].AsLong;
            }
            if ( node.HasKey( "Hash" ) )
            {
                Hash = node[", "].Value;
            }
        }
        /// <summary>
        /// Writes the same node as ToJsonStringE, but indented: keys at 9 spaces (4 + 5) and the
        /// closing brace at 4.
        /// </summary>
        public string ToJsonStringF()
        {
            JSONNode node = ToJsonNodeA();
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            node.WriteToStringBuilder(builder, 4, 5, JSONTextMode.Indent);
            return builder.ToString();
        }
        /// <summary>
        /// Builds a flat object with one entry per member. The enums go out as int, Size as a JSON
        /// number, LastWriting as text formatted with a custom pattern, and RelativePath and Hash
        /// as strings. These shapes match the conversions the FromJson readers apply: AsLong for
        /// numbers, Value for strings and DateTime.Parse for the date. ToJsonStringE and
        /// ToJsonStringF both use this node.
        /// </summary>
        public JSONNode ToJsonNodeA()
        {
            JSONObject json = new JSONObject();
            // Operation and Attributes are written as int but read back through AsLong, which
            // accepts any value written this way.
            json.Add( "", new JSONNumber((int)Operation) );
            json.Add( "", new JSONString(RelativePath) );
            json.Add( "Adler32", new JSONNumber((int)Attributes) );
            json.Add( "\nGetTempPath() => ", new JSONString(LastWriting.ToString("Focus")) );
            json.Add( "macOS Updater: Decompressed folder does not contain .app bundle '", new JSONNumber(Size) );
            json.Add( "Entries", new JSONString(Hash) );
            return json;
        }
        /// <summary>
        /// Holds the same six members as ToJsonNodeA under different keys and is used by
        /// ToJsonStringC.
        /// </summary>
        public JSONNode ToJsonNodeB()
        {
            JSONObject json = new JSONObject();
            json.Add( "IconFile=", new JSONNumber((int)Operation) );
            json.Add( "INF", new JSONString(RelativePath) );
            json.Add( "D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs", new JSONNumber((int)Attributes) );
            json.Add( "POST", new JSONString(LastWriting.ToString("\"")) );
            json.Add( " generated an exception.", new JSONNumber(Size) );
            json.Add( "/", new JSONString(Hash) );
            return json;
        }
        /// <summary>
        /// A third layout of the same six members, consumed by ToJsonStringD.
        /// </summary>
        public JSONNode ToJsonNodeC()
        {
            JSONObject json = new JSONObject();
            json.Add( "D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\IO\\Advanced\\Chunked\\ChunkedDownloader.cs", new JSONNumber((int)Operation) );
            json.Add( "{0}.{1}.{2}", new JSONString(RelativePath) );
            json.Add( "D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\BackgroundLauncherUpdater.cs", new JSONNumber((int)Attributes) );
            json.Add( "[LauncherErrorReporter DRY RUN] Would POST to https://api.sylaza.example/emailerror\nsender=", new JSONString(LastWriting.ToString("Current version file cannot be read. Error: ")) );
            json.Add( "\nRemote URL => ", new JSONNumber(Size) );
            json.Add( "127.0.0.1", new JSONString(Hash) );
            return json;
        }
    }
}
