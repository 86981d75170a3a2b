using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Receives progress as a position against a total, under an operation name.
/// </summary>
internal interface IProgressReporter
{
    void ReportProgress(string operation, long progress, long total);
}

/// <summary>
/// Reports nothing.
/// </summary>
internal sealed class NullProgressReporter : IProgressReporter
{
    public void ReportProgress(string operation, long progress, long total)
    {
    }
}

/// <summary>
/// The strong hash of a signature: the whole-file hash and each chunk's hash.
/// </summary>
internal interface IHashAlgorithm
{
    string Name { get; }

    /// <summary>
    /// Number of bytes in each hash, which is also the hash part of each chunk record.
    /// </summary>
    int HashLength { get; }

    byte[] ComputeHash(Stream stream);

    byte[] ComputeHash(byte[] buffer, int offset, int count);
}

/// <summary>
/// The weak checksum of a chunk, which can be moved along a stream one byte at a time.
/// </summary>
internal interface IRollingChecksum
{
    string Name { get; }

    uint Calculate(byte[] block, int offset, int count);

    uint Rotate(uint checksum, byte remove, byte add, int chunkSize);
}

/// <summary>
/// A hash algorithm of the platform, known by the name it was created from.
/// </summary>
internal sealed class HashAlgorithmWrapper : IHashAlgorithm
{
    private readonly string _name;
    private readonly HashAlgorithm _algorithm;

    public HashAlgorithmWrapper(string name, HashAlgorithm algorithm)
    {
        _name = name;
        _algorithm = algorithm;
    }

    public string Name => _name;

    public int HashLength => _algorithm.HashSize / 8;

    public byte[] ComputeHash(Stream stream)
    {
        return _algorithm.ComputeHash(stream);
    }

    public byte[] ComputeHash(byte[] buffer, int offset, int count)
    {
        return _algorithm.ComputeHash(buffer, offset, count);
    }
}

/// <summary>
/// Creates the signature algorithms, by default or from the names a signature file stores.
/// </summary>
internal static class AlgorithmRegistry
{
    internal static class StrongHashes
    {
        public static IHashAlgorithm Default()
        {
            return Create("SHA1");
        }

        public static IHashAlgorithm Create(string name)
        {
            if (CryptoConfig.CreateFromName(name) is HashAlgorithm algorithm)
            {
                return new HashAlgorithmWrapper(name, algorithm);
            }
            throw new NotSupportedException(string.Format("Unknown hash algorithm: {0}", name));
        }
    }

    internal static class RollingChecksums
    {
        /// <summary>
        /// The Adler-32 that UpdatingContextStrings computes.
        /// </summary>
        public static IRollingChecksum Default()
        {
            return new UpdatingContextStrings();
        }

        public static IRollingChecksum Create(string name)
        {
            IRollingChecksum checksum = Default();
            if (checksum.Name == name)
            {
                return checksum;
            }
            throw new NotSupportedException(string.Format("Unknown rolling checksum algorithm: {0}", name));
        }
    }
}

/// <summary>
/// One chunk of a file: where it starts, how long it is, and its checksum and hash.
/// </summary>
internal sealed class ChunkSignature
{
    public long Offset { get; set; }
    public short Length { get; set; }
    public uint RollingChecksum { get; set; }
    public byte[] Hash { get; set; }
}

/// <summary>
/// A signature read from a file: its algorithms and its chunks in file order.
/// </summary>
internal sealed class Signature
{
    private readonly List<ChunkSignature> _chunks = new List<ChunkSignature>();

    public Signature(IHashAlgorithm hashAlgorithm, IRollingChecksum rollingChecksumAlgorithm)
    {
        HashAlgorithm = hashAlgorithm;
        RollingChecksumAlgorithm = rollingChecksumAlgorithm;
    }

    public IHashAlgorithm HashAlgorithm { get; }
    public IRollingChecksum RollingChecksumAlgorithm { get; }

    public List<ChunkSignature> GetChunks()
    {
        return _chunks;
    }
}

internal interface ISignatureWriter
{
    void WriteMetadata(IHashAlgorithm hashAlgorithm, IRollingChecksum rollingChecksumAlgorithm, byte[] hash);

    void WriteChunk(ChunkSignature signature);
}

/// <summary>
/// The bytes that open a signature file and close its header.
/// </summary>
internal static class SignatureFormat
{
    public static readonly byte[] Magic = Encoding.ASCII.GetBytes("SIGNATURE");
    public static readonly byte[] Marker = Encoding.ASCII.GetBytes(">>>");
}

/// <summary>
/// Writes a signature in the layout SignatureFileReader reads: the magic bytes, format byte 0, the
/// hash and checksum names and the marker, then per chunk an Int16 length, a UInt32 rolling
/// checksum and the hash bytes. The layout has no place for the whole-file hash.
/// </summary>
internal sealed class SignatureWriter : ISignatureWriter
{
    private readonly BinaryWriter _writer;

    public SignatureWriter(Stream signatureStream)
    {
        _writer = new BinaryWriter(signatureStream);
    }

    public void WriteMetadata(IHashAlgorithm hashAlgorithm, IRollingChecksum rollingChecksumAlgorithm, byte[] hash)
    {
        _writer.Write(SignatureFormat.Magic);
        _writer.Write((byte)0);
        _writer.Write(hashAlgorithm.Name);
        _writer.Write(rollingChecksumAlgorithm.Name);
        _writer.Write(SignatureFormat.Marker);
    }

    public void WriteChunk(ChunkSignature signature)
    {
        _writer.Write(signature.Length);
        _writer.Write(signature.RollingChecksum);
        _writer.Write(signature.Hash);
    }
}

internal static class ByteArrays
{
    public static bool BytesEqual(byte[] a, byte[] b)
    {
        return a.AsSpan().SequenceEqual(b);
    }
}

internal abstract class SignatureReaderBase
{
}

internal sealed class SignatureFormatException : Exception
{
    public SignatureFormatException(string message) : base(message)
    {
    }
}

internal sealed class UsageException : Exception
{
    public UsageException(string message) : base(message)
    {
    }
}
