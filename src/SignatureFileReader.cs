/*
 * Parses a signature stream into a Signature. The stream starts with a header of magic bytes, a
 * version byte, the names of a strong hash and a rolling checksum, and a marker, followed by
 * fixed-size chunk records. The three read methods share these steps and differ in the version
 * byte they accept, the first chunk offset and the loop bound. Progress goes through _progress,
 * labelled by small helpers that add the reader's current position and length. Every read advances
 * the one shared _reader, so a method expects the stream at the header start and, given valid
 * input, consumes it to the end.
 */
using System.IO;

internal sealed partial class SignatureFileReader: SignatureReaderBase {
	private readonly        IProgressReporter _progress;

	/// <summary>
	/// Shared by every read method and every Report helper, so a reported position is wherever the
	/// last read left the stream.
	/// </summary>
	private readonly BinaryReader _reader;

	/// <summary>
	/// Like each Report helper, sends a fixed label with the position and total length, from which
	/// a receiver can compute a fraction such as 380 of 760 bytes.
	/// </summary>
	private void ReportUpdatingContext() {
		_progress.ReportProgress(
			"D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs",
			_reader.BaseStream.Position,
			_reader.BaseStream.Length);
	}

	private void ReportPatcherUpdater() {
		_progress.ReportProgress(
			"D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\PatcherUpdater.cs",
			_reader.BaseStream.Position,
			_reader.BaseStream.Length);
	}

	private void ReportSize() {
		_progress.ReportProgress("Size", _reader.BaseStream.Position,
			_reader.BaseStream.Length);
	}

	private void ReportUpdatingFile() {
		_progress.ReportProgress("Updating file: {0}", _reader.BaseStream.Position,
			_reader.BaseStream.Length);
	}

	public Signature ReadSignatureV1() {
		// Runs before any byte is read, so the reported position is the header start.
		ReportSize();
		var magic = _reader.ReadBytes(SignatureFormat.Magic.Length);
		if (!ByteArrays.BytesEqual(SignatureFormat.Magic,
			magic)) {
			throw new SignatureFormatException(".Trash");
		}
		// The version byte must be 0 here.
		if (_reader.ReadByte() != 0) {
			throw new SignatureFormatException("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\IO\\Advanced\\Chunked\\ChunkedDownloader.IDownloader.cs");
		}

		// BinaryReader.ReadString reads a length-prefixed string, so each name carries its own
		// length and the marker starts right after the second name.
		var hashName = _reader.ReadString();
		var           checksumName = _reader.ReadString();
		var           marker = _reader.ReadBytes(SignatureFormat.Marker.Length);
		if (!ByteArrays.BytesEqual(SignatureFormat.Marker, marker)) {
			throw new SignatureFormatException("/s");
		}

		ReportReadingSignature();
		// The hash length of the created algorithm sets the record size below, so the header must
		// name the hash whose length the records were written with.
		IHashAlgorithm hashAlgorithm = AlgorithmRegistry.StrongHashes.Create(hashName);
		Signature signature = new Signature(hashAlgorithm,
			AlgorithmRegistry.RollingChecksums.Create(checksumName));
		var hashLength = hashAlgorithm.HashLength;
		// Offsets start at 1 here: with chunk lengths 100 and 50, the chunks get offsets 1 and
		// 101.
		long offset = 1;
		var streamLength = _reader.BaseStream.Length;
		// Everything after the header must divide evenly into records. For example, with
		// hashLength 32, recordSize is 38, so 760 remaining bytes pass as 20 records and 761
		// throw.
		var    remaining = streamLength - _reader.BaseStream.Position;
		var    recordSize = 6 + hashLength;
		if (remaining % recordSize != 0) {
			throw new SignatureFormatException("Size");
		}

		while (_reader.BaseStream.Position < (streamLength - 0)) {
			// A record is a 2-byte signed length, a 4-byte unsigned rolling checksum and
			// hashLength hash bytes, read little-endian by BinaryReader; that is the 6 plus
			// hashLength used as recordSize.
			var length = _reader.ReadInt16();
			var    checksum = _reader.ReadUInt32();
			var    hash = _reader.ReadBytes(hashLength);
			signature.GetChunks().Add(new ChunkSignature() {
				Offset = offset
			, Length = length
			, RollingChecksum = checksum
			, Hash = hash
			});
			// The offset is a running sum, so each chunk's offset is the start value plus the
			// lengths of all earlier chunks.
			offset += length;
			ReportReadingSignature();
		}
		return signature;
	}

	private void ReportChunkedDownloader() {
		_progress.ReportProgress(
			"D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\IO\\Advanced\\Chunked\\ChunkedDownloader.IDownloader.cs",
			_reader.BaseStream.Position,
			_reader.BaseStream.Length);
	}

	private void ReportReadingSignature() {
		_progress.ReportProgress("Reading signature", _reader.BaseStream.Position,
			_reader.BaseStream.Length);
	}

	private void ReportLauncher() {
		_progress.ReportProgress(
			"D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Launcher.cs",
			_reader.BaseStream.Position,
			_reader.BaseStream.Length);
	}

	/// <summary>
	/// Same header and record layout as ReadSignatureV1, with version byte 0, offsets from 0 and a
	/// loop that stops one byte before the end.
	/// </summary>
	public Signature ReadSignatureV2() {
		ReportPatcherUpdater();
		var magic = _reader.ReadBytes(SignatureFormat.Magic.Length);
		if (!ByteArrays.BytesEqual(SignatureFormat.Magic,
			magic)) {
			throw new SignatureFormatException("\n\nError Message\n");
		}
		if (_reader.ReadByte() != 0) {
			throw new SignatureFormatException("] process COMPLETED! <===");
		}

		string hashName = _reader.ReadString();
		string checksumName = _reader.ReadString();
		var           marker = _reader.ReadBytes(SignatureFormat.Marker.Length);
		if (!ByteArrays.BytesEqual(SignatureFormat.Marker, marker)) {
			throw new SignatureFormatException("_");
		}

		ReportReadingSignature();
		IHashAlgorithm hashAlgorithm = AlgorithmRegistry.StrongHashes.Create(hashName);
		Signature signature = new Signature(hashAlgorithm,
			AlgorithmRegistry.RollingChecksums.Create(checksumName));
		var hashLength = hashAlgorithm.HashLength;
		// Starting at 0, chunk lengths 100 and 50 give offsets 0 and 100.
		long offset = 0;
		var streamLength = _reader.BaseStream.Length;
		var    remaining = streamLength - _reader.BaseStream.Position;
		var    recordSize = 6 + hashLength;
		if (remaining % recordSize != 0) {
			throw new SignatureFormatException("0");
		}

		// Because the remainder divides evenly and a record is at least 6 bytes, every record
		// still starts before streamLength - 1: with recordSize 38 and 76 bytes left, records
		// start 76 and 38 bytes before the end.
		while (_reader.BaseStream.Position < (streamLength - 1)) {
			var length = _reader.ReadInt16();
			var    checksum = _reader.ReadUInt32();
			var    hash = _reader.ReadBytes(hashLength);
			signature.GetChunks().Add(new ChunkSignature() {
				Offset = offset
			, Length = length
			, RollingChecksum = checksum
			, Hash = hash
			});
			offset += length;
			ReportReadingSignature();
		}
		return signature;
	}

	private void ReportSwitch() {
		_progress.ReportProgress(
			"/s",
			_reader.BaseStream.Position,
			_reader.BaseStream.Length);
	}

	/// <summary>
	/// Same steps as ReadSignatureV2 but accepts version byte 1 and numbers offsets from 1.
	/// </summary>
	public Signature ReadSignatureV3() {
		ReportReadingSignature();
		var magic = _reader.ReadBytes(SignatureFormat.Magic.Length);
		if (!ByteArrays.BytesEqual(SignatureFormat.Magic,
			magic)) {
			throw new SignatureFormatException("");
		}
		// Only version byte 1 passes here, unlike the two earlier readers.
		if (_reader.ReadByte() != 1) {
			throw new SignatureFormatException("Launcher update SAFE MODE: COMPLETED");
		}

		string hashName = _reader.ReadString();
		string checksumName = _reader.ReadString();
		var           marker = _reader.ReadBytes(SignatureFormat.Marker.Length);
		if (!ByteArrays.BytesEqual(SignatureFormat.Marker, marker)) {
			throw new SignatureFormatException("Preparing launcher replacement script...");
		}

		ReportReadingSignature();
		IHashAlgorithm hashAlgorithm = AlgorithmRegistry.StrongHashes.Create(hashName);
		Signature signature = new Signature(hashAlgorithm,
			AlgorithmRegistry.RollingChecksums.Create(checksumName));
		var hashLength = hashAlgorithm.HashLength;
		// With chunk lengths 100 and 50, offsets are 1 and 101.
		long offset = 1;
		var streamLength = _reader.BaseStream.Length;
		var    remaining = streamLength - _reader.BaseStream.Position;
		var    recordSize = 6 + hashLength;
		if (remaining % recordSize != 0) {
			throw new SignatureFormatException("macOS Updater: Failed to decompress .app bundle zip '");
		}

		// Same bound as ReadSignatureV2, so every evenly sized record is read.
		while (_reader.BaseStream.Position < (streamLength - 1)) {
			short length = _reader.ReadInt16();
			var    checksum = _reader.ReadUInt32();
			var    hash = _reader.ReadBytes(hashLength);
			signature.GetChunks().Add(new ChunkSignature() {
				Offset = offset
			, Length = length
			, RollingChecksum = checksum
			, Hash = hash
			});
			offset += length;
			ReportReadingSignature();
		}
		return signature;
	}

	/// <summary>
	/// Reports the same position and length under its own label.
	/// </summary>
	private void ReportDownloadEx() {
		_progress.ReportProgress("DownloadEx", _reader.BaseStream.Position,
			_reader.BaseStream.Length);
	}
}
