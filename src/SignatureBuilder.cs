/// <summary>
/// Builds a signature for a seekable base stream in two passes. The first pass writes the algorithm
/// choices and a strong hash of the whole stream. The second pass writes one record per block,
/// holding its offset, length, strong hash and rolling checksum. Defaults are set in the
/// constructor and can be replaced through the properties before calling Build.
/// </summary>
internal sealed class SignatureBuilder {
    private short _chunkSize;
    private IProgressReporter _progressReporter;
    private IHashAlgorithm _hashAlgorithm;
    private IRollingChecksum _rollingChecksumAlgorithm;

    public static readonly short MinimumChunkSize = 128;
    public static readonly short DefaultChunkSize = 2048;
    public static readonly short MaximumChunkSize = 31744;

    public SignatureBuilder() {
        ChunkSize = DefaultChunkSize;
        HashAlgorithm = AlgorithmRegistry.StrongHashes.Default();
        RollingChecksumAlgorithm = AlgorithmRegistry.RollingChecksums.Default();
        ProgressReporter = new NullProgressReporter();
    }

    public IProgressReporter ProgressReporter { get => _progressReporter; set => _progressReporter = value; }
    public IHashAlgorithm HashAlgorithm { get => _hashAlgorithm; set => _hashAlgorithm = value; }
    public IRollingChecksum RollingChecksumAlgorithm { get => _rollingChecksumAlgorithm; set => _rollingChecksumAlgorithm = value; }

    /// <summary>
    /// Accepts 128 to 31744 inclusive; any other value throws UsageException and keeps the previous
    /// size. The upper bound fits in a short, so the (short)read cast below cannot overflow.
    /// </summary>
    public short ChunkSize {
        get => _chunkSize;
        set {
            if (value < MinimumChunkSize) {
                throw new UsageException(string.Format("Chunk size cannot be less than {0}", MinimumChunkSize));
            }
            if (value > MaximumChunkSize) {
                throw new UsageException(string.Format("Chunk size cannot be exceed {0}", MaximumChunkSize));
            }
            _chunkSize = value;
        }
    }

    /// <summary>
    /// Both passes seek to offset 0 first, so metadata and chunks each cover the whole stream.
    /// </summary>
    public void Build(System.IO.Stream baseFile, ISignatureWriter signatureWriter) {
        WriteMetadata(baseFile, signatureWriter);
        WriteChunkSignatures(baseFile, signatureWriter);
    }

    private void WriteMetadata(System.IO.Stream baseFile, ISignatureWriter signatureWriter) {
        baseFile.Seek(0L, System.IO.SeekOrigin.Begin);
        signatureWriter.WriteMetadata(HashAlgorithm, RollingChecksumAlgorithm, HashAlgorithm.ComputeHash(baseFile));
    }

    private void WriteChunkSignatures(System.IO.Stream baseFile, ISignatureWriter signatureWriter) {
        IRollingChecksum checksumAlgorithm = RollingChecksumAlgorithm;
        IHashAlgorithm hashAlgorithm = HashAlgorithm;
        baseFile.Seek(0L, System.IO.SeekOrigin.Begin);
        long start = 0L;
        int read;
        byte[] block = new byte[ChunkSize];
        // Read may return fewer bytes than the buffer, e.g. 5000 bytes at 2048 gives 2048, 2048,
        // 904. Each record uses the actual count, and an empty stream writes no chunks.
        while ((read = baseFile.Read(block, 0, block.Length)) > 0) {
            signatureWriter.WriteChunk(new ChunkSignature {
                Offset = start,
                Length = (short)read,
                Hash = hashAlgorithm.ComputeHash(block, 0, read),
                RollingChecksum = checksumAlgorithm.Calculate(block, 0, read)
            });
            start += read;
            ProgressReporter.ReportProgress("Building signatures", start, baseFile.Length);
        }
    }
}
