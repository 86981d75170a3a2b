using System;
using System.IO;
using System.Text;

namespace Launcher.Core
{
    [Serializable]
    public class PatchDefinitionEntry : IJSONSerializable
    {
        public PatchOperation             Operation;
        public string                     RelativePath;
        public FileAttributes             Attributes;
        public DateTime                   LastWriting;
        public long                       Size;

        public JSONNode ToJson()
        {
            var node = new JSONObject();

            node.Add("Operation",    (JSONNode)new JSONNumber((double)(int)Operation));
            node.Add("RelativePath", (JSONNode)new JSONString(RelativePath));
            node.Add("Attributes",   (JSONNode)new JSONNumber((double)(int)Attributes));
            // The "u" format writes no offset and does not convert to UTC, so the stored value is
            // the raw wall-clock time of LastWriting.
            node.Add("LastWriting",  (JSONNode)new JSONString(LastWriting.ToString("u")));
            // Size passes through a double, so values above 2^53 bytes lose precision.
            node.Add("Size",         (JSONNode)new JSONNumber((double)Size));

            return node;
        }

        public void FromJson(JSONNode node_)
        {
            // Keys absent from the node leave the current field values untouched.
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
                // DateTime.Parse reads back the "u" text as local time, so Kind and the round trip
                // depend on the machine's culture and zone settings.
                LastWriting = DateTime.Parse(node_["LastWriting"].Value);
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

            // Serialization writes the nested object indented, with the start and indent widths
            // given here.
            node.WriteToStringBuilder(builder, 2, 5, JSONTextMode.Indent);

            return builder.ToString();
        }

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
