namespace Launcher.Core
{
    /// <summary>
    /// A model object that is written to and read from a JSON node. Each model class reaches it
    /// through its own writer and reader.
    /// </summary>
    public interface IJsonSerializable
    {
        JSONNode ToJsonNode();

        void FromJsonNode(JSONNode node);
    }
}
