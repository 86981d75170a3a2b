/*
 * Keeps an ordered array of BuildDefinitionEntry objects and converts it to and from JSONNode
 * trees or JSON text. Every To...Node method builds a fresh object with exactly one key. That
 * key's array holds one node per entry, made by a chosen entry method, in array order. Each
 * To...String method prints one of those nodes with its own indent settings. Every From...Node
 * method tests the node for a key and then either replaces Entries with entries parsed element by
 * element, or sets it to an empty array. ToJson and FromJson are the pair behind
 * IJsonSerializable, and all writers need Entries assigned first, since the field starts out null.
 */
using System.Text;

namespace Launcher.Core
{
    [System.Serializable]
    public class BuildDefinition : IJsonSerializable
    {
        /// <summary>
        /// Null until assigned or until a From...Node method runs. Each From method replaces the
        /// whole array rather than merging into it. Every To method reads the field directly, so
        /// calling one while it is null throws NullReferenceException, as does a null slot inside
        /// it.
        /// </summary>
        public BuildDefinitionEntry[] Entries;

        /// <summary>
        /// Prints ToAttributesNode as indented text starting at indent 6, adding 8 spaces per
        /// level. The single key line gets 6+8 = 14 spaces, each array element 14+8 = 22, the
        /// closing bracket 14 and the closing brace 6. The opening brace itself gets no leading
        /// spaces.
        /// </summary>
        public string ToAttributesString()
        {
            var node = ToAttributesNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 6, 8, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Maps the key "true" to one ToAttributesNode result per entry, so each element is itself
        /// an object built by that entry. The key is a string, not a JSON boolean. Empty Entries
        /// still produces the key, holding an empty array.
        /// </summary>
        public JSONNode ToTrueNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToAttributesNode());
            }

            node.Add("true", array);
            return node;
        }

        /// <summary>
        /// Same shape as the other writers, with elements from each entry's ToStatusNode. The key
        /// holds quote marks, a carriage return, a line feed and spaces; the writer escapes the
        /// line break, so the key stays one JSON string.
        /// </summary>
        public JSONNode ToTrashedAppNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            foreach (var el in Entries)
            {
                array.Add(el.ToStatusNode());
            }

            node.Add("'\r\n            TRASHED_APP='", array);
            return node;
        }

        /// <summary>
        /// Reads the array under "Size" and rebuilds Entries with one new entry per element, parsed
        /// by the entry's FromStatusNode. The new array is assigned before it is filled. If an
        /// entry's parse throws partway, Entries keeps the entries parsed so far, followed by null
        /// slots.
        /// </summary>
        public void FromSizeNode(JSONNode s)
        {
            if (s.HasKey("Size"))
            {
                var array = s["Size"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromStatusNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                // A missing key yields an empty array, never null, so the To methods still run
                // afterwards and write an empty list.
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Wraps each entry's ToVersionNode output. ToSeparatorNode builds the same elements and
        /// differs only in its key.
        /// </summary>
        public JSONNode ToMemoryNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToVersionNode());
            }

            node.Add(" - Memory: ", array);
            return node;
        }

        public string ToDownloadCanceledString()
        {
            var node = ToDownloadCanceledNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 8, 4, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Wraps each entry's ToPlatformNode output. ToFamilyNode builds the same array under a
        /// different key.
        /// </summary>
        public JSONNode ToEmptyKeyNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            foreach (var el in Entries)
            {
                array.Add(el.ToPlatformNode());
            }

            node.Add("", array);
            return node;
        }

        /// <summary>
        /// Inverse of ToJson: reads the "Entries" array and parses each element with the entry's
        /// own FromJson, keeping count and order. ToEntriesListNode also writes under "Entries",
        /// and this method reads that output the same way, through FromJson, whichever entry method
        /// produced the elements.
        /// </summary>
        public void FromJson(JSONNode s)
        {
            if (s.HasKey("Entries"))
            {
                var array = s["Entries"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromJson(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Rebuilds Entries with each element parsed by the entry's FromVersionNode. Without the
        /// tested key, Entries becomes empty.
        /// </summary>
        public void FromErrorMessageNode(JSONNode s)
        {
            if (s.HasKey("{0}:{1}"))
            {
                var array = s["\n\nError Message\n"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromVersionNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Wraps each entry's ToProNode output under "pro". The foreach loop visits entries in
        /// index order, just like the for loops elsewhere, so the loop style does not change the
        /// output.
        /// </summary>
        public JSONNode ToProNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            foreach (var el in Entries)
            {
                array.Add(el.ToProNode());
            }

            node.Add("pro", array);
            return node;
        }

        /// <summary>
        /// Compact text of ToEmptyKeyNode. In compact mode the writer adds no line breaks or
        /// indentation, so the 6 and 8 have no effect on the result.
        /// </summary>
        public string ToEmptyKeyString()
        {
            var node = ToEmptyKeyNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 6, 8, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Each element comes from the entry's ToTimeoutNode. The key contains a {0} placeholder,
        /// but nothing here formats it, so the braces appear literally in the output.
        /// </summary>
        public JSONNode ToChunkSizeNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToTimeoutNode());
            }

            node.Add("Chunk size cannot be less than {0}", array);
            return node;
        }

        /// <summary>
        /// Parses elements with the entry's FromPasswordPromptNode, the method on
        /// BuildDefinitionEntry rather than this class's method of the same name. Without the
        /// tested key, Entries ends up empty.
        /// </summary>
        public void FromRemoteUrlNode(JSONNode s)
        {
            if (s.HasKey("LauncherErrorReporter background send failure: "))
            {
                var array = s["\nRemote URL => "].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromPasswordPromptNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Indented text of ToJson with indent 6 and increment 0. Nesting adds no spaces, so the
        /// key, each element and the closing bracket and brace all line up at 6.
        /// ToIndentedJsonString prints the same tree with step 2, and both texts hold the same
        /// data.
        /// </summary>
        public string ToJsonString()
        {
            var node = ToJson();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 6, 0, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Parses each element with the entry's FromPlatformNode. As in every From method, elements
        /// map one to one onto slots: element i becomes Entries[i].
        /// </summary>
        public void FromAttributesNode(JSONNode s)
        {
            if (s.HasKey("\nRemote URL => "))
            {
                var array = s["Attributes"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromPlatformNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Parses elements with the entry's FromArchiveNode. FromVersionPrefixNode,
        /// FromDirtyContextNode and FromUrlNode use the same parser and differ only in the keys
        /// they test and read.
        /// </summary>
        public void FromVirtualNode(JSONNode s)
        {
            if (s.HasKey("Unchanged file: {0}"))
            {
                var array = s["BravoZo"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromArchiveNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Main writer: one object with key "Entries" whose array holds each entry's ToJson result
        /// in order. It backs IJsonSerializable.ToJsonNode and both JSON string methods, and
        /// FromJson reads it back. Example: zero entries give the key with an empty array rather
        /// than no key, so FromJson takes the present-key branch and still yields an empty Entries.
        /// </summary>
        public JSONNode ToJson()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            foreach (var el in Entries)
            {
                array.Add(el.ToJson());
            }

            node.Add("Entries", array);
            return node;
        }

        /// <summary>
        /// Parses elements with the entry's FromDownloadErrorNode, the same entry parser that
        /// FromSafeModeNode uses under other keys.
        /// </summary>
        public void FromVersionFormatNode(JSONNode s)
        {
            if (s.HasKey("OnStartLate"))
            {
                var array = s["{0}.{1}.{2}"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromDownloadErrorNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Indented text of ToRelativePathNode from indent 8, step 4: the key at 12 spaces, the
        /// elements at 16.
        /// </summary>
        public string ToRelativePathString()
        {
            var node = ToRelativePathNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 8, 4, JSONTextMode.Indent);
            return sb.ToString();
        }

        public JSONNode ToProcessorNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToDownloadCanceledNode());
            }

            node.Add("Processor: ", array);
            return node;
        }

        /// <summary>
        /// Shares its key with ToFamilyListNode, which fills the array from ToChecksumNode instead.
        /// A reader of the result cannot tell from the key which method built it.
        /// </summary>
        public JSONNode ToFamilyNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToPlatformNode());
            }

            node.Add(" - Family: ", array);
            return node;
        }

        /// <summary>
        /// Compact text of ToProNode. The 5 and 1 spacing values are ignored in compact mode.
        /// </summary>
        public string ToProString()
        {
            var node = ToProNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 5, 1, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Indented text of ToTimeoutNode from indent 3, step 4: the key at 7 spaces, the elements
        /// at 11.
        /// </summary>
        public string ToTimeoutString()
        {
            var node = ToTimeoutNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 3, 4, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Tests and reads the same key that ToInstalledNode writes, parsing elements with the
        /// entry's FromChecksumNode. An object from ToInstalledNode therefore loads back with its
        /// entry count unchanged.
        /// </summary>
        public void FromInstalledNode(JSONNode s)
        {
            if (s.HasKey("Installed {0}"))
            {
                var array = s["Installed {0}"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromChecksumNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Parses elements with the entry-level FromSizeNode on BuildDefinitionEntry, not this
        /// class's FromSizeNode, which takes a whole object with a "Size" key.
        /// </summary>
        public void FromUpdateProcessNode(JSONNode s)
        {
            if (s.HasKey("Update process completed. Applied {0} patches with {1} operations."))
            {
                var array = s[""].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromSizeNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// ToJson printed from indent 2 with step 2: the key at 4 spaces, the elements at 6, the
        /// closing bracket at 4 and the closing brace at 2.
        /// </summary>
        public string ToIndentedJsonString()
        {
            var node = ToJson();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 2, 2, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Indented text of ToInstalledNode from indent 6, step 5: the key at 11 spaces, the
        /// elements at 16.
        /// </summary>
        public string ToInstalledString()
        {
            var node = ToInstalledNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 6, 5, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Parses elements with the entry's FromSilentNode, as FromFormFeedNode does.
        /// </summary>
        public void FromPatchArchiveNode(JSONNode s)
        {
            if (s.HasKey("UpdateCompleted"))
            {
                var array = s["Downloaded patch archive {0}_{1}."].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromSilentNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                // When the check key is absent, the array is empty and holds no null slot.
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Indent 8 with step 0 keeps every inner line of ToLauncherStartNode at 8 spaces.
        /// </summary>
        public string ToLauncherStartString()
        {
            var node = ToLauncherStartNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 8, 0, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Rebuilds Entries with the entry's FromArchiveNode. A present key with zero elements
        /// gives an empty array, the same result as the missing-key branch.
        /// </summary>
        public void FromVersionPrefixNode(JSONNode s)
        {
            if (s.HasKey("\n"))
            {
                var array = s["v"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromArchiveNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Uses the entry's FromSizeInfoNode, as FromAcceptNode and FromUpdateFailedNode do.
        /// FromRemoteUrlNode calls the entry-level method with this name, not this one.
        /// </summary>
        public void FromPasswordPromptNode(JSONNode s)
        {
            if (s.HasKey(""))
            {
                var array = s["BravoZo Launcher needs to update itself. Please enter your password to continue."].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromSizeInfoNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Compact text of ToBracketNode. The bracket key is written as a quoted string, so the
        /// output still parses as JSON.
        /// </summary>
        public string ToBracketString()
        {
            var node = ToBracketNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 2, 8, JSONTextMode.Compact);
            return sb.ToString();
        }

        public string ToCompactDownloadCanceledString()
        {
            var node = ToDownloadCanceledNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 0, 2, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Elements come from each entry's ToChunkNode. The placeholders in the key are never
        /// filled here and stay literal.
        /// </summary>
        public JSONNode ToChunksNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToChunkNode());
            }

            node.Add("Downloaded and stored on disk [{0}/{1}] chunks in [{2}s] on [{3}] threads.", array);
            return node;
        }

        /// <summary>
        /// Elements come from the entry's ToSeparatorNode, the same array ToBracketNode builds
        /// under its own key.
        /// </summary>
        public JSONNode ToSha1Node()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            foreach (var el in Entries)
            {
                array.Add(el.ToSeparatorNode());
            }

            node.Add("SHA1", array);
            return node;
        }

        /// <summary>
        /// Parses with FromArchiveNode. The tested key is a long literal that HasKey compares as an
        /// exact string, so case and every separator must match.
        /// </summary>
        public void FromDirtyContextNode(JSONNode s)
        {
            if (s.HasKey(@"D:\Projects\GalsaRixVirtual\BravoZo2\Launcher\Assets\CalviTor\Patch\Launcher\Scripts\Core\UpdatingContext.cs"))
            {
                var array = s["Context is set to dirty: updater restart required. The files "].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromArchiveNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Parses each element with the entry's FromJson, like this class's FromJson.
        /// FromDeletedFileNode reads the same array key with the same parser and differs only in
        /// the key it tests.
        /// </summary>
        public void FromNewFileNode(JSONNode s)
        {
            if (s.HasKey("Adding new file: {0}"))
            {
                var array = s["\n"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromJson(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        public JSONNode ToRepairNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToArchiveNode());
            }

            node.Add("Repairing process completed. Checked {0} files, repaired {1} files, skipped {2} files.", array);
            return node;
        }

        /// <summary>
        /// Parses with FromSizeInfoNode. FromErrorReportNode reads the same array key but parses
        /// its elements with FromChecksumNode.
        /// </summary>
        public void FromAcceptNode(JSONNode s)
        {
            if (s.HasKey("To"))
            {
                var array = s["*/*"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromSizeInfoNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Builds ToChecksumNode elements, the same array ToInstalledNode and ToConnectionErrorNode
        /// build under their own keys.
        /// </summary>
        public JSONNode ToFamilyListNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToChecksumNode());
            }

            node.Add(" - Family: ", array);
            return node;
        }

        /// <summary>
        /// Compact counterpart of ToAttributesString; both print ToAttributesNode, and here the 2
        /// and 0 have no effect.
        /// </summary>
        public string ToCompactAttributesString()
        {
            var node = ToAttributesNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 2, 0, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Parses each element with the entry's FromPathNode. A non-empty array gives the same
        /// count of fresh entries.
        /// </summary>
        public void FromSilentNode(JSONNode s)
        {
            if (s.HasKey("url"))
            {
                var array = s["/s"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromPathNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Builds the same array as ToMemoryNode, each entry's ToVersionNode, under a different
        /// key.
        /// </summary>
        public JSONNode ToSeparatorNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToVersionNode());
            }

            node.Add(" - ", array);
            return node;
        }

        /// <summary>
        /// Indented text of ToSha1Node from indent 2, step 6: the key at 8 spaces, the elements at
        /// 14.
        /// </summary>
        public string ToSha1String()
        {
            var node = ToSha1Node();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 2, 6, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Writes under "Entries", the key FromJson reads, but with ToPathNode elements instead of
        /// ToJson ones.
        /// </summary>
        public JSONNode ToEntriesListNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToPathNode());
            }

            node.Add("Entries", array);
            return node;
        }

        /// <summary>
        /// Writes the key that FromInstalledNode tests and reads. The {0} placeholder in it stays
        /// literal.
        /// </summary>
        public JSONNode ToInstalledNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            foreach (var el in Entries)
            {
                array.Add(el.ToChecksumNode());
            }

            node.Add("Installed {0}", array);
            return node;
        }

        /// <summary>
        /// The tested key is a backslash followed by f: the escaped backslash makes it two
        /// characters, not a form-feed control character.
        /// </summary>
        public void FromFormFeedNode(JSONNode s)
        {
            if (s.HasKey("\\f"))
            {
                var array = s[""].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromSilentNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Elements come from each entry's ToCommandNode. The key ends in a newline character and
        /// holds a {0} placeholder, and both stay part of the key text.
        /// </summary>
        public JSONNode ToTimeoutNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToCommandNode());
            }

            node.Add("timeout /t {0} /nobreak > nul\n", array);
            return node;
        }

        /// <summary>
        /// Parses with the entry's FromClosingBracketNode. It reads the same array key as
        /// FromPasswordPromptNode but uses a different entry parser.
        /// </summary>
        public void FromLauncherUpdateNode(JSONNode s)
        {
            if (s.HasKey("BravoZo"))
            {
                var array = s["BravoZo Launcher needs to update itself. Please enter your password to continue."].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromClosingBracketNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Builds ToSeparatorNode elements, the same array as ToSha1Node, under a bracket key.
        /// </summary>
        public JSONNode ToBracketNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToSeparatorNode());
            }

            node.Add("[", array);
            return node;
        }

        /// <summary>
        /// Indent 8, step 8: the key at 16 spaces, the elements at 24.
        /// </summary>
        public string ToIndentedDownloadCanceledString()
        {
            var node = ToDownloadCanceledNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 8, 8, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// ToUpdateCompletedNode printed with indent 8, step 0, so all inner lines sit at 8 spaces.
        /// </summary>
        public string ToUpdateCompletedString()
        {
            var node = ToUpdateCompletedNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 8, 0, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Indent 4, step 2: the key at 6 spaces, the elements at 8. ToCompactChunksString prints
        /// the same node without whitespace.
        /// </summary>
        public string ToChunksString()
        {
            var node = ToChunksNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 4, 2, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Compact text of ToSystemMemoryNode; the 0 and 7 are ignored in compact mode.
        /// </summary>
        public string ToSystemMemoryString()
        {
            var node = ToSystemMemoryNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 0, 7, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Builds ToChecksumNode elements under a long multi-line key. The writer escapes its line
        /// breaks, so the key stays a single JSON string.
        /// </summary>
        public JSONNode ToConnectionErrorNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToChecksumNode());
            }

            node.Add("Cannot connect to servers...\n\nThe most likely reason for this is an\nAnti-Virus Scanner or Firewall running on your computer\nthat is blocking access to GalsaRix Virtual's servers.\n\nPlease add GalsaRix Virtual as a trusted application, and try again.", array);
            return node;
        }

        /// <summary>
        /// Compact text of ToPatcherUpdaterNode; ToIndentedPatcherUpdaterString prints the same
        /// node indented.
        /// </summary>
        public string ToPatcherUpdaterString()
        {
            var node = ToPatcherUpdaterNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 4, 4, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Elements come from each entry's ToHashNode. FromDeviceNode is the method here that
        /// parses elements with the matching entry-level FromHashNode.
        /// </summary>
        public JSONNode ToClosingBracketNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToHashNode());
            }

            node.Add("]", array);
            return node;
        }

        public string ToCompactChunksString()
        {
            var node = ToChunksNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 6, 6, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Elements come from each entry's ToChunkSizeNode. The key is a verbatim string, so its
        /// backslashes are literal characters, and the writer escapes each one as a double
        /// backslash.
        /// </summary>
        public JSONNode ToPatcherUpdaterNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            foreach (var el in Entries)
            {
                array.Add(el.ToChunkSizeNode());
            }

            node.Add(@"D:\Projects\GalsaRixVirtual\BravoZo2\Launcher\Assets\CalviTor\Patch\Launcher\Scripts\Core\PatcherUpdater.cs", array);
            return node;
        }

        /// <summary>
        /// Parses with the entry's FromDownloadErrorNode, sharing that parser with
        /// FromVersionFormatNode.
        /// </summary>
        public void FromSafeModeNode(JSONNode s)
        {
            if (s.HasKey("SetCurrentVersion"))
            {
                var array = s["PatcherUpdaterSafeMode"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromDownloadErrorNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Parses with the entry's FromStatusNode, the same parser FromSizeNode uses.
        /// </summary>
        public void FromPatchesIndexNode(JSONNode s)
        {
            if (s.HasKey("Updating process FAILED!  Cannot find file download location"))
            {
                var array = s["No patches index found on the remote server. The Update process will be skipped."].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromStatusNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Indent 1, step 2: the key at 3 spaces, the elements at 5.
        /// </summary>
        public string ToTrashedAppString()
        {
            var node = ToTrashedAppNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 1, 2, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Indent 5, step 8: the key at 13 spaces, the elements at 21.
        /// </summary>
        public string ToIndentedPatcherUpdaterString()
        {
            var node = ToPatcherUpdaterNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 5, 8, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Builds ToFileListNode elements. ToRelativePathListNode writes the same key with
        /// ToArchiveNode elements, and FromRelativePathNode reads that key.
        /// </summary>
        public JSONNode ToRelativePathNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            foreach (var el in Entries)
            {
                array.Add(el.ToFileListNode());
            }

            node.Add("RelativePath", array);
            return node;
        }

        /// <summary>
        /// Parses with the entry-level FromErrorMessageNode, the same parser used by
        /// FromClosingBracketNode, FromPromptNode, FromDownloadErrorNode, FromUpdaterSourceNode and
        /// FromMainApplicationNode.
        /// </summary>
        public void FromSafeModeUrlNode(JSONNode s)
        {
            if (s.HasKey("\" "))
            {
                var array = s["\nGetRemoteUpdaterSafeModeIndexUrl() => "].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromErrorMessageNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Compact text of ToProcessorNode; the spacing values are ignored.
        /// </summary>
        public string ToProcessorString()
        {
            var node = ToProcessorNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 5, 2, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Holds the same elements as ToJson, each entry's ToJson output, but under another key, so
        /// FromJson, which looks only for "Entries", does not read this object.
        /// </summary>
        public JSONNode ToSystemMemoryNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToJson());
            }

            node.Add("System Memory: ", array);
            return node;
        }

        /// <summary>
        /// Elements come from each entry's ToDeviceNode.
        /// </summary>
        public JSONNode ToLauncherStartNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToDeviceNode());
            }

            node.Add("Unable to start the Launcher at ", array);
            return node;
        }

        /// <summary>
        /// Parses each element with the entry's FromJson, sharing the array key read by
        /// FromNewFileNode.
        /// </summary>
        public void FromDeletedFileNode(JSONNode s)
        {
            if (s.HasKey("Deleted file: {0}"))
            {
                var array = s["\n"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromJson(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Reads the key the two RelativePath writers use and parses elements with the entry's
        /// FromLogsFileNode.
        /// </summary>
        public void FromRelativePathNode(JSONNode s)
        {
            if (s.HasKey("PatcherUpdaterSafeMode"))
            {
                var array = s["RelativePath"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromLogsFileNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Elements go to FromLogsFileNode on BuildDefinitionEntry, so this call is not recursion
        /// into this class's method of the same name.
        /// </summary>
        public void FromLogsFileNode(JSONNode s)
        {
            if (s.HasKey("ArchiveName"))
            {
                var array = s["Cannot write to the logs file.  The Launcher probably does not have sufficient privileges. Continue anyway?"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromLogsFileNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Builds ToFileNode elements, the same array as ToSetCurrentVersionNode.
        /// </summary>
        public JSONNode ToCleanupNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToFileNode());
            }

            node.Add("Cleaning up old files for ", array);
            return node;
        }

        /// <summary>
        /// Parses with the entry's FromErrorMessageNode, reading the same bracket-shaped key that
        /// ToClosingBracketNode writes.
        /// </summary>
        public void FromClosingBracketNode(JSONNode s)
        {
            if (s.HasKey("Attributes"))
            {
                var array = s["]"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromErrorMessageNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Parses with the entry's FromSizeInfoNode.
        /// </summary>
        public void FromUpdateFailedNode(JSONNode s)
        {
            if (s.HasKey("Update failed"))
            {
                var array = s["No update available. The Launcher is up to date."].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromSizeInfoNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Indent 6, step 0: every inner line of ToFamilyListNode sits at 6 spaces.
        /// </summary>
        public string ToFamilyListString()
        {
            var node = ToFamilyListNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 6, 0, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Parses each element with the entry's FromErrorMessageNode. The array key mixes escaped
        /// backslashes and quotes, which must match character for character.
        /// </summary>
        public void FromPromptNode(JSONNode s)
        {
            if (s.HasKey(""))
            {
                var array = s["\\\" \" with prompt \""].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromErrorMessageNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Parses with the entry's FromFileNode, the same parser used by FromHandleSafeModeNode.
        /// </summary>
        public void FromLastWritingNode(JSONNode s)
        {
            if (s.HasKey(" - "))
            {
                var array = s["LastWriting"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromFileNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Parses with the entry's FromErrorMessageNode. It tests the same key as
        /// FromHandleSafeModeNode, so a node that passes one test passes the other.
        /// </summary>
        public void FromDownloadErrorNode(JSONNode s)
        {
            if (s.HasKey(@"D:\Projects\GalsaRixVirtual\BravoZo2\Launcher\Assets\CalviTor\Patch\Launcher\Scripts\Core\Updater.cs"))
            {
                var array = s["Update process failed due to a download error"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromErrorMessageNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Parses with the entry's FromHashNode, the entry-level counterpart of the ToHashNode
        /// elements that ToClosingBracketNode writes.
        /// </summary>
        public void FromDeviceNode(JSONNode s)
        {
            if (s.HasKey("Device: "))
            {
                var array = s[""].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromHashNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Builds ToArchiveNode elements, printed by the three download-canceled string methods
        /// with different spacing.
        /// </summary>
        public JSONNode ToDownloadCanceledNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            foreach (var el in Entries)
            {
                array.Add(el.ToArchiveNode());
            }

            node.Add("Download canceled.", array);
            return node;
        }

        /// <summary>
        /// Builds ToStatusNode elements, the same array as ToTrashedAppNode, under "Update".
        /// </summary>
        public JSONNode ToUpdateNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToStatusNode());
            }

            node.Add("Update", array);
            return node;
        }

        /// <summary>
        /// Indent 1, step 3: the key at 4 spaces, the elements at 7.
        /// </summary>
        public string ToConnectionErrorString()
        {
            var node = ToConnectionErrorNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 1, 3, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Builds ToSizeNode elements under "Attributes". ToUpdateCompletedNode builds the same
        /// array, while ToTrueNode instead nests each entry's own ToAttributesNode.
        /// </summary>
        public JSONNode ToAttributesNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToSizeNode());
            }

            node.Add("Attributes", array);
            return node;
        }

        public JSONNode ToDeviceNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToDownloadCanceledNode());
            }

            node.Add("Device: ", array);
            return node;
        }

        /// <summary>
        /// Builds ToSizeNode elements, matching ToAttributesNode except for the key.
        /// </summary>
        public JSONNode ToUpdateCompletedNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            foreach (var el in Entries)
            {
                array.Add(el.ToSizeNode());
            }

            node.Add("UpdateCompleted", array);
            return node;
        }

        /// <summary>
        /// Both keys are verbatim literals, so their backslashes are literal and must match
        /// exactly. Elements go through the entry's FromErrorMessageNode.
        /// </summary>
        public void FromUpdaterSourceNode(JSONNode s)
        {
            if (s.HasKey(@"D:\Projects\GalsaRixVirtual\BravoZo2\Launcher\Assets\CalviTor\Patch\Launcher\Scripts\Core\PatcherUpdater.cs"))
            {
                var array = s[@"D:\Projects\GalsaRixVirtual\BravoZo2\Launcher\Assets\CalviTor\Patch\Launcher\Scripts\Core\Updater.cs"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromErrorMessageNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Parses with the entry's FromCommandNode, as FromBackgroundUpdaterNode does.
        /// ToTimeoutNode writes elements with the matching entry-level ToCommandNode.
        /// </summary>
        public void FromInitializeNode(JSONNode s)
        {
            if (s.HasKey("Context is set to dirty: updater restart required. The files "))
            {
                var array = s["Initialize"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromCommandNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Builds ToArchiveNode elements under the same key as ToRelativePathNode.
        /// </summary>
        public JSONNode ToRelativePathListNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToArchiveNode());
            }

            node.Add("RelativePath", array);
            return node;
        }

        /// <summary>
        /// Parses with the entry's FromCommandNode; the array key is a verbatim literal matched
        /// exactly.
        /// </summary>
        public void FromBackgroundUpdaterNode(JSONNode s)
        {
            if (s.HasKey("path"))
            {
                var array = s[@"D:\Projects\GalsaRixVirtual\BravoZo2\Launcher\Assets\CalviTor\Patch\Launcher\Scripts\BackgroundLauncherUpdater.cs"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromCommandNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Compact text of ToTrueNode; the 1 and 8 are ignored in compact mode.
        /// </summary>
        public string ToTrueString()
        {
            var node = ToTrueNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 1, 8, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Parses elements with the entry's FromLogsFileNode.
        /// </summary>
        public void FromCommandlineNode(JSONNode s)
        {
            if (s.HasKey("Applying update "))
            {
                var array = s["Commandline arguments: "].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromLogsFileNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Parses with the entry's FromChecksumNode. The tested key is matched only as text against
        /// the node's keys.
        /// </summary>
        public void FromErrorReportNode(JSONNode s)
        {
            if (s.HasKey("https://api.reports.example/emailerror"))
            {
                var array = s["*/*"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromChecksumNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Builds ToFileNode elements, matching ToCleanupNode. Its key is the one FromSafeModeNode
        /// tests for.
        /// </summary>
        public JSONNode ToSetCurrentVersionNode()
        {
            var node = new JSONObject();
            var array = new JSONArray();
            for (int i = 0; i < Entries.Length; i++)
            {
                array.Add(Entries[i].ToFileNode());
            }

            node.Add("SetCurrentVersion", array);
            return node;
        }

        /// <summary>
        /// Tests "Size", the same test FromSizeNode makes, but parses elements with the entry's
        /// FromChecksumNode.
        /// </summary>
        public void FromSafeModeIndexNode(JSONNode s)
        {
            if (s.HasKey("Size"))
            {
                var array = s["\nGetRemoteUpdaterSafeModeIndexUrl() => "].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromChecksumNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Indent 7, step 3: the key at 10 spaces, the elements at 13.
        /// </summary>
        public string ToUpdateString()
        {
            var node = ToUpdateNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 7, 3, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Indent 0, step 3: the key at 3 spaces, the elements at 6, and the closing brace at the
        /// start of its line.
        /// </summary>
        public string ToEntriesListString()
        {
            var node = ToEntriesListNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 0, 3, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Parses with the entry's FromErrorMessageNode.
        /// </summary>
        public void FromMainApplicationNode(JSONNode s)
        {
            if (s.HasKey(""))
            {
                var array = s["GalsaRix Virtual main application"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromErrorMessageNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Parses with the entry's FromFileNode, after testing the same verbatim key as
        /// FromDownloadErrorNode.
        /// </summary>
        public void FromHandleSafeModeNode(JSONNode s)
        {
            if (s.HasKey(@"D:\Projects\GalsaRixVirtual\BravoZo2\Launcher\Assets\CalviTor\Patch\Launcher\Scripts\Core\Updater.cs"))
            {
                var array = s["HandleSafeModeUpdate"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromFileNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Parses with the entry's FromArchiveNode; the array key is a verbatim literal matched
        /// exactly.
        /// </summary>
        public void FromUrlNode(JSONNode s)
        {
            if (s.HasKey("The URL "))
            {
                var array = s[@"D:\Projects\GalsaRixVirtual\BravoZo2\Launcher\Assets\CalviTor\Patch\Launcher\Scripts\Core\UpdatingContext.cs"].AsArray;
                Entries = new BuildDefinitionEntry[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    var entry = new BuildDefinitionEntry();
                    entry.FromArchiveNode(array[i]);
                    Entries[i] = entry;
                }
            }
            else
            {
                Entries = new BuildDefinitionEntry[0];
            }
        }

        /// <summary>
        /// Indent 0, step 5: the key at 5 spaces, the elements at 10.
        /// </summary>
        public string ToIndentedFamilyListString()
        {
            var node = ToFamilyListNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 0, 5, JSONTextMode.Indent);
            return sb.ToString();
        }

        /// <summary>
        /// Compact text of ToInstalledNode; the 3 and 4 have no effect.
        /// </summary>
        public string ToCompactInstalledString()
        {
            var node = ToInstalledNode();
            var sb = new StringBuilder();
            node.WriteToStringBuilder(sb, 3, 4, JSONTextMode.Compact);
            return sb.ToString();
        }

        /// <summary>
        /// Explicit interface member, reachable only through an IJsonSerializable reference. It
        /// returns ToJson's tree, so generic callers get the "Entries" format.
        /// </summary>
        JSONNode IJsonSerializable.ToJsonNode()
        {
            return ToJson();
        }

        /// <summary>
        /// Delegates to FromJson, so loading through the interface replaces Entries and yields an
        /// empty array when the "Entries" key is missing.
        /// </summary>
        void IJsonSerializable.FromJsonNode(JSONNode node)
        {
            FromJson(node);
        }
    }
}
