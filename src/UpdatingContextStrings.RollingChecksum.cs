/// <summary>
/// The Adler-32 of this class as the rolling checksum of signatures: its name, its calculate step
/// and its rotate step.
/// </summary>
internal sealed partial class UpdatingContextStrings : IRollingChecksum
{
    string IRollingChecksum.Name => RollingChecksumName;

    uint IRollingChecksum.Calculate(byte[] block, int offset, int count)
    {
        return Checksum12(block, offset, count);
    }

    uint IRollingChecksum.Rotate(uint checksum, byte remove, byte add, int chunkSize)
    {
        return MixBits11(checksum, remove, add, chunkSize);
    }
}
