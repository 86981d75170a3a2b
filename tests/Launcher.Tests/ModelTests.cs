/*
 * Checks the JSON model types of the launcher core: definitions, indexes and settings are written
 * to JSON text and read back into new objects. Other tests feed hand-written or partial JSON to
 * check what readers keep, drop or reset. Reflection drives many name-suffixed reader and writer
 * variants through the same assertions, and Wait.Returns makes a variant that never finishes fail
 * its test instead of hanging the run.
 */
using Launcher.Core;
using Launcher.Core.Client;
using SimpleJSON;
using Xunit;
using Version = Launcher.Core.Versioning.Version;

namespace Launcher.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// A fixed UTC instant; entries are compared after ToUniversalTime, so a reader may hand
        /// back the same instant in local time.
        /// </summary>
        private static readonly DateTime Written = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);

        /// <summary>
        /// Writes the object to JSON text and reads the text into a new object, the way the
        /// serializer does it: through IJsonSerializable.
        /// </summary>
        private static T RoundTrip<T>(T source) where T : IJsonSerializable, new()
        {
            var copy = new T();
            // The object goes through text rather than node to node, so the string form of every
            // value must parse back, not just the in-memory node.
            copy.FromJsonNode(JSONNode.Parse(source.ToJsonNode().ToString()));
            return copy;
        }

        [Fact]
        public void EachDefinitionReadsBackFromItsOwnJsonText()
        {
            // A Size of 5000000000 is above int.MaxValue, so the round trip shows sizes keep all
            // 64 bits; the two attribute flags check that combined flags survive.
            var build = RoundTrip(new BuildDefinition { Entries = new[] { new BuildDefinitionEntry { RelativePath = "bin/game.exe", Attributes = FileAttributes.ReadOnly | FileAttributes.Archive, LastWriting = Written, Size = 5000000000, Hash = "a9993e36" } } });
            var entry = Assert.Single(build.Entries);
            Assert.Equal(("bin/game.exe", FileAttributes.ReadOnly | FileAttributes.Archive, Written, 5000000000L, "a9993e36"), (entry.RelativePath, entry.Attributes, entry.LastWriting.ToUniversalTime(), entry.Size, entry.Hash));

            var patchIndex = RoundTrip(new PatchIndex { Patches = new List<PatchIndexEntry> { new PatchIndexEntry { From = new Version("1.0.0"), To = new Version("1.1.0") } } });
            Assert.Equal("1.0.0->1.1.0", patchIndex.Patches[0].From + "->" + patchIndex.Patches[0].To);

            var patch = RoundTrip(new PatchDefinition { From = new Version("1.0"), To = new Version("1.1"), Hash = "ff00", TotalSize = 123, Entries = new List<PatchDefinitionEntry> { new PatchDefinitionEntry { Operation = PatchOperation.Delete, RelativePath = "old.dll", Attributes = FileAttributes.Hidden, LastWriting = Written, Size = 7 } } });
            Assert.Equal(("1.0", "1.1", "ff00", 123L), (patch.From.ToString(), patch.To.ToString(), patch.Hash, patch.TotalSize));
            var patchEntry = Assert.Single(patch.Entries);
            Assert.Equal((PatchOperation.Delete, "old.dll", FileAttributes.Hidden, Written, 7L), (patchEntry.Operation, patchEntry.RelativePath, patchEntry.Attributes, patchEntry.LastWriting.ToUniversalTime(), patchEntry.Size));

            var updater = RoundTrip(new UpdaterDefinition { Version = "2.0.1", Entries = new[] { new UpdaterDefinitionEntry { Operation = PatchOperation.Update, RelativePath = "Launcher.exe", Attributes = FileAttributes.Normal, LastWriting = Written, Size = 42, Hash = "0beec7b5" } } });
            Assert.Equal("2.0.1", updater.Version);
            var updaterEntry = Assert.Single(updater.Entries);
            Assert.Equal((PatchOperation.Update, "Launcher.exe", FileAttributes.Normal, Written, 42L, "0beec7b5"), (updaterEntry.Operation, updaterEntry.RelativePath, updaterEntry.Attributes, updaterEntry.LastWriting.ToUniversalTime(), updaterEntry.Size, updaterEntry.Hash));

            var safeMode = RoundTrip(new UpdaterSafeModeDefinition { ArchiveName = "safe.zip", ExecutableToRun = "Launcher.exe" });
            Assert.Equal(("safe.zip", "Launcher.exe"), (safeMode.ArchiveName, safeMode.ExecutableToRun));
        }

        [Fact]
        public void BuildsIndexLookUpsAnswerOnALoadedIndex()
        {
            // "1.10.0" is both the last in the list and the highest version, while as plain text
            // it would sort before "1.2.0".
            var index = RoundTrip(new BuildsIndex { AvailableBuilds = new List<IVersion> { new Version("1.0.0"), new Version("1.2.0"), new Version("1.10.0") } });

            Assert.True(index.Contains(new Version("1.2.0")));
            Assert.False(index.IsMissing(new Version("1.10.0")));
            // "1.1.0" is absent even though "1.10.0" starts with the same characters, so the
            // look-up must match whole versions.
            Assert.True(index.IsMissing(new Version("1.1.0")));
            Assert.Equal("1.0.0", index.GetFirstBuild().ToString());
            Assert.Equal("1.10.0", index.GetLastBuild().ToString());
        }

        [Fact]
        public void BuildsIndexSkipsBuildsThatAreNotVersionStrings()
        {
            var index = new BuildsIndex();
            // Only strings that parse as versions are kept, in their original order; the number,
            // the null, the object and "not a version" are each dropped.
            index.FromJsonObject(JSONNode.Parse("{\"AvailableBuilds\":[1, \"1.0\", null, {\"a\":\"2.0\"}, \"not a version\", \"3.0\"]}"));

            Assert.Equal(new[] { "1.0", "3.0" }, index.AvailableBuilds.Select(build => build.ToString()));
        }

        [Fact]
        public void AbsentArraysGiveEmptyListsAndMissingKeysKeepValues()
        {
            var emptyIndex = new BuildsIndex();
            emptyIndex.FromJsonObject(JSONNode.Parse("{}"));
            Assert.Empty(emptyIndex.AvailableBuilds);
            // On an empty index the first build is null rather than an exception.
            Assert.Null(emptyIndex.GetFirstBuild());

            var patchIndex = new PatchIndex();
            ((IJsonSerializable)patchIndex).FromJsonNode(JSONNode.Parse("{}"));
            Assert.Empty(patchIndex.Patches);

            var build = new BuildDefinition();
            ((IJsonSerializable)build).FromJsonNode(JSONNode.Parse("{}"));
            Assert.Empty(build.Entries);

            var updater = new UpdaterDefinition { Version = "old" };
            ((IJsonSerializable)updater).FromJsonNode(JSONNode.Parse("{\"Entries\":\"none\"}"));
            // UpdaterDefinition resets Version to "" when the key is missing, unlike
            // PatchDefinition and UpdaterSafeModeDefinition below, which keep a value whose key is
            // absent.
            Assert.Equal("", updater.Version);
            // An "Entries" value that is a string instead of an array gives an empty array, not a
            // failure.
            Assert.Empty(updater.Entries);

            var patch = new PatchDefinition { From = new Version("1.0"), Hash = "kept", TotalSize = 9 };
            ((IJsonSerializable)patch).FromJsonNode(JSONNode.Parse("{\"To\":\"2.0\",\"Entries\":[{\"RelativePath\":\"a.txt\"}]}"));
            // Only "To" is present, so From, Hash and TotalSize must come through from the values
            // set before the read.
            Assert.Equal(("1.0", "2.0", "kept", 9L), (patch.From.ToString(), patch.To.ToString(), patch.Hash, patch.TotalSize));
            Assert.Equal("a.txt", Assert.Single(patch.Entries).RelativePath);

            var safeMode = new UpdaterSafeModeDefinition { ArchiveName = "kept.zip" };
            ((IJsonSerializable)safeMode).FromJsonNode(JSONNode.Parse("{\"ExecutableToRun\":\"run.exe\"}"));
            Assert.Equal(("kept.zip", "run.exe"), (safeMode.ArchiveName, safeMode.ExecutableToRun));
        }

        [Fact]
        public void SettingsOverrideRestoresItsSwitchesAndKeepsDefaultsForMissingKeys()
        {
            var loaded = new SettingsOverride();
            // Round trips through ToSettingsNode and LoadFrom, the pair the settings code uses,
            // rather than through IJsonSerializable.
            loaded.LoadFrom(JSONNode.Parse(new SettingsOverride { DebugMode = true, PatcherUpdaterSafeMode = true }.ToSettingsNode().ToString()));
            Assert.True(loaded.DebugMode);
            Assert.True(loaded.PatcherUpdaterSafeMode);

            var partial = new SettingsOverride();
            partial.LoadFrom(JSONNode.Parse("{\"PatcherUpdaterSafeMode\":true}"));
            // A key that is not in the JSON leaves the property at its default of false.
            Assert.False(partial.DebugMode);
            Assert.True(partial.PatcherUpdaterSafeMode);
        }

        /// <summary>
        /// A node that has every key, each holding the same list: the variant readers find their
        /// list whatever key they check and read.
        /// </summary>
        private sealed class EveryKeyNode : JSONObject
        {
            /// <summary>
            /// The one list returned for every key looked up.
            /// </summary>
            private readonly JSONNode _list;

            public EveryKeyNode(JSONNode list) => _list = list;

            /// <summary>
            /// Every key, present or not, returns the same list, so a reader finds its entries
            /// whichever key name it looks for.
            /// </summary>
            public override JSONNode this[string key] => _list;

            public override bool HasKey(string key) => true;
        }

        [Theory]
        [InlineData("FromJSONA")]
        [InlineData("FromJSONB")]
        [InlineData("FromJSONC")]
        [InlineData("FromJSONE")]
        [InlineData("FromJSONF")]
        [InlineData("FromJSONG")]
        [InlineData("FromJSONH")]
        [InlineData("FromJSONI")]
        [InlineData("FromJSONJ")]
        public void UpdaterDefinitionVariantReadersReadEveryEntryOnce(string reader)
        {
            // A reader that loses, repeats or leaves a null entry fails the equality check,
            // because entry?.RelativePath turns a null slot into a null item.
            var node = new EveryKeyNode(JSONNode.Parse("[{\"RelativePath\":\"a\"},{\"RelativePath\":\"b\"}]"));
            var definition = new UpdaterDefinition();

            // The reader is found by name with reflection and run under Wait.Returns, so a loop
            // that never ends fails the case after five seconds.
            Wait.Returns(() => typeof(UpdaterDefinition).GetMethod(reader).Invoke(definition, new object[] { node }), reader);
            Assert.Equal(new[] { "a", "b" }, definition.Entries.Select(entry => entry?.RelativePath));
        }

        [Theory]
        [InlineData("ToJSONObjectA")]
        [InlineData("ToJSONObjectB")]
        [InlineData("ToJSONObjectC")]
        [InlineData("ToJSONObjectD")]
        [InlineData("ToJSONObjectF")]
        [InlineData("ToJSONObjectG")]
        [InlineData("ToJSONObjectH")]
        [InlineData("ToJSONObjectI")]
        public void UpdaterDefinitionVariantWritersWriteEveryEntryOnce(string writer)
        {
            var definition = new UpdaterDefinition { Version = "1.0", Entries = new[] { new UpdaterDefinitionEntry { RelativePath = "a" }, new UpdaterDefinitionEntry { RelativePath = "b" } } };
            var written = Wait.Returns(() => (JSONNode) typeof(UpdaterDefinition).GetMethod(writer).Invoke(definition, null), writer);

            // The written node must hold exactly one array child, and that array must list the
            // entries once each in their original order.
            Assert.Equal(new[] { "a", "b" }, written.Children.Single(child => child.IsArray).Children.Select(entry => entry["RelativePath"].Value));
        }

        [Theory]
        [InlineData("InitializeFromJsonA", "Initialize", "LastWriting")]
        [InlineData("InitializeFromJsonB", "LastWriting", "IconFile=")]
        [InlineData("FromJson5", "MB\n", "The signature file appears to be corrupt; at least one chunk has data missing.")]
        [InlineData("FromJsonNode", "\nGetRemoteUpdaterSafeModeIndexUrl() => ", "0")]
        [InlineData("LoadJson", "SoftwareVersion => ", "File {0}/{1}")]
        [InlineData("ApplyJson", "]", "Downloading single file: ")]
        public void PatchDefinitionReadersKeepEveryEntry(string reader, string guardKey, string arrayKey)
        {
            // Besides "Entries", the node gets the guard key set to the number 1 and the array key
            // holding the same entries array; the key strings are used only as they stand.
            var node = JSONNode.Parse("{\"Entries\":[{\"RelativePath\":\"a\"},{\"RelativePath\":\"b\"}]}");
            node.Add(guardKey, new JSONNumber(1));
            node.Add(arrayKey, node["Entries"]);
            var patch = new PatchDefinition();
            // The overload taking one JSONNode is chosen explicitly, so a reader with another
            // signature under the same name does not make GetMethod ambiguous.
            typeof(PatchDefinition).GetMethod(reader, new[] { typeof(JSONNode) })!.Invoke(patch, new object[] { node });

            Assert.Equal(new[] { "a", "b" }, patch.Entries.Select(entry => entry.RelativePath));
        }

        [Theory]
        [InlineData("ToJsonNode")]
        [InlineData("BuildNodeA")]
        [InlineData("BuildNodeB")]
        [InlineData("BuildNodeC")]
        [InlineData("BuildNodeD")]
        [InlineData("BuildNodeE")]
        [InlineData("BuildNodeF")]
        public void PatchDefinitionWritersWriteEveryEntryAndReturn(string writer)
        {
            var patch = new PatchDefinition { From = new Version("1.0"), To = new Version("1.1"), Hash = "ff00", Entries = new List<PatchDefinitionEntry> { new PatchDefinitionEntry { RelativePath = "a" }, new PatchDefinitionEntry { RelativePath = "b" } } };
            // Type.EmptyTypes selects the parameterless overload of each writer name.
            var node = Wait.Returns(() => (JSONNode)typeof(PatchDefinition).GetMethod(writer, Type.EmptyTypes)!.Invoke(patch, null)!, writer);

            Assert.Equal(new[] { "a", "b" }, node.Children.Single(child => child.IsArray).Children.Select(entry => entry["RelativePath"].Value));
        }

        [Fact]
        public void EntryLastWritingReadsBackTheSameInstantInAnyZoneAndCulture()
        {
            // The zone shift shows only where the local zone is not UTC: run it with TZ=America/New_York too.
            var local = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Local);
            // The current culture is process-wide, so it is saved here and restored in finally for
            // the tests that run after this one.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            try
            {
                // Thai culture uses the Thai Buddhist calendar by default, so a stamp written or
                // parsed with the current culture would shift its year; the round trip must keep
                // the instant anyway.
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("th-TH");
                Assert.Equal(local.ToUniversalTime(), RoundTrip(new PatchDefinitionEntry { RelativePath = "a", LastWriting = local }).LastWriting.ToUniversalTime());
                Assert.Equal(local.ToUniversalTime(), RoundTrip(new UpdaterDefinitionEntry { RelativePath = "a", LastWriting = local }).LastWriting.ToUniversalTime());
                Assert.Equal(local.ToUniversalTime(), RoundTrip(new BuildDefinitionEntry { RelativePath = "a", LastWriting = local }).LastWriting.ToUniversalTime());
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void BuildDefinitionVariantWritersKeepTheFirstEntryAndReadersLeaveNoNullSlot()
        {
            var two = new BuildDefinition { Entries = new[] { new BuildDefinitionEntry { RelativePath = "a.txt" }, new BuildDefinitionEntry { RelativePath = "b.txt" } } };
            // Every public parameterless method returning JSONNode is treated as a writer, so a
            // new method of that shape is tested without adding a case; the node's first child
            // must hold both entries.
            foreach (var writer in typeof(BuildDefinition).GetMethods().Where(m => m.ReturnType == typeof(JSONNode) && m.GetParameters().Length == 0))
            {
                Assert.True(((JSONNode)writer.Invoke(two, null))[0].Count == 2, writer.Name + " left out an entry");
            }

            // Every public method whose name starts with "From" and takes one parameter is treated
            // as a reader; given an empty object it must leave Entries non-null and empty.
            foreach (var reader in typeof(BuildDefinition).GetMethods().Where(m => m.Name.StartsWith("From") && m.GetParameters().Length == 1))
            {
                var empty = new BuildDefinition();
                reader.Invoke(empty, new object[] { JSONNode.Parse("{}") });
                Assert.True(empty.Entries.Length == 0, reader.Name + " left a null slot for a missing key");
            }
        }

        [Theory]
        [InlineData("FromSizeNode")]
        [InlineData("FromErrorMessageNode")]
        [InlineData("FromRemoteUrlNode")]
        [InlineData("FromVirtualNode")]
        [InlineData("FromVersionFormatNode")]
        [InlineData("FromInstalledNode")]
        [InlineData("FromUpdateProcessNode")]
        [InlineData("FromPasswordPromptNode")]
        [InlineData("FromDirtyContextNode")]
        [InlineData("FromNewFileNode")]
        [InlineData("FromAcceptNode")]
        [InlineData("FromFormFeedNode")]
        [InlineData("FromLauncherUpdateNode")]
        [InlineData("FromSafeModeNode")]
        [InlineData("FromPatchesIndexNode")]
        [InlineData("FromSafeModeUrlNode")]
        [InlineData("FromDeletedFileNode")]
        [InlineData("FromLogsFileNode")]
        [InlineData("FromUpdateFailedNode")]
        [InlineData("FromCommandlineNode")]
        [InlineData("FromErrorReportNode")]
        [InlineData("FromMainApplicationNode")]
        public void BuildDefinitionVariantReadersKeepTheFirstEntry(string reader)
        {
            // A reader that drops either entry or leaves a null slot fails, because
            // entry?.RelativePath turns a null slot into null.
            var node = new EveryKeyNode(JSONNode.Parse("[{\"RelativePath\":\"a.txt\"},{\"RelativePath\":\"b.txt\"}]"));
            var definition = new BuildDefinition();
            typeof(BuildDefinition).GetMethod(reader).Invoke(definition, new object[] { node });

            Assert.Equal(new[] { "a.txt", "b.txt" }, definition.Entries.Select(entry => entry?.RelativePath));
        }

        [Theory]
        [InlineData("MatchesBuild1", true)]
        [InlineData("MatchesBuild2", true)]
        [InlineData("IsMissing3", false)]
        [InlineData("MatchesBuild4", true)]
        [InlineData("MatchesBuild5", true)]
        [InlineData("MatchesBuild6", true)]
        [InlineData("MatchesBuild7", true)]
        [InlineData("MatchesBuild8", true)]
        [InlineData("MatchesBuild9", true)]
        [InlineData("MatchesBuild10", true)]
        [InlineData("MatchesBuild11", true)]
        [InlineData("MatchesBuild12", true)]
        public void BuildsIndexMatchersFinishAndAnswerLikeContainsOrIsMissing(string method, bool answerForStoredBuild)
        {
            // Stores 1.0 and 1.1, so "1.0" is a stored build and "2.0" is absent.
            var index = new BuildsIndex { AvailableBuilds = new List<IVersion> { new Version("1.0"), new Version("1.1") } };
            // Each call runs under Wait.Returns, so a matcher that never finishes fails the case
            // instead of stalling the run.
            bool Answer(string version) => Wait.Returns(() => (bool)typeof(BuildsIndex).GetMethod(method).Invoke(index, new object[] { new Version(version) }), method);

            // A true flag means the method answers like Contains, true for a stored build and
            // false for an absent one; a false flag means it answers like IsMissing, the other way
            // round.
            Assert.Equal(answerForStoredBuild, Answer("1.0"));
            Assert.Equal(!answerForStoredBuild, Answer("2.0"));
        }
    }
}
