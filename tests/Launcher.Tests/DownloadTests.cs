/*
 * Exercises the chunked downloader and its helpers against an UpdateServer over a temporary remote
 * folder. TestContext acts as both the downloader's context and its logger, queuing each logged
 * message so tests can search them. The downloader uses 1000-byte chunks, three concurrent
 * downloads and no retry delay. Serve writes a file to the remote folder and returns an entry
 * whose definition may describe other bytes than those served, which drives the retry tests. Each
 * test gets its own server, folder and downloader, and Dispose stops the server before removing
 * the folder.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Launcher.Core;
using Launcher.Scripts.Core.Helpers;
using Xunit;

namespace Launcher.Tests
{
    public class DownloadTests : IDisposable
    {
        private sealed class TestContext : IContext, ILogger
        {
            /// <summary>
            /// A concurrent queue, since the downloader's workers may log in parallel.
            /// </summary>
            public readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();
            public IFileSystem FileSystem { get; } = new FileSystem();
            public ILogger Logger => this;
            public ISerializer Serializer { get; } = new JsonSerializer();
            public void Debug(string message, string filePath = "", long lineNumber = 0, string memberName = "") => Lines.Enqueue(message);
            public void Info(string message, string filePath = "", long lineNumber = 0, string memberName = "") => Lines.Enqueue(message);
            public void Warning(string message, string filePath = "", long lineNumber = 0, string memberName = "") => Lines.Enqueue(message);
            /// <summary>
            /// All four levels feed the same queue; Error adds the exception's message when there
            /// is one.
            /// </summary>
            public void Error(Exception exception, string message, string filePath = "", long lineNumber = 0, string memberName = "") => Lines.Enqueue(message + " " + exception?.Message);
        }

        private readonly TempFolder _temp = new TempFolder();
        private readonly UpdateServer _server;
        private readonly TestContext _context = new TestContext();
        private readonly ChunkedDownloader _downloader;

        public DownloadTests()
        {
            Directory.CreateDirectory(_temp.Combine("remote"));
            _server = UpdateServer.Start(_temp.Combine("remote"));
            // BufferSize 1000 sets the chunk size the chunk and job tests count with.
            _downloader = new ChunkedDownloader(_context, new DownloaderSettings { BufferSize = 1000, MaxConcurrentDownloads = 3, DelayForRetryMilliseconds = 0 });
        }

        public void Dispose()
        {
            _server.Dispose();
            _temp.Dispose();
        }

        /// <summary>
        /// Byte i is (i * 7 + seed) cut to 8 bits, so Bytes(3) is 1, 8, 15. A different seed gives
        /// other content of the same size.
        /// </summary>
        private static byte[] Bytes(int size, int seed = 1) => Enumerable.Range(0, size).Select(i => (byte)(i * 7 + seed)).ToArray();

        /// <summary>
        /// Lowercase hex SHA-1, the form the definitions here carry.
        /// </summary>
        private static string Sha1(byte[] data) => Convert.ToHexString(SHA1.HashData(data)).ToLowerInvariant();

        private DownloadEntry Serve(string name, byte[] data, byte[] expected = null)
        {
            File.WriteAllBytes(_temp.Combine("remote", name), data);
            // With expected given, the definition's size and hash describe those bytes instead of
            // the served ones, so the download fails the check.
            expected = expected ?? data;
            var definition = new BuildDefinitionEntry { RelativePath = name, Size = expected.Length, Hash = Sha1(expected) };
            return new DownloadEntry(_server.Url + name, name, null, _temp.Combine("local", "sub", name), definition);
        }

        [Fact]
        public void DownloadsEntriesByteForByteWithCallbacks()
        {
            var data = new Dictionary<string, byte[]> { ["empty.bin"] = new byte[0], ["small.bin"] = Bytes(100), ["big.bin"] = Bytes(3500) };
            var entries = data.Select(d => Serve(d.Key, d.Value)).ToList();
            Directory.CreateDirectory(_temp.Combine("local", "sub"));
            // A longer, different local small.bin checks that the download replaces an existing
            // file wholly rather than writing over its start.
            File.WriteAllBytes(_temp.Combine("local", "sub", "small.bin"), Bytes(5000, 3));
            var started = new ConcurrentBag<string>();
            var completed = new ConcurrentBag<string>();
            long chunkBytes = 0;
            var completeEvents = 0;
            _downloader.DownloadComplete += (s, e) => completeEvents++;

            _downloader.Download(entries, (e, r) => started.Add(e.RelativePath), b => Interlocked.Add(ref chunkBytes, b), (e, r) => completed.Add(e.RelativePath));

            foreach (var d in data)
            {
                Assert.Equal(d.Value, File.ReadAllBytes(_temp.Combine("local", "sub", d.Key)));
            }
            Assert.Equal(data.Keys.OrderBy(k => k), started.OrderBy(k => k));
            Assert.Equal(data.Keys.OrderBy(k => k), completed.OrderBy(k => k));
            // 3600 is 0 + 100 + 3500, so each served byte is reported once through the chunk
            // callback.
            Assert.Equal(3600, chunkBytes);
            // One DownloadComplete event for the whole call, not one per entry.
            Assert.Equal(1, completeEvents);
        }

        [Fact]
        public void JobQueueCutsEntriesIntoMarkedChunks()
        {
            var entries = new[] { 0, 1000, 2500 }.Select(size => new DownloadEntry("u", "r", null, "/f" + size, new BuildDefinitionEntry { Size = size })).ToList();

            var jobs = JobQueueBuilder.Build(entries, new DownloaderSettings { BufferSize = 1000 }).ToList();

            // With BufferSize 1000 the 0-byte entry yields no job, and 1000 bytes make one chunk
            // 0-999 that is both first and last. 2500 bytes become 0-999, 1000-1999 and 2000-2499,
            // with End inclusive.
            Assert.Equal(new[] { "/f1000 0-999 FL", "/f2500 0-999 F", "/f2500 1000-1999 ", "/f2500 2000-2499 L" },
                jobs.Select(j => string.Format("{0} {1}-{2} {3}{4}", j.Chunk.Entry.DestinationFile, j.Chunk.Start, j.Chunk.End, j.IsFirstChunk ? "F" : "", j.IsLastChunk ? "L" : "")));
        }

        [Fact]
        public void ValidateDownloadsChecksPresenceSizeAndHash()
        {
            var good = Bytes(50);
            var entries = new[] { "right", "missing", "short", "changed" }
                .Select(name => new DownloadEntry("u", name, null, _temp.Combine(name), new BuildDefinitionEntry { RelativePath = name, Size = 50, Hash = Sha1(good) })).ToList();
            File.WriteAllBytes(_temp.Combine("right"), good);
            File.WriteAllBytes(_temp.Combine("short"), Bytes(49));
            File.WriteAllBytes(_temp.Combine("changed"), Bytes(50, 2));

            Assert.False(DownloaderHelper.ValidateDownloads(entries, new FileSystem(), _context, out var invalid));
            // Invalid entries keep their input order. "missing" fails on presence, "short" on size
            // (49 bytes, not 50) and "changed" on hash.
            Assert.Equal(new[] { "missing", "short", "changed" }, invalid.Select(e => e.RelativePath));
        }

        [Fact]
        public void WrongFileIsDownloadedAgainAndFinallyFails()
        {
            // One chunk, so that the completed callback comes after the whole file is read.
            var good = Bytes(800);
            // The server first sends Bytes(800, 5) while the definition expects good, so the first
            // attempt fails the check.
            var entry = Serve("f.bin", Bytes(800, 5), good);
            var completedRetries = new List<int>();

            // The completed callback puts the good bytes on the server, so the retry after the
            // first check fetches the right file.
            _downloader.Download(new List<DownloadEntry> { entry }, null, null, (e, retries) =>
            {
                completedRetries.Add(retries);
                File.WriteAllBytes(_temp.Combine("remote", "f.bin"), good);
            });

            // Completed is called with retries 0 for the wrong file and 1 for the right one.
            Assert.Equal(new[] { 0, 1 }, completedRetries);
            Assert.Equal(good, File.ReadAllBytes(entry.DestinationFile));

            File.WriteAllBytes(_temp.Combine("remote", "f.bin"), Bytes(800, 5));
            var startedRetries = new List<int>();
            Assert.Throws<WebException>(() => _downloader.Download(new List<DownloadEntry> { entry }, (e, retries) => startedRetries.Add(retries), null, null));
            // Started is called six times, with retries 0 to 5, before a WebException ends the
            // download.
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, startedRetries);
        }

        [Fact]
        public void DownloadsSingleFileStringAndJson()
        {
            var data = Bytes(2345);
            Serve("single.bin", data);
            var model = new BuildDefinitionEntry { RelativePath = "a/b.txt", Size = 12, Hash = "ab12" };
            var json = Serve("entry.json", Encoding.UTF8.GetBytes(model.ToJson().ToString()));

            // The file keeps its name from the URL and lands inside the given folder.
            _downloader.Download(_server.Url + "single.bin", _temp.Combine("single"));
            var text = _downloader.DownloadString(json);
            var read = _downloader.DownloadJson<BuildDefinitionEntry>(json, null);

            Assert.Equal(data, File.ReadAllBytes(_temp.Combine("single", "single.bin")));
            Assert.Equal(model.ToJson().ToString(), text);
            Assert.Equal(("a/b.txt", 12L, "ab12"), (read.RelativePath, read.Size, read.Hash));
        }

        [Fact]
        public void CancelStopsTheWorkersAndTheRetriesUntilTheNextDownload()
        {
            var entry = Serve("many.bin", Bytes(30000));
            var calls = 0;
            long bytes = 0;

            // 30000 bytes are 30 chunks of 1000; the first chunk callback cancels the download.
            Assert.Throws<WebException>(() => _downloader.Download(new List<DownloadEntry> { entry }, null, b =>
            {
                Interlocked.Add(ref bytes, b);
                if (Interlocked.Increment(ref calls) == 1) _downloader.Cancel();
            }, null));

            Assert.Contains("Download canceled.", _context.Lines);
            var firstRound = _context.Lines.First(l => l.StartsWith("Downloaded and stored on disk"));
            // The first "Downloaded and stored" line must not report all 30 of 30 chunks.
            Assert.DoesNotContain("[30/30]", firstRound);
            Assert.True(bytes < 30000, bytes + " bytes downloaded after the cancel");

            // A new Download call is expected to run in full after the cancel, with no reset in
            // between.
            _downloader.Download(new List<DownloadEntry> { entry }, null, null, null);
            Assert.Equal(Bytes(30000), File.ReadAllBytes(entry.DestinationFile));
        }

        [Fact]
        public void DownloadDataResumesFromDestinationLengthOrStartsOver()
        {
            var data = Bytes(20);
            Serve("resume.bin", data);
            var destination = new MemoryStream();
            // The destination already holds the first 10 of 20 bytes, so Create is expected to
            // fetch only the rest.
            destination.Write(data, 0, 10);

            var partial = DownloadData.Create(_server.Url + "resume.bin", destination, null, null);
            var rest = new MemoryStream();
            partial.DownloadStream.CopyTo(rest);
            partial.Close();

            // StartPoint is the destination's length, 10, and FileSize is the whole 20.
            Assert.Equal((10L, 20L), (partial.StartPoint, partial.FileSize));
            Assert.Equal(data.Skip(10), rest.ToArray());

            // Once ranges are ignored the server sends the whole file. Create then starts at 0 and
            // rewinds the destination, as the next asserts check.
            _server.IgnoreRanges = true;
            var whole = DownloadData.Create(_server.Url + "resume.bin", destination, null, null);
            var all = new MemoryStream();
            whole.DownloadStream.CopyTo(all);
            whole.Close();

            Assert.Equal((0L, 0L), (whole.StartPoint, destination.Position));
            Assert.Equal(data, all.ToArray());
        }
    }
}
