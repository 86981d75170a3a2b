/*
 * Keeps an ordered list of build versions and moves it to and from JSON objects of the form {key:
 * [version strings]}. Each To*JsonObject method writes the whole list under one fixed key, and
 * each From*JsonObject method replaces the list with the parseable strings found under one fixed
 * key. Only a writer and a reader that use the same key text round-trip a list. The ToJsonString
 * methods pick one writer and render its output as text. The First, Last, Matches, IsMissing and
 * Contains queries only read the list, and the explicit IJsonSerializable members route to the
 * "AvailableBuilds" pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Launcher.Core.Versioning;
using UnityEngine;

namespace Launcher.Core
{
    /// <summary>
    /// Build index responsible for knowing all the builds uploaded to the update server.
    /// </summary>
    [Serializable]
    public class BuildsIndex : IJsonSerializable
    {
        /// <summary>
        /// Holds the versions in the order they were read or added; nothing here sorts or
        /// de-duplicates them. It stays null after the constructor until a From* method assigns a
        /// fresh list. The getters return null for a null list, but the Matches, IsMissing,
        /// Contains and To* methods dereference it directly, so they need a From* call or an
        /// outside assignment first.
        /// </summary>
        public List<IVersion> AvailableBuilds;

        /// <summary>
        /// Writes every version as a JSON string, in list order, under this method's own key text.
        /// It returns a new object on each call, so changing the result does not touch
        /// AvailableBuilds.
        /// </summary>
        public JSONNode ToCoreJsonObject()
        {
            var json = new JSONObject();
            var builds = new JSONArray();

            foreach (var build in AvailableBuilds)
            {
                builds.Add(new JSONString(build.ToString()));
            }

            // The key holds a newline, which the JSON writer escapes when the node is turned into
            // text.
            json.Add(" vcore)\n", builds);
            return json;
        }

        /// <summary>
        /// Reads the "AvailableBuilds" array, the same key that ToJsonObject writes, so the two
        /// round-trip. For example, {"AvailableBuilds":["1.0.0",5,"2.1"]} gives two versions: the
        /// number is skipped because it is not a string node.
        /// </summary>
        public void FromJsonObject(JSONNode json)
        {
            // The list is replaced, not cleared, before reading. Any reference held to the old
            // list keeps its old contents, and a missing key leaves an empty list rather than
            // null.
            AvailableBuilds = new List<IVersion>();

            // If the key is absent or holds anything other than an array, the if below is skipped
            // and the list stays empty.
            var buildsNode = json["AvailableBuilds"];
            if (buildsNode != null && buildsNode.IsArray)
            {
                foreach (var buildNode in buildsNode.AsArray.Children)
                {
                    // Non-string children, such as numbers, objects or nested arrays, are skipped
                    // here rather than turned into text.
                    if (buildNode != null && buildNode.IsString)
                    {
                        // Any exception from the Version constructor drops only that entry, so one
                        // bad string does not end the loop. The list keeps the valid entries in
                        // their original order.
                        try
                        {
                            AvailableBuilds.Add(new Versioning.Version(buildNode.Value));
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the earliest entry in list order, which is not necessarily the lowest version.
        /// It returns null instead of throwing when the list is null or empty, so callers must
        /// check for null.
        /// </summary>
        public IVersion GetFirstBuild()
        {
            // The null and empty guard comes before First(), because LINQ First() throws on an
            // empty sequence.
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.First();
        }

        /// <summary>
        /// Same result as GetFirstBuild: null for a null or empty list, otherwise element 0.
        /// </summary>
        public IVersion GetFirstBuild2()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.First();
        }

        /// <summary>
        /// Same parsing as FromJsonObject, but it reads its array from the "UpdateFailed" key. The
        /// previous list is discarded even when that key is missing.
        /// </summary>
        public void FromUpdateFailedJsonObject(JSONNode json)
        {
            AvailableBuilds = new List<IVersion>();

            var buildsNode = json["UpdateFailed"];
            if (buildsNode != null && buildsNode.IsArray)
            {
                foreach (var buildNode in buildsNode.AsArray.Children)
                {
                    if (buildNode != null && buildNode.IsString)
                    {
                        try
                        {
                            AvailableBuilds.Add(new Versioning.Version(buildNode.Value));
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans linearly with each stored entry's Equals, so the result depends on how IVersion
        /// implementations define equality. It returns true at the first match, and false for an
        /// empty list.
        /// </summary>
        public bool MatchesBuild1(IVersion version)
        {
            // There is no null guard here: a null AvailableBuilds throws a NullReferenceException
            // when Count is read.
            for (var i = 0; i < AvailableBuilds.Count; i++)
            {
                if (AvailableBuilds[i].Equals(version))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same linear Equals scan as MatchesBuild1, with the same need for a non-null list.
        /// </summary>
        public bool MatchesBuild2(IVersion version)
        {
            for (var i = 0; i < AvailableBuilds.Count; i++)
            {
                if (AvailableBuilds[i].Equals(version))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Renders the output of ToIncompleteJsonObject as single-line text.
        /// </summary>
        public string ToJsonString1()
        {
            var json = ToIncompleteJsonObject();

            var builder = new StringBuilder();

            // In Compact mode the writer does not use the two indentation numbers, so the output
            // is one line, such as {"key":["1.0","2.0"]} with no spaces.
            json.WriteToStringBuilder(builder, 2, 4, JSONTextMode.Compact);

            return builder.ToString();
        }

        /// <summary>
        /// Writes the list under an empty key. FromEmptyKeyJsonObject reads the same key, so those
        /// two round-trip.
        /// </summary>
        public JSONNode ToEmptyKeyJsonObject()
        {
            var json = new JSONObject();
            var builds = new JSONArray();

            foreach (var build in AvailableBuilds)
            {
                builds.Add(new JSONString(build.ToString()));
            }

            json.Add("", builds);
            return json;
        }

        /// <summary>
        /// Returns the entry that was read or added last, which is not necessarily the highest
        /// version. The guard returns null because LINQ Last() throws on an empty sequence.
        /// </summary>
        public IVersion GetLastBuild()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.Last();
        }

        /// <summary>
        /// The inverse of the Matches methods: it returns false as soon as a stored entry equals
        /// the argument, and true after a full scan without a match. For an empty list it returns
        /// true.
        /// </summary>
        public bool IsMissing3(IVersion version)
        {
            for (var i = 0; i < AvailableBuilds.Count; i++)
            {
                if (AvailableBuilds[i].Equals(version))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Renders the output of ToLogSnapshotJsonObject as text.
        /// </summary>
        public string ToJsonString2()
        {
            var json = ToLogSnapshotJsonObject();

            var builder = new StringBuilder();

            // Compact mode again, so the numbers 5 and 2 do not change the text.
            json.WriteToStringBuilder(builder, 5, 2, JSONTextMode.Compact);

            return builder.ToString();
        }

        /// <summary>
        /// Renders the canonical "AvailableBuilds" object as compact text, which FromJsonObject can
        /// read back once it is parsed.
        /// </summary>
        public string ToJsonString3()
        {
            var json = ToJsonObject();

            var builder = new StringBuilder();

            json.WriteToStringBuilder(builder, 2, 2, JSONTextMode.Compact);

            return builder.ToString();
        }

        /// <summary>
        /// Linear equality scan like MatchesBuild1: true on the first equal entry, false otherwise.
        /// It throws if the list is null.
        /// </summary>
        public bool MatchesBuild4(IVersion version)
        {
            for (var i = 0; i < AvailableBuilds.Count; i++)
            {
                if (AvailableBuilds[i].Equals(version))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same as GetLastBuild: null when the list is null or empty, otherwise the final element.
        /// </summary>
        public IVersion GetLastBuild2()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.Last();
        }

        /// <summary>
        /// Same scan and same non-null precondition as the other Matches methods.
        /// </summary>
        public bool MatchesBuild5(IVersion version)
        {
            for (var i = 0; i < AvailableBuilds.Count; i++)
            {
                if (AvailableBuilds[i].Equals(version))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Parses an array stored under a fixed path-like key. That key is the exact text that
        /// ToSourcePathJsonObject writes, so the two round-trip.
        /// </summary>
        public void FromSourcePathJsonObject(JSONNode json)
        {
            AvailableBuilds = new List<IVersion>();

            var buildsNode = json["D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\PatcherUpdater.cs"];
            if (buildsNode != null && buildsNode.IsArray)
            {
                foreach (var buildNode in buildsNode.AsArray.Children)
                {
                    if (buildNode != null && buildNode.IsString)
                    {
                        try
                        {
                            AvailableBuilds.Add(new Versioning.Version(buildNode.Value));
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Final element or null, with the same guard as GetLastBuild.
        /// </summary>
        public IVersion GetLastBuild3()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.Last();
        }

        /// <summary>
        /// Linear Equals scan that returns true on the first match.
        /// </summary>
        public bool MatchesBuild6(IVersion version)
        {
            for (var i = 0; i < AvailableBuilds.Count; i++)
            {
                if (AvailableBuilds[i].Equals(version))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same linear scan and non-null precondition as the other Matches methods.
        /// </summary>
        public bool MatchesBuild7(IVersion version)
        {
            for (var i = 0; i < AvailableBuilds.Count; i++)
            {
                if (AvailableBuilds[i].Equals(version))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces the list with the parseable strings under the "Opened" key. Unparseable and
        /// non-string entries are dropped silently.
        /// </summary>
        public void FromOpenedJsonObject(JSONNode json)
        {
            AvailableBuilds = new List<IVersion>();

            var buildsNode = json["Opened"];
            if (buildsNode != null && buildsNode.IsArray)
            {
                foreach (var buildNode in buildsNode.AsArray.Children)
                {
                    if (buildNode != null && buildNode.IsString)
                    {
                        try
                        {
                            AvailableBuilds.Add(new Versioning.Version(buildNode.Value));
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the list under a key that starts with a space. JSON keys compare exactly, so
        /// readers must use that text including its leading space.
        /// </summary>
        public JSONNode ToInvalidJsonObject()
        {
            var json = new JSONObject();
            var builds = new JSONArray();

            foreach (var build in AvailableBuilds)
            {
                builds.Add(new JSONString(build.ToString()));
            }

            json.Add(" is not valid.", builds);
            return json;
        }

        /// <summary>
        /// Linear equality scan that stops at the first match.
        /// </summary>
        public bool MatchesBuild8(IVersion version)
        {
            for (var i = 0; i < AvailableBuilds.Count; i++)
            {
                if (AvailableBuilds[i].Equals(version))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Renders the separator-keyed object as indented, multi-line text.
        /// </summary>
        public string ToJsonString4()
        {
            var json = ToSeparatorJsonObject();

            var builder = new StringBuilder();

            // In Indent mode the first number is the starting indent and the second is the step
            // per level. With 0 and 8, the key line sits 8 spaces in, each version string sits 16
            // spaces in, and the closing brace is at column 0.
            json.WriteToStringBuilder(builder, 0, 8, JSONTextMode.Indent);

            return builder.ToString();
        }

        /// <summary>
        /// Null for a null or empty list, otherwise the final element.
        /// </summary>
        public IVersion GetLastBuild4()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.Last();
        }

        /// <summary>
        /// Same behavior as GetLastBuild.
        /// </summary>
        public IVersion GetLastBuild5()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.Last();
        }

        /// <summary>
        /// Reads its array from a fixed key whose text contains brace placeholders. The
        /// placeholders are not formatted here; they are compared as literal characters when the
        /// key is looked up.
        /// </summary>
        public void FromDownloadedJsonObject(JSONNode json)
        {
            AvailableBuilds = new List<IVersion>();

            // If this key is missing, the method still leaves an empty, non-null list.
            var buildsNode = json["Downloaded and stored on disk [{0}/{1}] chunks in [{2}s] on [{3}] threads."];
            if (buildsNode != null && buildsNode.IsArray)
            {
                foreach (var buildNode in buildsNode.AsArray.Children)
                {
                    if (buildNode != null && buildNode.IsString)
                    {
                        try
                        {
                            AvailableBuilds.Add(new Versioning.Version(buildNode.Value));
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// First entry in list order, or null.
        /// </summary>
        public IVersion GetFirstBuild3()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.First();
        }

        /// <summary>
        /// Final entry in list order, or null.
        /// </summary>
        public IVersion GetLastBuild6()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.Last();
        }

        /// <summary>
        /// Same guard and result as GetFirstBuild.
        /// </summary>
        public IVersion GetFirstBuild4()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.First();
        }

        /// <summary>
        /// Returns true once any stored entry's Equals accepts the argument.
        /// </summary>
        public bool MatchesBuild9(IVersion version)
        {
            for (var i = 0; i < AvailableBuilds.Count; i++)
            {
                if (AvailableBuilds[i].Equals(version))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Null-safe read of the final element.
        /// </summary>
        public IVersion GetLastBuild7()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.Last();
        }

        /// <summary>
        /// Linear scan with a cost proportional to the list length; it throws when the list is
        /// null.
        /// </summary>
        public bool MatchesBuild10(IVersion version)
        {
            for (var i = 0; i < AvailableBuilds.Count; i++)
            {
                if (AvailableBuilds[i].Equals(version))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only when no entry equals the argument, so it is always the negation of
        /// Contains for the same list.
        /// </summary>
        public bool IsMissing(IVersion version)
        {
            for (var i = 0; i < AvailableBuilds.Count; i++)
            {
                if (AvailableBuilds[i].Equals(version))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The canonical writer, and the one the IJsonSerializable.ToJsonNode implementation uses.
        /// Its key matches what FromJsonObject reads. Each element is written with the version's
        /// ToString, so a round trip keeps a version only if the Version constructor accepts that
        /// text.
        /// </summary>
        public JSONNode ToJsonObject()
        {
            var json = new JSONObject();
            var builds = new JSONArray();

            foreach (var build in AvailableBuilds)
            {
                builds.Add(new JSONString(build.ToString()));
            }

            // This is the key FromJsonObject looks up. Renaming one side without the other breaks
            // the round trip silently: the reader then yields an empty list.
            json.Add("AvailableBuilds", builds);
            return json;
        }

        /// <summary>
        /// Element 0, or null for a null or empty list.
        /// </summary>
        public IVersion GetFirstBuild5()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.First();
        }

        /// <summary>
        /// Writes the list under the "HandleBundleUpdate" key. Nothing in this class reads that key
        /// back.
        /// </summary>
        public JSONNode ToBundleUpdateJsonObject()
        {
            var json = new JSONObject();
            var builds = new JSONArray();

            foreach (var build in AvailableBuilds)
            {
                builds.Add(new JSONString(build.ToString()));
            }

            json.Add("HandleBundleUpdate", builds);
            return json;
        }

        /// <summary>
        /// Final element or null.
        /// </summary>
        public IVersion GetLastBuild8()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.Last();
        }

        /// <summary>
        /// First element or null.
        /// </summary>
        public IVersion GetFirstBuild6()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.First();
        }

        /// <summary>
        /// Same as GetFirstBuild.
        /// </summary>
        public IVersion GetFirstBuild7()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.First();
        }

        /// <summary>
        /// Writes the list under a key that ends in a colon and a space. The exact text, trailing
        /// space included, is what a reader would have to use.
        /// </summary>
        public JSONNode ToDownloadingJsonObject()
        {
            var json = new JSONObject();
            var builds = new JSONArray();

            foreach (var build in AvailableBuilds)
            {
                builds.Add(new JSONString(build.ToString()));
            }

            json.Add("Downloading file: ", builds);
            return json;
        }

        /// <summary>
        /// Null-safe access to the last element.
        /// </summary>
        public IVersion GetLastBuild9()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.Last();
        }

        /// <summary>
        /// Null-safe access to the first element.
        /// </summary>
        public IVersion GetFirstBuild8()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.First();
        }

        /// <summary>
        /// Replaces the list with the parseable strings under the "LastWriting" key.
        /// </summary>
        public void FromLastWritingJsonObject(JSONNode json)
        {
            AvailableBuilds = new List<IVersion>();

            var buildsNode = json["LastWriting"];
            if (buildsNode != null && buildsNode.IsArray)
            {
                foreach (var buildNode in buildsNode.AsArray.Children)
                {
                    if (buildNode != null && buildNode.IsString)
                    {
                        try
                        {
                            AvailableBuilds.Add(new Versioning.Version(buildNode.Value));
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counterpart of ToEmptyKeyJsonObject: it reads the array stored under the empty key.
        /// </summary>
        public void FromEmptyKeyJsonObject(JSONNode json)
        {
            AvailableBuilds = new List<IVersion>();

            // An object without this key leaves the list empty.
            var buildsNode = json[""];
            if (buildsNode != null && buildsNode.IsArray)
            {
                foreach (var buildNode in buildsNode.AsArray.Children)
                {
                    if (buildNode != null && buildNode.IsString)
                    {
                        try
                        {
                            AvailableBuilds.Add(new Versioning.Version(buildNode.Value));
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads from a fixed key whose placeholders are matched as literal text, not filled in.
        /// </summary>
        public void FromTriedDownloadJsonObject(JSONNode json)
        {
            AvailableBuilds = new List<IVersion>();

            var buildsNode = json["Tried to download [{0}] for [{1}] times, but failed. Reason: {2} - {3}"];
            if (buildsNode != null && buildsNode.IsArray)
            {
                foreach (var buildNode in buildsNode.AsArray.Children)
                {
                    if (buildNode != null && buildNode.IsString)
                    {
                        try
                        {
                            AvailableBuilds.Add(new Versioning.Version(buildNode.Value));
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the list with the parseable strings under its fixed sentence-like key. A
        /// missing key gives an empty list.
        /// </summary>
        public void FromRepairingJsonObject(JSONNode json)
        {
            AvailableBuilds = new List<IVersion>();

            var buildsNode = json["Repairing process started."];
            if (buildsNode != null && buildsNode.IsArray)
            {
                foreach (var buildNode in buildsNode.AsArray.Children)
                {
                    if (buildNode != null && buildNode.IsString)
                    {
                        try
                        {
                            AvailableBuilds.Add(new Versioning.Version(buildNode.Value));
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the list under its fixed message-like key. Both ToJsonString2 and ToJsonString10
        /// render this object.
        /// </summary>
        public JSONNode ToLogSnapshotJsonObject()
        {
            var json = new JSONObject();
            var builds = new JSONArray();

            foreach (var build in AvailableBuilds)
            {
                builds.Add(new JSONString(build.ToString()));
            }

            json.Add("Unable to read launcher log snapshot: ", builds);
            return json;
        }

        /// <summary>
        /// Linear scan that returns true at the first equal entry.
        /// </summary>
        public bool MatchesBuild11(IVersion version)
        {
            for (var i = 0; i < AvailableBuilds.Count; i++)
            {
                if (AvailableBuilds[i].Equals(version))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Leaves AvailableBuilds null. The getters tolerate that, but the scans and writers throw
        /// until a list is assigned.
        /// </summary>
        public BuildsIndex()
        {
        }

        /// <summary>
        /// First element or null.
        /// </summary>
        public IVersion GetFirstBuild9()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.First();
        }

        /// <summary>
        /// Compact rendering of the separator-keyed object, so the 7 and 3 have no effect on the
        /// text.
        /// </summary>
        public string ToJsonString5()
        {
            var json = ToSeparatorJsonObject();

            var builder = new StringBuilder();

            json.WriteToStringBuilder(builder, 7, 3, JSONTextMode.Compact);

            return builder.ToString();
        }

        /// <summary>
        /// The key is a row of '=' characters ending in a newline. The newline is escaped as \n
        /// when the node is written out.
        /// </summary>
        public JSONNode ToSeparatorJsonObject()
        {
            var json = new JSONObject();
            var builds = new JSONArray();

            foreach (var build in AvailableBuilds)
            {
                builds.Add(new JSONString(build.ToString()));
            }

            json.Add("==============================================================\n", builds);
            return json;
        }

        /// <summary>
        /// First element or null.
        /// </summary>
        public IVersion GetFirstBuild10()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.First();
        }

        /// <summary>
        /// Compact rendering of the "HandleBundleUpdate" object.
        /// </summary>
        public string ToJsonString6()
        {
            var json = ToBundleUpdateJsonObject();

            var builder = new StringBuilder();

            json.WriteToStringBuilder(builder, 4, 5, JSONTextMode.Compact);

            return builder.ToString();
        }

        /// <summary>
        /// Same Equals scan as the other Matches methods.
        /// </summary>
        public bool MatchesBuild12(IVersion version)
        {
            for (var i = 0; i < AvailableBuilds.Count; i++)
            {
                if (AvailableBuilds[i].Equals(version))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same result as IsMissing: true only when no entry is equal to the argument.
        /// </summary>
        public bool IsMissing2(IVersion version)
        {
            for (var i = 0; i < AvailableBuilds.Count; i++)
            {
                if (AvailableBuilds[i].Equals(version))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// First element or null.
        /// </summary>
        public IVersion GetFirstBuild11()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.First();
        }

        /// <summary>
        /// Indented rendering of the canonical object, which can be parsed back and passed to
        /// FromJsonObject.
        /// </summary>
        public string ToJsonString7()
        {
            var json = ToJsonObject();

            var builder = new StringBuilder();

            // With a starting indent of 4 and a step of 5, the "AvailableBuilds" key sits 9 spaces
            // in, each version string sits 14 spaces in, and the closing brace sits 4 spaces in.
            json.WriteToStringBuilder(builder, 4, 5, JSONTextMode.Indent);

            return builder.ToString();
        }

        /// <summary>
        /// Last element or null.
        /// </summary>
        public IVersion GetLastBuild10()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.Last();
        }

        /// <summary>
        /// Compact rendering of the object written by ToCoreJsonObject.
        /// </summary>
        public string ToJsonString8()
        {
            var json = ToCoreJsonObject();

            var builder = new StringBuilder();

            json.WriteToStringBuilder(builder, 5, 8, JSONTextMode.Compact);

            return builder.ToString();
        }

        /// <summary>
        /// Membership test using each stored entry's Equals. It returns false for an empty list and
        /// throws for a null one.
        /// </summary>
        public bool Contains(IVersion version)
        {
            for (var i = 0; i < AvailableBuilds.Count; i++)
            {
                if (AvailableBuilds[i].Equals(version))
                {
                    return true;
                }
            }
            return false;
        }

        public string ToJsonString9()
        {
            var json = ToDownloadingJsonObject();

            var builder = new StringBuilder();

            json.WriteToStringBuilder(builder, 0, 3, JSONTextMode.Indent);

            return builder.ToString();
        }

        /// <summary>
        /// Reads the array stored under a key made of a single newline character.
        /// </summary>
        public void FromNewLineJsonObject(JSONNode json)
        {
            AvailableBuilds = new List<IVersion>();

            // A lookup for this key finds a match only when the object's key is exactly that
            // newline, such as one written from an escaped "\n" in JSON text.
            var buildsNode = json["\n"];
            if (buildsNode != null && buildsNode.IsArray)
            {
                foreach (var buildNode in buildsNode.AsArray.Children)
                {
                    if (buildNode != null && buildNode.IsString)
                    {
                        try
                        {
                            AvailableBuilds.Add(new Versioning.Version(buildNode.Value));
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads from a key that starts with a space. The leading space has to match exactly.
        /// </summary>
        public void FromExceptionJsonObject(JSONNode json)
        {
            AvailableBuilds = new List<IVersion>();

            var buildsNode = json[" generated an exception."];
            if (buildsNode != null && buildsNode.IsArray)
            {
                foreach (var buildNode in buildsNode.AsArray.Children)
                {
                    if (buildNode != null && buildNode.IsString)
                    {
                        try
                        {
                            AvailableBuilds.Add(new Versioning.Version(buildNode.Value));
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Last element or null.
        /// </summary>
        public IVersion GetLastBuild11()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.Last();
        }

        /// <summary>
        /// Same as GetLastBuild.
        /// </summary>
        public IVersion GetLastBuild12()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.Last();
        }

        /// <summary>
        /// Null-safe last-element read.
        /// </summary>
        public IVersion GetLastBuild13()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.Last();
        }

        /// <summary>
        /// Indented rendering of the log-snapshot object with a starting indent of 6 and a step of
        /// 4.
        /// </summary>
        public string ToJsonString10()
        {
            var json = ToLogSnapshotJsonObject();

            var builder = new StringBuilder();

            json.WriteToStringBuilder(builder, 6, 4, JSONTextMode.Indent);

            return builder.ToString();
        }

        /// <summary>
        /// Writes the list under its fixed sentence-like key. Nothing in this class reads that key
        /// back.
        /// </summary>
        public JSONNode ToCompletedJsonObject()
        {
            var json = new JSONObject();
            var builds = new JSONArray();

            foreach (var build in AvailableBuilds)
            {
                builds.Add(new JSONString(build.ToString()));
            }

            json.Add("Launcher update completed.", builds);
            return json;
        }

        /// <summary>
        /// Compact rendering of the separator-keyed object, the same text as ToJsonString5.
        /// </summary>
        public string ToJsonString11()
        {
            var json = ToSeparatorJsonObject();

            var builder = new StringBuilder();

            json.WriteToStringBuilder(builder, 8, 5, JSONTextMode.Compact);

            return builder.ToString();
        }

        /// <summary>
        /// Last element or null.
        /// </summary>
        public IVersion GetLastBuild14()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.Last();
        }

        /// <summary>
        /// First element or null.
        /// </summary>
        public IVersion GetFirstBuild12()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.First();
        }

        /// <summary>
        /// Indented rendering of the canonical object with a starting indent of 4 and a step of 6.
        /// </summary>
        public string ToJsonString12()
        {
            var json = ToJsonObject();

            var builder = new StringBuilder();

            json.WriteToStringBuilder(builder, 4, 6, JSONTextMode.Indent);

            return builder.ToString();
        }

        /// <summary>
        /// Counterpart of FromSourcePathJsonObject: it writes the list under the same path-like
        /// key, so the pair round-trips.
        /// </summary>
        public JSONNode ToSourcePathJsonObject()
        {
            var json = new JSONObject();
            var builds = new JSONArray();

            foreach (var build in AvailableBuilds)
            {
                builds.Add(new JSONString(build.ToString()));
            }

            json.Add("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\PatcherUpdater.cs", builds);
            return json;
        }

        /// <summary>
        /// Reads from a fixed key that is a full sentence. Only an object holding that exact text
        /// as a key yields any versions.
        /// </summary>
        public void FromMacUpdaterJsonObject(JSONNode json)
        {
            AvailableBuilds = new List<IVersion>();

            var buildsNode = json["macOS Updater: UpdaterDefinition does not contain a valid .zip entry."];
            if (buildsNode != null && buildsNode.IsArray)
            {
                foreach (var buildNode in buildsNode.AsArray.Children)
                {
                    if (buildNode != null && buildNode.IsString)
                    {
                        try
                        {
                            AvailableBuilds.Add(new Versioning.Version(buildNode.Value));
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Indented rendering of the canonical object with a starting indent of 8 and a step of 3.
        /// </summary>
        public string ToJsonString13()
        {
            var json = ToJsonObject();

            var builder = new StringBuilder();

            json.WriteToStringBuilder(builder, 8, 3, JSONTextMode.Indent);

            return builder.ToString();
        }

        /// <summary>
        /// Last element or null.
        /// </summary>
        public IVersion GetLastBuild15()
        {
            if (AvailableBuilds == null || AvailableBuilds.Count == 0)
                return null;

            return AvailableBuilds.Last();
        }

        /// <summary>
        /// Writes the list under a long sentence-like key. Nothing in this class reads that key
        /// back.
        /// </summary>
        public JSONNode ToChunkedJsonObject()
        {
            var json = new JSONObject();
            var builds = new JSONArray();

            foreach (var build in AvailableBuilds)
            {
                builds.Add(new JSONString(build.ToString()));
            }

            json.Add("The server does not support chunked downloading. Consider using a different downloader.", builds);
            return json;
        }

        /// <summary>
        /// Writes the list under a key that starts with a closing bracket. ToJsonString1 renders
        /// this object.
        /// </summary>
        public JSONNode ToIncompleteJsonObject()
        {
            var json = new JSONObject();
            var builds = new JSONArray();

            foreach (var build in AvailableBuilds)
            {
                builds.Add(new JSONString(build.ToString()));
            }

            json.Add("] process INCOMPLETE: restart is needed! <===", builds);
            return json;
        }

        /// <summary>
        /// The interface path for serialization goes only through the "AvailableBuilds" key. Code
        /// that holds an IJsonSerializable reference cannot reach the other writers.
        /// </summary>
        JSONNode IJsonSerializable.ToJsonNode()
        {
            return ToJsonObject();
        }

        /// <summary>
        /// Delegates to FromJsonObject, so deserializing through the interface replaces the list
        /// with the parseable entries under "AvailableBuilds".
        /// </summary>
        void IJsonSerializable.FromJsonNode(JSONNode node)
        {
            FromJsonObject(node);
        }
    }
}
