/*
 * Checks signature building, checksums and reading: SignatureBuilder reads a stream in fixed-size
 * chunks and passes the algorithm names, the whole-file hash and one record per chunk to an
 * ISignatureWriter. SignatureWriter turns these into bytes, and SignatureFileReader parses them
 * back through one of three version readers. Tests patch the format byte after the magic to pick
 * which reader layout the bytes follow, and they corrupt written bytes to check that malformed
 * input fails with SignatureFormatException.
 */
using System.Security.Cryptography;
using System.Text;
using CalviTor.Patch.Launcher;
using Xunit;

namespace Launcher.Tests
{
    public class SignatureTests
    {
        /// <summary>
        /// Keeps what the builder hands to the writer in memory, so the calls can be checked
        /// without parsing bytes.
        /// </summary>
        private sealed class RecordingWriter : ISignatureWriter
        {
            public string Names;
            public byte[] FileHash;
            public readonly List<ChunkSignature> Chunks = new List<ChunkSignature>();

            public void WriteMetadata(IHashAlgorithm hashAlgorithm, IRollingChecksum rollingChecksumAlgorithm, byte[] hash)
            {
                Names = hashAlgorithm.Name + "/" + rollingChecksumAlgorithm.Name;
                FileHash = hash;
            }

            public void WriteChunk(ChunkSignature signature) => Chunks.Add(signature);
        }

        private static byte[] Data(int length)
        {
            var data = new byte[length];
            // A fixed seed gives the same bytes on every run, so chunk hashes and offsets are
            // repeatable.
            new Random(7).NextBytes(data);
            return data;
        }

        private static byte[] WrittenSignature(byte[] data, byte format)
        {
            var output = new MemoryStream();
            new SignatureBuilder().Build(new MemoryStream(data), new SignatureWriter(output));
            byte[] bytes = output.ToArray();
            // Overwrites the byte just after the magic with the chosen format value, so the same
            // signature can be read by each version reader.
            bytes[SignatureFormat.Magic.Length] = format;
            return bytes;
        }

        private static Signature Read(byte[] bytes, int version)
        {
            var reader = new SignatureFileReader(new MemoryStream(bytes), new NullProgressReporter());
            return version == 1 ? reader.ReadSignatureV1() : version == 2 ? reader.ReadSignatureV2() : reader.ReadSignatureV3();
        }

        [Fact]
        public void BuildWritesFileHashNamesAndOneChunkPerChunkSize()
        {
            byte[] data = Data(5000);
            // The stream starts at position 100, yet the file hash and offsets cover all 5000
            // bytes from 0, so Build reads from the start of the stream whatever its position.
            var stream = new MemoryStream(data) { Position = 100 };
            var writer = new RecordingWriter();
            new SignatureBuilder().Build(stream, writer);

            Assert.Equal("SHA1/Adler32", writer.Names);
            Assert.Equal(SHA1.HashData(data), writer.FileHash);
            // With 2048-byte chunks, 5000 bytes split into 2048, 2048 and 5000 - 4096 = 904.
            Assert.Equal(new short[] { 2048, 2048, 904 }, writer.Chunks.Select(c => c.Length));
            Assert.Equal(new long[] { 0, 2048, 4096 }, writer.Chunks.Select(c => c.Offset));
            Assert.Equal(SHA1.HashData(data.AsSpan(4096)), writer.Chunks[2].Hash);

            var empty = new RecordingWriter();
            new SignatureBuilder().Build(new MemoryStream(), empty);
            Assert.Equal(SHA1.HashData(Array.Empty<byte>()), empty.FileHash);
            // An empty stream still gives a file hash, the SHA1 of no bytes, and no chunks.
            Assert.Empty(empty.Chunks);
        }

        [Fact]
        public void ChunkSizeOutsideItsRangeThrowsAndKeepsTheOldSize()
        {
            var builder = new SignatureBuilder { ChunkSize = 128 };
            // 127 and 31745 are both rejected, and 128 stays in place after each failed set.
            Assert.Throws<UsageException>(() => builder.ChunkSize = 127);
            Assert.Throws<UsageException>(() => builder.ChunkSize = 31745);
            Assert.Equal(128, builder.ChunkSize);
        }

        [Fact]
        public void RollingChecksumIsTheAdler32OfUpdatingContextStrings()
        {
            byte[] text = Encoding.ASCII.GetBytes("Wikipedia!");
            IRollingChecksum adler = AlgorithmRegistry.RollingChecksums.Create("Adler32");

            // This is the standard Adler-32 value of the nine bytes "Wikipedia".
            Assert.Equal(0x11E60398u, adler.Calculate(text, 0, 9));
            // Rotating the window over bytes 0 to 8 by dropping text[0] and adding text[9] must
            // equal a fresh checksum over bytes 1 to 9.
            Assert.Equal(adler.Calculate(text, 1, 9), adler.Rotate(adler.Calculate(text, 0, 9), text[0], text[9], 9));
            Assert.Throws<NotSupportedException>(() => AlgorithmRegistry.RollingChecksums.Create("CRC32"));
            Assert.Throws<NotSupportedException>(() => AlgorithmRegistry.StrongHashes.Create("NoSuchHash"));
        }

        [Fact]
        public void ChecksumVariantsReturnOverTheirRange()
        {
            var s = new UpdatingContextStrings();
            byte[] data = { 9, 1, 2 };
            // Each variant is given offset 1 and count 2, so the leading 9 lies outside its range;
            // Wait.Returns fails the test if any variant never returns.
            var sums = Wait.Returns(() => new[] { s.Checksum4(data, 1, 2), s.Checksum5(data, 1, 2), s.Checksum6(data, 1, 2), s.Checksum10(data, 1, 2), s.Checksum11(data, 1, 2), s.Checksum14(data, 1, 2) }, "Checksum");

            Assert.Equal(new uint[] { 4, 5 << 7 | 3, 5 << 12 | 3, 5 << 24 | 3, 5 << 7 | 3, 6 << 28 | 4 }, sums);
        }

        [Theory]
        [InlineData(1, 0, 1)]
        [InlineData(2, 0, 0)]
        [InlineData(3, 1, 1)]
        public void WrittenSignatureReadsBackWithEachChunkAndTheReadersOffsets(int version, byte format, long firstOffset)
        {
            byte[] data = Data(5000);
            Signature signature = Read(WrittenSignature(data, format), version);

            Assert.Equal("SHA1", signature.HashAlgorithm.Name);
            List<ChunkSignature> chunks = signature.GetChunks();
            // The same written bytes give offsets starting at 1 for version readers 1 and 3 and at
            // 0 for reader 2, given the format byte set for each case.
            Assert.Equal(new long[] { firstOffset, firstOffset + 2048, firstOffset + 4096 }, chunks.Select(c => c.Offset));
            Assert.Equal(new short[] { 2048, 2048, 904 }, chunks.Select(c => c.Length));
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(signature.RollingChecksumAlgorithm.Calculate(data, i * 2048, chunks[i].Length), chunks[i].RollingChecksum);
                Assert.Equal(SHA1.HashData(data.AsSpan(i * 2048, chunks[i].Length)), chunks[i].Hash);
            }
        }

        [Theory]
        [InlineData(1, 0)]
        [InlineData(2, 0)]
        [InlineData(3, 1)]
        public void MalformedSignatureThrowsSignatureFormatException(int version, byte format)
        {
            byte[] good = WrittenSignature(Data(5000), format);
            // The written signature ends with three chunk records of 6 + 20 bytes each, 20 being
            // the SHA1 length, so markerEnd is where those records begin.
            int markerEnd = good.Length - 3 * (6 + 20);
            // Flips the first magic byte, sets an unknown format value, flips the last byte before
            // the chunk records, appends a byte, and drops the last byte; each change alone must
            // fail the read.
            var faults = new Action<List<byte>>[]
            {
                b => b[0] ^= 1,
                b => b[SignatureFormat.Magic.Length] = 2,
                b => b[markerEnd - 1] ^= 1,
                b => b.Add(0),
                b => b.RemoveAt(b.Count - 1),
            };
            foreach (var fault in faults)
            {
                var bytes = good.ToList();
                fault(bytes);
                Assert.Throws<SignatureFormatException>(() => Read(bytes.ToArray(), version));
            }
        }

        [Fact]
        public void ConsoleLoggerPrintsEachTenthOnceThroughTheProgressReporter()
        {
            var builder = new SignatureBuilder { ChunkSize = 128, ProgressReporter = new ProgressConsoleLogger() };
            using var console = new ConsoleCapture();
            // 200 chunks of 128 bytes, so each tenth of the progress is reached after 20 chunks
            // and must print exactly one line.
            builder.Build(new MemoryStream(new byte[200 * 128]), new RecordingWriter());

            var expected = Enumerable.Range(1, 10).Select(i => "Building signatures: " + i * 10 + "%");
            Assert.Equal(expected, console.Text.Split('\n', StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
