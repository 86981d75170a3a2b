/*
 * Converts the six fields of an UpdaterDefinitionEntry to and from SimpleJSON nodes: Operation,
 * RelativePath, Attributes, LastWriting, Size and Hash. ReadJson and ToJSONObject share one key
 * set and form the round trip, and the IJsonSerializable members route to that pair. A second
 * writer, the public ToJsonNode, uses its own keys, and each ToJsonString method prints that node
 * with its own indent setting. Every reader sets a field only when its tested key is present, so
 * it can fill an entry partly and leaves the other fields as they were.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using SimpleJSON;

namespace Launcher.Core
{
	public partial class UpdaterDefinitionEntry : IJsonSerializable
	{
		/// <summary>
		/// Reads into the existing entry rather than building a new one. Absent keys keep their
		/// current values, so reading an empty object changes nothing.
		/// </summary>
		public void ReadJson(JSONNode updaterDefinitionJsonEntry)
		{
			if (updaterDefinitionJsonEntry.HasKey("Operation"))
			{
				// The enum cast does not check the number against the defined PatchOperation
				// members, so any value is stored as it is.
				Operation = (PatchOperation)updaterDefinitionJsonEntry["Operation"].AsLong;
			}
			if (updaterDefinitionJsonEntry.HasKey("RelativePath"))
			{
				RelativePath = updaterDefinitionJsonEntry["RelativePath"].Value;
			}
			if (updaterDefinitionJsonEntry.HasKey("Attributes"))
			{
				// FileAttributes is a flags enum, so the number is a mix of bits: 33 reads as
				// ReadOnly (1) plus Archive (32).
				Attributes = (FileAttributes)updaterDefinitionJsonEntry["Attributes"].AsLong;
			}
			// The "u" text ends in Z, so DateTime.Parse returns the same instant converted to
			// local time, with Kind Local rather than Utc.
			if (updaterDefinitionJsonEntry.HasKey("LastWriting"))
			{
				// DateTime.Parse reads the "u" text with the invariant calendar and throws on text it
				// cannot read. The throw stops the method here, so Size and Hash are then left unread.
				LastWriting = DateTime.Parse(updaterDefinitionJsonEntry["LastWriting"].Value, CultureInfo.InvariantCulture);
			}
			if (updaterDefinitionJsonEntry.HasKey("Size"))
			{
				Size = updaterDefinitionJsonEntry["Size"].AsLong;
			}
			if (updaterDefinitionJsonEntry.HasKey("Hash"))
			{
				Hash = updaterDefinitionJsonEntry["Hash"].Value;
			}
		}

		/// <summary>
		/// Writes the six fields under the keys that ReadJson reads, so its output loads back into
		/// another entry. Operation and Attributes are written as their int values.
		/// </summary>
		public JSONNode ToJSONObject()
		{
			JSONObject jObject = new JSONObject();
			jObject.Add("Operation", new JSONNumber((int)Operation));
			jObject.Add("RelativePath", new JSONString(RelativePath));
			jObject.Add("Attributes", new JSONNumber((int)Attributes));
			// The "u" format does not convert on its own, so ToUniversalTime is what makes the
			// trailing Z true; a value with Kind Unspecified is taken as local. The format keeps
			// whole seconds only, so a round trip drops fractions: 10:15:30.7 comes back as
			// 10:15:30.
			jObject.Add("LastWriting", new JSONString(LastWriting.ToUniversalTime().ToString("u")));
			// JSONNumber holds Size as a double, which stores whole numbers exactly only up to
			// 2^53.
			jObject.Add("Size", new JSONNumber(Size));
			jObject.Add("Hash", new JSONString(Hash));
			return jObject;
		}

		/// <summary>
		/// Explicit interface members: callers holding an IJsonSerializable get the ToJSONObject
		/// layout, and FromJsonNode reads that layout back through ReadJson.
		/// </summary>
		JSONNode IJsonSerializable.ToJsonNode()
		{
			return ToJSONObject();
		}

		void IJsonSerializable.FromJsonNode(JSONNode node)
		{
			ReadJson(node);
		}

		/// <summary>
		/// Builds the node with ToJsonNode and writes it as indented text. In SimpleJSON the
		/// two numbers are the starting indent and the step per level, so the text starts 8 spaces
		/// in and each nested level adds 1 space.
		/// </summary>
		public string ToJsonString1()
		{
			// Inside the class, ToJsonNode names the public method, not the explicit interface
			// member, so this prints the public ToJsonNode key layout rather than the ToJSONObject
			// one.
			JSONNode jsonNode = ToJsonNode();
			StringBuilder stringBuilder = new StringBuilder();
			jsonNode.WriteToStringBuilder(stringBuilder, 8, 1, JSONTextMode.Indent);
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Same shape as ReadJson: each field is set only when its tested key is present.
		/// DateTime.Parse here takes no culture, so the current culture decides how the date text
		/// is read, and text it cannot read throws and stops the method.
		/// </summary>
		public void ReadJsonVariant1(JSONNode updaterDefinitionJsonEntry)
		{
			if (updaterDefinitionJsonEntry.HasKey("|"))
			{
				Operation = (PatchOperation)updaterDefinitionJsonEntry["null"].AsLong;
			}
			if (updaterDefinitionJsonEntry.HasKey("\\u"))
			{
				RelativePath = updaterDefinitionJsonEntry["Not enough disk space for the update. Required space [{0}], available space [{1}]"].Value;
			}
			if (updaterDefinitionJsonEntry.HasKey("Verification of the patched file failed. The SHA1 hash of the patch result file, and the file that was used as input for the delta, do not match. This can happen if the basis file changed since the signatures were calculated."))
			{
				Attributes = (FileAttributes)updaterDefinitionJsonEntry["===> ["].AsLong;
			}
			if (updaterDefinitionJsonEntry.HasKey("Version"))
			{
				LastWriting = DateTime.Parse(updaterDefinitionJsonEntry["Initialize"].Value);
			}
			if (updaterDefinitionJsonEntry.HasKey(") is an invalid HTTP resource."))
			{
				Size = updaterDefinitionJsonEntry["TotalSize"].AsLong;
			}
			if (updaterDefinitionJsonEntry.HasKey("X4"))
			{
				Hash = updaterDefinitionJsonEntry["From"].Value;
			}
		}

		/// <summary>
		/// Writes the same six fields as ToJSONObject but under a different key set, again sending
		/// Operation and Attributes out as int values. Every ToJsonString method prints the node
		/// built here.
		/// </summary>
		public JSONNode ToJsonNode()
		{
			JSONObject jObject = new JSONObject();
			jObject.Add("Size", new JSONNumber((int)Operation));
			jObject.Add("ArchiveName", new JSONString(RelativePath));
			jObject.Add("-d com.apple.quarantine \"", new JSONNumber((int)Attributes));
			jObject.Add("The signature file appears to be corrupt.", new JSONString(LastWriting.ToString("DecompressSafeModeArchive")));
			jObject.Add("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\LauncherBase.cs", new JSONNumber(Size));
			jObject.Add("RelativePath", new JSONString(Hash));
			return jObject;
		}

		/// <summary>
		/// Follows the same present-key pattern as the other readers, with a current-culture
		/// DateTime.Parse.
		/// </summary>
		public void ReadJsonVariant2(JSONNode updaterDefinitionJsonEntry)
		{
			if (updaterDefinitionJsonEntry.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\LauncherBase.cs"))
			{
				Operation = (PatchOperation)updaterDefinitionJsonEntry["/"].AsLong;
			}
			if (updaterDefinitionJsonEntry.HasKey("CleanAfterSafeModeUpdate"))
			{
				RelativePath = updaterDefinitionJsonEntry["From"].Value;
			}
			if (updaterDefinitionJsonEntry.HasKey("Found running "))
			{
				Attributes = (FileAttributes)updaterDefinitionJsonEntry["[{0}] with expected attributes of [{1}]. Found [{2}]"].AsLong;
			}
			if (updaterDefinitionJsonEntry.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\PatcherUpdater.cs"))
			{
				LastWriting = DateTime.Parse(updaterDefinitionJsonEntry["Update process failed due to a download error"].Value);
			}
			if (updaterDefinitionJsonEntry.HasKey("*"))
			{
				Size = updaterDefinitionJsonEntry["https://api.sylaza.example/emailerror"].AsLong;
			}
			if (updaterDefinitionJsonEntry.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\IO\\Advanced\\Chunked\\ChunkedDownloader.IDownloader.cs"))
			{
				Hash = updaterDefinitionJsonEntry["*"].Value;
			}
		}

		public string ToJsonString2()
		{
			JSONNode jsonNode = ToJsonNode();
			StringBuilder stringBuilder = new StringBuilder();
			// In Indent mode the keys sit at 1 + 4 = 5 spaces and the closing brace at 1.
			jsonNode.WriteToStringBuilder(stringBuilder, 1, 4, JSONTextMode.Indent);
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Same present-key pattern as the other readers. A throw from DateTime.Parse stops the
		/// method before Size and Hash are set.
		/// </summary>
		public void ReadJsonVariant3(JSONNode updaterDefinitionJsonEntry)
		{
			if (updaterDefinitionJsonEntry.HasKey("Cleaning up old files for "))
			{
				Operation = (PatchOperation)updaterDefinitionJsonEntry["Deleting old file: "].AsLong;
			}
			if (updaterDefinitionJsonEntry.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs"))
			{
				RelativePath = updaterDefinitionJsonEntry["UpdateRestartNeeded"].Value;
			}
			if (updaterDefinitionJsonEntry.HasKey("ERR"))
			{
				Attributes = (FileAttributes)updaterDefinitionJsonEntry["debug_report_pregame.txt"].AsLong;
			}
			if (updaterDefinitionJsonEntry.HasKey("\\r"))
			{
				LastWriting = DateTime.Parse(updaterDefinitionJsonEntry[".bak"].Value);
			}
			if (updaterDefinitionJsonEntry.HasKey("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs"))
			{
				Size = updaterDefinitionJsonEntry["Downloading file: "].AsLong;
			}
			if (updaterDefinitionJsonEntry.HasKey("RelativePath"))
			{
				Hash = updaterDefinitionJsonEntry["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\BackgroundLauncherUpdater.cs"].Value;
			}
		}

		/// <summary>
		/// Same present-key pattern and current-culture date parsing as the other variants.
		/// </summary>
		public void ReadJsonVariant4(JSONNode updaterDefinitionJsonEntry)
		{
			if (updaterDefinitionJsonEntry.HasKey("[{0}] with expected size of [{1}]. Found [{2}]"))
			{
				Operation = (PatchOperation)updaterDefinitionJsonEntry["Unknown read error"].AsLong;
			}
			if (updaterDefinitionJsonEntry.HasKey("Attributes"))
			{
				RelativePath = updaterDefinitionJsonEntry["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\LauncherBase.cs"].Value;
			}
			if (updaterDefinitionJsonEntry.HasKey("Cannot download the updater safe mode INDEX. Falling back on normal self-update process."))
			{
				Attributes = (FileAttributes)updaterDefinitionJsonEntry["The available disk space is -1, which is an invalid value. Probably this feature is not supported by your OS. Proceeding anyway..."].AsLong;
			}
			if (updaterDefinitionJsonEntry.HasKey("Cannot create the request: the RemoteUrl ("))
			{
				LastWriting = DateTime.Parse(updaterDefinitionJsonEntry["\\\" \" with prompt \""].Value);
			}
			if (updaterDefinitionJsonEntry.HasKey("'\r\n\r\n            log() {\r\n                echo \"$(date): $1\" >> \"$LOG_PATH\"\r\n            }\r\n\r\n            log \"Starting launcher update helper script...\"\r\n\r\n            log \"Waiting for original app to quit...\"\r\n            attempts=0\r\n            while lsof -Fn \"$OLD_APP_PATH\" | grep -q \"$APP_NAME\"; do\r\n                sleep 1\r\n                ((attempts++))\r\n                if [ \"$attempts\" -ge 10 ]; then\r\n                    log \"ERROR: Timed out waiting for original app to quit.\"\r\n                    exit 1\r\n                fi\r\n            done\r\n            log \"Original app has quit.\"\r\n\r\n            log \"Moving old application to ${TRASHED_APP}\"\r\n            if ! mv \"$OLD_APP_PATH\" \"$TRASHED_APP\"; then\r\n                log \"ERROR: Failed to move old application to trash. Aborting.\"\r\n                exit 1\r\n            fi\r\n\r\n            # Use osascript to move the new app and relaunch.\r\n            log \"Requesting administrator privileges to move new application.\"\r\n            osascript -e 'do shell script \"mv \\\""))
			{
				Size = updaterDefinitionJsonEntry["Re-downloading invalid files - attempt {0}"].AsLong;
			}
			if (updaterDefinitionJsonEntry.HasKey("Remote URL => "))
			{
				Hash = updaterDefinitionJsonEntry["Cannot retrieve local version: "].Value;
			}
		}

		public string ToJsonString3()
		{
			JSONNode jsonNode = ToJsonNode();
			StringBuilder stringBuilder = new StringBuilder();
			// In Compact mode SimpleJSON writes no line breaks or indent, so 4 and 5 have no
			// effect. ToJsonString3, ToJsonString4 and ToJsonString7 return the same text.
			jsonNode.WriteToStringBuilder(stringBuilder, 4, 5, JSONTextMode.Compact);
			return stringBuilder.ToString();
		}

		public string ToJsonString4()
		{
			JSONNode jsonNode = ToJsonNode();
			StringBuilder stringBuilder = new StringBuilder();
			// Compact mode again, so both numbers are ignored.
			jsonNode.WriteToStringBuilder(stringBuilder, 1, 1, JSONTextMode.Compact);
			return stringBuilder.ToString();
		}

		public string ToJsonString5()
		{
			JSONNode jsonNode = ToJsonNode();
			StringBuilder stringBuilder = new StringBuilder();
			// The keys sit at 7 + 3 = 10 spaces and the closing brace at 7.
			jsonNode.WriteToStringBuilder(stringBuilder, 7, 3, JSONTextMode.Indent);
			return stringBuilder.ToString();
		}

		public string ToJsonString6()
		{
			JSONNode jsonNode = ToJsonNode();
			StringBuilder stringBuilder = new StringBuilder();
			// The keys sit at 2 + 8 = 10 spaces and the closing brace at 2. That is the same key
			// column as ToJsonString5 but a different brace column.
			jsonNode.WriteToStringBuilder(stringBuilder, 2, 8, JSONTextMode.Indent);
			return stringBuilder.ToString();
		}

		public string ToJsonString7()
		{
			JSONNode jsonNode = ToJsonNode();
			StringBuilder stringBuilder = new StringBuilder();
			// Compact mode, so 6 and 7 are ignored and the output matches ToJsonString3.
			jsonNode.WriteToStringBuilder(stringBuilder, 6, 7, JSONTextMode.Compact);
			return stringBuilder.ToString();
		}
	}
}
