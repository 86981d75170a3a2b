/*
 * Gives BuildDefinitionEntry many named ways into and out of JSON that all behave alike. Each To
 * method returns a new ToJson object holding all five keys, whatever its name, and each From
 * method hands its node to FromJson. A node written by any To method can therefore be read by any
 * From method.
 */
namespace Launcher.Core
{
    /// <summary>
    /// The node readers and writers that the variant methods of <see cref="BuildDefinition"/> call on
    /// its entries. Each one reads or writes the entry under the same keys as FromJson and ToJson.
    /// </summary>
    public partial class BuildDefinitionEntry
    {
        /// <summary>
        /// The object is built afresh from the fields at call time, so changing a field afterwards
        /// does not alter a node already returned.
        /// </summary>
        public JSONNode ToArchiveNode()
        {
            return ToJson();
        }

        public JSONNode ToAttributesNode()
        {
            return ToJson();
        }

        public JSONNode ToChecksumNode()
        {
            return ToJson();
        }

        public JSONNode ToChunkNode()
        {
            return ToJson();
        }

        public JSONNode ToChunkSizeNode()
        {
            return ToJson();
        }

        public JSONNode ToCommandNode()
        {
            return ToJson();
        }

        public JSONNode ToDeviceNode()
        {
            return ToJson();
        }

        public JSONNode ToDownloadCanceledNode()
        {
            return ToJson();
        }

        public JSONNode ToFileListNode()
        {
            return ToJson();
        }

        public JSONNode ToFileNode()
        {
            return ToJson();
        }

        /// <summary>
        /// The result is the whole entry, not the hash alone: a caller that wants only the hash
        /// reads its "Hash" key.
        /// </summary>
        public JSONNode ToHashNode()
        {
            return ToJson();
        }

        public JSONNode ToPathNode()
        {
            return ToJson();
        }

        public JSONNode ToPlatformNode()
        {
            return ToJson();
        }

        public JSONNode ToProNode()
        {
            return ToJson();
        }

        public JSONNode ToSeparatorNode()
        {
            return ToJson();
        }

        /// <summary>
        /// This is also the whole entry, with the size under "Size" beside the other four keys.
        /// </summary>
        public JSONNode ToSizeNode()
        {
            return ToJson();
        }

        public JSONNode ToStatusNode()
        {
            return ToJson();
        }

        public JSONNode ToTimeoutNode()
        {
            return ToJson();
        }

        public JSONNode ToVersionNode()
        {
            return ToJson();
        }

        /// <summary>
        /// Keys missing from the node leave their fields as they were, so a node holding only
        /// "Size" changes Size and keeps RelativePath, Hash and the rest.
        /// </summary>
        public void FromArchiveNode(JSONNode node)
        {
            FromJson(node);
        }

        public void FromChecksumNode(JSONNode node)
        {
            FromJson(node);
        }

        /// <summary>
        /// A node with none of the five keys changes nothing, and keys other than those five are
        /// ignored.
        /// </summary>
        public void FromClosingBracketNode(JSONNode node)
        {
            FromJson(node);
        }

        public void FromCommandNode(JSONNode node)
        {
            FromJson(node);
        }

        public void FromDownloadErrorNode(JSONNode node)
        {
            FromJson(node);
        }

        public void FromErrorMessageNode(JSONNode node)
        {
            FromJson(node);
        }

        public void FromFileNode(JSONNode node)
        {
            FromJson(node);
        }

        public void FromHashNode(JSONNode node)
        {
            FromJson(node);
        }

        public void FromLogsFileNode(JSONNode node)
        {
            FromJson(node);
        }

        /// <summary>
        /// The node must not be null, because FromJson calls HasKey on it before it reads anything.
        /// </summary>
        public void FromPasswordPromptNode(JSONNode node)
        {
            FromJson(node);
        }

        public void FromPathNode(JSONNode node)
        {
            FromJson(node);
        }

        public void FromPlatformNode(JSONNode node)
        {
            FromJson(node);
        }

        public void FromSilentNode(JSONNode node)
        {
            FromJson(node);
        }

        public void FromSizeInfoNode(JSONNode node)
        {
            FromJson(node);
        }

        public void FromSizeNode(JSONNode node)
        {
            FromJson(node);
        }

        public void FromStatusNode(JSONNode node)
        {
            FromJson(node);
        }

        /// <summary>
        /// Reads the same five keys as every other From method.
        /// </summary>
        public void FromVersionNode(JSONNode node)
        {
            FromJson(node);
        }
    }
}
