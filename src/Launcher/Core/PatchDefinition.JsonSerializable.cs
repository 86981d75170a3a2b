/*
 * Converts a patch definition (source and target versions, hash, total size and its entry list) to
 * and from SimpleJSON trees and strings. Several builder methods put the same five values into a
 * JSONObject, each under its own set of key strings, and serialize every entry with that entry's
 * ToJson. The string methods render one of those trees through WriteToStringBuilder, in either
 * indented or compact text. FromJson, LoadFrom and ReadFrom read only the From, To, Hash,
 * TotalSize and Entries keys, and AsGenericProperty is the builder that writes exactly those keys.
 * The IJsonSerializable members route to AsGenericProperty and FromJson.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Version = Launcher.Core.Versioning.Version;

namespace Launcher.Core
{
    public partial class PatchDefinition : IJsonSerializable
    {
        /// <summary>
        /// Writes From, To, Hash and TotalSize first and the entries array last, each under its own
        /// key string. FromJson looks for none of these keys, so loading this output keeps the
        /// current scalar values and only replaces Entries with an empty list.
        /// </summary>
        public JSONNode ToLegacyNode()
        {
            var properties = new JSONObject();
            properties.Add("Applying delta", new JSONString(From.ToString()));
            properties.Add("GalsaRix Virtual main application", new JSONString(To.ToString()));
            properties.Add("Building signatures", new JSONString(Hash));
            properties.Add("Not enough disk space for the update. Required space [{0}], available space [{1}]", new JSONNumber(TotalSize));
            var entriesJson = new JSONArray();
            // Entries are added in list order, so each array index matches its index in Entries.
            for (var i = 0; i < Entries.Count; i++)
            {
                var currentEntry = Entries[i];
                entriesJson.Add(currentEntry.ToJson());
            }
            properties.Add("Error downloading \"{0}\": {1}", entriesJson);
            return properties;
        }

        public string ToLegacyJson()
        {
            var node = ToLegacyNode();
            var sb = new StringBuilder();
            // In indented mode the object starts at an indent of 7, and each nesting level adds 2
            // more spaces.
            node.WriteToStringBuilder(sb, 7, 2, JSONTextMode.Indent);
            return sb.ToString();
        }

        public string ToAttributesJson()
        {
            var node = ToAttributesNode();
            var sb = new StringBuilder();
            // Compact mode writes no line breaks or indentation, so the indent arguments 5 and 5
            // leave no trace in the output.
            node.WriteToStringBuilder(sb, 5, 5, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// A scalar is assigned only when its key is present, so a missing key leaves the current
        /// From, To, Hash or TotalSize unchanged. Entries is different: it is replaced on every
        /// call and stays empty when the key is absent. For example, {"Hash":"x"} changes Hash to x
        /// and empties Entries.
        /// </summary>
        public void FromJson(JSONNode myJson)
        {
            if (myJson.HasKey("From"))
            {
                From = new Version(myJson["From"].Value);
            }

            if (myJson.HasKey("To"))
            {
                To = new Version(myJson["To"].Value);
            }

            if (myJson.HasKey("Hash"))
            {
                Hash = myJson["Hash"].Value;
            }

            if (myJson.HasKey("TotalSize"))
            {
                TotalSize = myJson["TotalSize"].AsLong;
            }
            // Assigning a new list rather than clearing the old one means a list reference held
            // elsewhere keeps its old contents.
            Entries = new List<PatchDefinitionEntry>();
            if (myJson.HasKey("Entries"))
            {
                var entriesJson = myJson["Entries"].AsArray;
                for (var i = 0; i < entriesJson.Count; i++)
                {
                    var entryNode = entriesJson[i];
                    // Each array element gets a new entry filled by that entry's own FromJson, so
                    // the array order is kept.
                    var currentEntry = new PatchDefinitionEntry();
                    currentEntry.FromJson(entryNode);
                    Entries.Add(currentEntry);
                }
            }
        }

        public string ToInternalJson2()
        {
            var node = GetInternalProperties();
            var sb = new StringBuilder();
            // Uses compact mode like ToInternalJson, so the different indent arguments give the
            // same text.
            node.WriteToStringBuilder(sb, 6, 5, JSONTextMode.Compact);
            return sb.ToString();
        }

        public string ToGenericJson()
        {
            var node = AsGenericProperty();
            var sb = new StringBuilder();
            // This string uses the generic key set, the only one whose keys the loaders in this
            // class read.
            node.WriteToStringBuilder(sb, 4, 0, JSONTextMode.Compact);
            return sb.ToString();
        }

        public string ToJsonString6()
        {
            // Serializes whatever ToJsonNode returns, in compact form.
            var node = ToJsonNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 4, 4, JSONTextMode.Compact);
            return sb.ToString();
        }

        public string ToGenericJson2()
        {
            var node = AsGenericProperty();
            var sb = new StringBuilder();
            // Produces the same text as ToGenericJson, because compact mode ignores both indent
            // arguments.
            node.WriteToStringBuilder(sb, 6, 3, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Same order and values as AsGenericProperty, but only the size is stored under a plain
        /// name ("Size"). None of its keys matches what FromJson reads.
        /// </summary>
        public JSONNode GetInternalProperties()
        {
            var properties = new JSONObject();
            properties.Add("UpdateFailed", new JSONString(From.ToString()));
            properties.Add("No updater definition found on remote server. The Launcher update will be skipped. Problem reference: ", new JSONString(To.ToString()));
            properties.Add("LauncherNonFatal", new JSONString(Hash));
            properties.Add("Size", new JSONNumber(TotalSize));
            var entriesJson = new JSONArray();
            for(var i = 0; i < Entries.Count; i++)
            {
                var currentEntry = Entries[i];
                entriesJson.Add(currentEntry.ToJson());
            }
            properties.Add("Debug Mode => {0}\n", entriesJson);
            return properties;
        }

        /// <summary>
        /// Its key names match the keys that FromJson, LoadFrom and ReadFrom check with HasKey, so
        /// its output fills every field on load.
        /// </summary>
        public JSONNode AsGenericProperty()
        {
            var properties = new JSONObject();
            properties.Add("From", new JSONString(From.ToString()));
            properties.Add("To", new JSONString(To.ToString()));
            properties.Add("Hash", new JSONString(Hash));
            properties.Add("TotalSize", new JSONNumber(TotalSize));
            var entriesJson = new JSONArray();
            for(var i = 0; i < Entries.Count; i++)
            {
                var currentEntry = Entries[i];
                entriesJson.Add(currentEntry.ToJson());
            }
            properties.Add("Entries", entriesJson);
            return properties;
        }

        public string ToCompactJson()
        {
            var node = ToLegacyNode();
            var sb = new StringBuilder();
            // Renders the legacy tree compactly from indent 0. ToLegacyJson gives the same content
            // in indented form.
            node.WriteToStringBuilder(sb, 0, 0, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Same rules as FromJson: absent scalars keep their values, Entries is rebuilt, and each
        /// entry uses FromJson.
        /// </summary>
        public void LoadFrom(JSONNode myJson)
        {
            if (myJson.HasKey("From"))
            {
                From = new Version(myJson["From"].Value);
            }

            if (myJson.HasKey("To"))
            {
                To = new Version(myJson["To"].Value);
            }

            if (myJson.HasKey("Hash"))
            {
                Hash = myJson["Hash"].Value;
            }

            if (myJson.HasKey("TotalSize"))
            {
                TotalSize = myJson["TotalSize"].AsLong;
            }
            // As in FromJson, Entries is rebuilt even when the key is missing.
            Entries = new List<PatchDefinitionEntry>();
            if (myJson.HasKey("Entries"))
            {
                var entriesJson = myJson["Entries"].AsArray;
                for (var i = 0; i < entriesJson.Count; i++)
                {
                    var entryNode = entriesJson[i];
                    var currentEntry = new PatchDefinitionEntry();
                    currentEntry.FromJson(entryNode);
                    Entries.Add(currentEntry);
                }
            }
        }

        /// <summary>
        /// Same rules as FromJson, with each entry read through its FromJson.
        /// </summary>
        public void ReadFrom(JSONNode myJson)
        {
            if (myJson.HasKey("From"))
            {
                From = new Version(myJson["From"].Value);
            }

            if (myJson.HasKey("To"))
            {
                To = new Version(myJson["To"].Value);
            }

            if (myJson.HasKey("Hash"))
            {
                Hash = myJson["Hash"].Value;
            }

            if (myJson.HasKey("TotalSize"))
            {
                TotalSize = myJson["TotalSize"].AsLong;
            }
            // As in FromJson, Entries is rebuilt even when the key is missing.
            Entries = new List<PatchDefinitionEntry>();
            if (myJson.HasKey("Entries"))
            {
                var entriesJson = myJson["Entries"].AsArray;
                for (var i = 0; i < entriesJson.Count; i++)
                {
                    var entryNode = entriesJson[i];
                    var currentEntry = new PatchDefinitionEntry();
                    currentEntry.FromJson(entryNode);
                    Entries.Add(currentEntry);
                }
            }
        }

        public string ToInternalJson()
        {
            var node = GetInternalProperties();
            var sb = new StringBuilder();
            // Compact output, identical to ToInternalJson2 apart from indent arguments that have
            // no effect in this mode.
            node.WriteToStringBuilder(sb, 6, 3, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Puts the same five values under another key set that none of the loaders here reads. The
        /// entries array again comes last, in list order.
        /// </summary>
        public JSONNode ToAttributesNode()
        {
            var properties = new JSONObject();
            properties.Add("Attributes", new JSONString(From.ToString()));
            properties.Add("Update context completed initialization.", new JSONString(To.ToString()));
            properties.Add("] process INCOMPLETE: restart is needed! <===", new JSONString(Hash));
            properties.Add("Building signatures", new JSONNumber(TotalSize));
            var entriesJson = new JSONArray();
            for (var i = 0; i < Entries.Count; i++)
            {
                var currentEntry = Entries[i];
                entriesJson.Add(currentEntry.ToJson());
            }
            properties.Add("Cannot decompress the SAFE MODE archive.", entriesJson);
            return properties;
        }

        /// <summary>
        /// This is an explicit implementation, reachable only through an IJsonSerializable
        /// reference. It returns the generic tree whose keys the loaders read.
        /// </summary>
        JSONNode IJsonSerializable.ToJsonNode()
        {
            return AsGenericProperty();
        }

        /// <summary>
        /// Delegates to FromJson, so loading through the interface follows the same rules: absent
        /// scalars keep their values and Entries is rebuilt.
        /// </summary>
        void IJsonSerializable.FromJsonNode(JSONNode node)
        {
            FromJson(node);
        }
    }
}
