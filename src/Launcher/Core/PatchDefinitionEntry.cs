/*
 * Holds one file record of a patch definition and converts it to and from JSON. ToJson writes the
 * enums as integers and the time as UTC text. FromJson reads back only the keys that are present.
 * ToJsonString renders the ToJson node as indented text. The explicit IJsonSerializable members
 * pass straight to ToJson and FromJson.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Launcher.Core
{
    [Serializable]
    public class PatchDefinitionEntry : IJsonSerializable
    {
        public PatchOperation             Operation;
        public string                     RelativePath;
        public FileAttributes             Attributes;
        public DateTime                   LastWriting;
        public long                       Size;

        public JSONNode ToJson()
        {
            var node = new JSONObject();

            node.Add("Operation",    new JSONNumber((int)Operation));
            node.Add("RelativePath", new JSONString(RelativePath));
            // The flags are stored as one combined integer; for example, ReadOnly (1) together
            // with Hidden (2) is written as 3 and cast back to both flags on read.
            node.Add("Attributes",   new JSONNumber((int)Attributes));
            // The "u" format marks the text as UTC ("Z") but does not convert, so the time is
            // turned into UTC first.
            node.Add("LastWriting",  new JSONString(LastWriting.ToUniversalTime().ToString("u")));
            node.Add("Size",         new JSONNumber(Size));

            return node;
        }

        public void FromJson(JSONNode node_)
        {
            // A missing key leaves that field at its current value, so a partial node updates only
            // the fields it names.
            if (node_.HasKey("Operation"))
            {
                Operation = (PatchOperation)node_["Operation"].AsInt;
            }

            if (node_.HasKey("RelativePath"))
            {
                RelativePath = node_["RelativePath"].Value;
            }

            if (node_.HasKey("Attributes"))
            {
                Attributes = (FileAttributes)node_["Attributes"].AsInt;
            }

            if (node_.HasKey("LastWriting"))
            {
                // DateTime.Parse reads the "u" text with the invariant calendar, as it was written,
                // and returns the same instant as local time (Kind Local).
                LastWriting = DateTime.Parse(node_["LastWriting"].Value, CultureInfo.InvariantCulture);
            }

            if (node_.HasKey("Size"))
            {
                Size = node_["Size"].AsLong;
            }
        }

        public string ToJsonString()
        {
            var node    = ToJson();
            var builder = new StringBuilder();

            node.WriteToStringBuilder(builder, 2, 5, JSONTextMode.Indent);

            return builder.ToString();
        }

        /// <summary>
        /// Explicit implementations reach the same code when the entry is used through the
        /// interface.
        /// </summary>
        JSONNode IJsonSerializable.ToJsonNode()
        {
            return ToJson();
        }

        void IJsonSerializable.FromJsonNode(JSONNode node)
        {
            FromJson(node);
        }
    }
}
