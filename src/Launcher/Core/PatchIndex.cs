/*
 * Converts a list of patch entries to and from a JSON object holding one "Patches" array, with
 * each element handled by the entry's own Serialize or Deserialize.
 */
namespace Launcher.Core
{
    [System.Serializable]
    public class PatchIndex : IJsonSerializable
    {
        public System.Collections.Generic.List<PatchIndexEntry> Patches;

        public PatchIndex()
        {
        }

        public JSONNode ToJsonNode()
        {
            JSONObject node = new JSONObject();
            JSONArray patches = new JSONArray();
            // Entries are written in list order, so reading back keeps each entry at the same
            // index.
            foreach (PatchIndexEntry patch in Patches)
            {
                patches.Add(patch.Serialize());
            }
            node.Add("Patches", patches);
            return node;
        }

        public void FromJsonNode(JSONNode node)
        {
            if (node.HasKey("Patches"))
            {
                JSONArray patches = node["Patches"].AsArray;
                // Capacity matches the array length because each element becomes one entry.
                Patches = new System.Collections.Generic.List<PatchIndexEntry>(patches.Count);

                for (int i = 0; i < patches.Count; i++)
                {
                    JSONNode patchNode = patches[i];
                    PatchIndexEntry patch = new PatchIndexEntry();
                    patch.Deserialize(patchNode);
                    Patches.Add(patch);
                }
                return;
            }
            // A missing "Patches" key yields an empty list rather than leaving the field unset.
            Patches = new System.Collections.Generic.List<PatchIndexEntry>();
        }
    }
}
