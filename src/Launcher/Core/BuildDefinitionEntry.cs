/*
 * Holds one build file's entry and writes it to, or reads it from, a JSON object under five fixed
 * keys. The explicit IJsonSerializable members pass straight through to ToJson and FromJson, and
 * these are what the serializer calls.
 */
using System;
using System.Globalization;
using System.IO;

namespace Launcher.Core
{
    /// <summary>
    /// One file of a build: where it lies under the build's root, its attributes, last write time,
    /// size in bytes and SHA-1 hash as lowercase hex.
    /// </summary>
    [Serializable]
    public partial class BuildDefinitionEntry : IJsonSerializable
    {
        public string         RelativePath;
        public FileAttributes Attributes;
        public DateTime       LastWriting;
        public long           Size;
        public string         Hash;

        public JSONNode ToJson()
        {
            var node = new JSONObject();

            node.Add("RelativePath", new JSONString(RelativePath));
            // The flags are written as their int sum, so ReadOnly together with Hidden is written
            // as 3.
            node.Add("Attributes",   new JSONNumber((int)Attributes));
            // The time is converted to UTC first, so the text names the same instant on any
            // machine; the "u" pattern ends in Z.
            node.Add("LastWriting",  new JSONString(LastWriting.ToUniversalTime().ToString("u")));
            node.Add("Size",         new JSONNumber(Size));
            node.Add("Hash",         new JSONString(Hash));

            return node;
        }

        public void FromJson(JSONNode node)
        {
            if (node.HasKey("RelativePath"))
            {
                RelativePath = node["RelativePath"].Value;
            }

            if (node.HasKey("Attributes"))
            {
                Attributes = (FileAttributes)node["Attributes"].AsInt;
            }

            if (node.HasKey("LastWriting"))
            {
                // Text ending in Z parses to the machine's local time, so a round trip keeps the
                // instant but the value's Kind becomes Local.
                LastWriting = DateTime.Parse(node["LastWriting"].Value, CultureInfo.InvariantCulture);
            }

            if (node.HasKey("Size"))
            {
                Size = node["Size"].AsLong;
            }

            if (node.HasKey("Hash"))
            {
                Hash = node["Hash"].Value;
            }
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
