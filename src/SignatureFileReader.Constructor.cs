using System.IO;

internal sealed partial class SignatureFileReader {
	/// <summary>
	/// Reads from the stream's current position; progress goes to the given reporter.
	/// </summary>
	public SignatureFileReader(Stream signatureStream, IProgressReporter progressReporter) {
		_reader = new BinaryReader(signatureStream);
		_progress = progressReporter;
	}
}
