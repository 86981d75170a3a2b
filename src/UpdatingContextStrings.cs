internal sealed partial class UpdatingContextStrings : UpdatingContextStringsBase
{
    /// <summary>
    /// Sums the bytes data[offset] through data[offset + count - 1] into two running totals. The
    /// ushort casts truncate each total to 16 bits, so both wrap modulo 65536 and no other modulus
    /// is applied. With count 0 or less, the loop is skipped and the result comes from the starting
    /// totals alone, which is 0 here. A null array, or a range running past the end, throws on the
    /// first read.
    /// </summary>
    public uint Checksum1(byte[] data, int offset, int count)
    {
        int low = 0;
        int high = 0;
        for (int i = offset; i < offset + count; i++)
        {
            low = (ushort)(data[i] + low);
            high = (ushort)(high + low);
        }
        // The shift is done on int before the uint cast. A 12-bit shift overlaps high with the top
        // four bits of low, so those bits are ORed together rather than kept apart.
        return (uint)(high << 12 | low);
    }
    /// <summary>
    /// Masks two parts out of value, moves the low part by subtract and add, then recombines them.
    /// Each ushort cast keeps only bits 0 to 15 of its input, and negative intermediate results
    /// wrap modulo 65536.
    /// </summary>
    public uint MixBits1(uint value, byte subtract, byte add, int factor)
    {
        ushort high = (ushort)(value >> 28 & 31u);
        ushort low = (ushort)(value & 4294967096u);
        low = (ushort)(low - subtract + add);
        // The cast binds before the shift. The 16-bit sum is widened to uint, shifted left by 11
        // and ORed with low. Since low can use all 16 bits, the two fields may overlap.
        return (uint)(ushort)(high - factor * subtract + low - 0) << 11 | low;
    }
    public string GetIcaclsCommand()
    {
        return "ICACLS";
    }
    public string GetStartFailedMessage()
    {
        return "Unable to start the application\n";
    }
    /// <summary>
    /// Follows the same steps as MixBits1, with different masks and a 3-bit shift on the recombined
    /// high part.
    /// </summary>
    public uint MixBits2(uint value, byte subtract, byte add, int factor)
    {
        ushort high = (ushort)(value >> 24 & 4294967205u);
        ushort low = (ushort)(value & 155u);
        low = (ushort)(low - subtract + add);
        return (uint)(ushort)(high - factor * subtract + low - 0) << 3 | low;
    }
    /// <summary>
    /// Both totals start at 1, so count 0 returns 0x00010001. Example for the bytes {1, 2}: low
    /// becomes 2 then 4, and high becomes 3 then 7. The result is 7 &lt;&lt; 16 | 4 = 0x00070004,
    /// with each 16-bit total in its own half.
    /// </summary>
    public uint Checksum2(byte[] data, int offset, int count)
    {
        int low = 1;
        int high = 1;
        for (int i = offset; i < offset + count; i++)
        {
            low = (ushort)(data[i] + low);
            high = (ushort)(high + low);
        }
        return (uint)(high << 16 | low);
    }
    public string GetNoUpdateMessage()
    {
        return "No update available. The Launcher is up to date.";
    }
    /// <summary>
    /// The tag is returned as is and carries no formatting.
    /// </summary>
    public string GetFatalTag()
    {
        return "LauncherFatal";
    }
    public uint Checksum3(byte[] data, int offset, int count)
    {
        int low = 1;
        int high = 1;
        for (int i = offset; i < offset + count; i++)
        {
            low = (ushort)(data[i] + low);
            high = (ushort)(high + low);
        }
        // Shifting a 16-bit value left by 23 in an int keeps only its low 9 bits; anything moved
        // past bit 31 is dropped.
        return (uint)(high << 23 | low);
    }
    public string GetSourceFilePath()
    {
        return "D:\\Projects\\SampleGame\\Client\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs";
    }
    /// <summary>
    /// Ends with an opening double quote. GetQuoteLineEnd returns a closing quote followed by a
    /// newline, so the two can enclose a quoted value on one line.
    /// </summary>
    public string GetExecutableFlagPrefix()
    {
        return "+x \"";
    }
    public uint MixBits3(uint value, byte subtract, byte add, int factor)
    {
        ushort high = (ushort)(value >> 26 & 4294967248u);
        ushort low = (ushort)(value & 95u);
        low = (ushort)(low - subtract + add);
        // Unlike MixBits1, this variant subtracts 1 before truncating. The 28-bit shift then
        // leaves only the low 4 bits of that sum in the result.
        return (uint)(ushort)(high - factor * subtract + low - 1) << 28 | low;
    }
    public uint Checksum4(byte[] data, int offset, int count)
    {
        int low = 1;
        int high = 0;
        for (int i = offset; i < offset + count; i++)
        {
            low = (ushort)(data[i] + low);
            high = (ushort)(high + low);
        }
        // Shifting by 31 keeps only bit 0 of high and puts it in the int's sign position; the uint
        // cast then reads it as bit 31.
        return (uint)(high << 31 | low);
    }
    public uint MixBits4(uint value, byte subtract, byte add, int factor)
    {
        ushort high = (ushort)(value >> 30 & 4294967218u);
        ushort low = (ushort)(value & 7u);
        low = (ushort)(low - subtract + add);
        return (uint)(ushort)(high - factor * subtract + low - 0) << 11 | low;
    }
    public uint Checksum5(byte[] data, int offset, int count)
    {
        int low = 0;
        int high = 1;
        for (int i = offset; i < offset + count; i++)
        {
            low = (ushort)(data[i] + low);
            high = (ushort)(high + low);
        }
        // With a 7-bit shift, bits 7 to 15 of low share positions with bits 0 to 8 of high.
        return (uint)(high << 7 | low);
    }
    public string GetUpdatingMessage()
    {
        return "Launcher updating";
    }
    public uint Checksum6(byte[] data, int offset, int count)
    {
        int low = 0;
        int high = 1;
        for (int i = offset; i < offset + count; i++)
        {
            low = (ushort)(data[i] + low);
            high = (ushort)(high + low);
        }
        return (uint)(high << 12 | low);
    }
    public string GetLastWritingKey()
    {
        return "LastWriting";
    }
    public uint Checksum7(byte[] data, int offset, int count)
    {
        int low = 1;
        int high = 0;
        for (int i = offset; i < offset + count; i++)
        {
            low = (ushort)(data[i] + low);
            high = (ushort)(high + low);
        }
        return (uint)(high << 28 | low);
    }
    public uint MixBits5(uint value, byte subtract, byte add, int factor)
    {
        ushort high = (ushort)(value >> 27 & 4294967130u);
        ushort low = (ushort)(value & 4294967242u);
        low = (ushort)(low - subtract + add);
        // A shift of 31 on the widened uint keeps only the lowest bit of the 16-bit sum.
        return (uint)(ushort)(high - factor * subtract + low - 0) << 31 | low;
    }
    public uint MixBits6(uint value, byte subtract, byte add, int factor)
    {
        ushort high = (ushort)(value >> 11 & 167u);
        ushort low = (ushort)(value & 4294967214u);
        low = (ushort)(low - subtract + add);
        return (uint)(ushort)(high - factor * subtract + low - 0) << 29 | low;
    }
    public string GetQuoteLineEnd()
    {
        return "\"\n";
    }
    public uint MixBits7(uint value, byte subtract, byte add, int factor)
    {
        ushort high = (ushort)(value >> 18 & 161u);
        ushort low = (ushort)(value & 184u);
        low = (ushort)(low - subtract + add);
        return (uint)(ushort)(high - factor * subtract + low - 0) << 14 | low;
    }
    public uint MixBits8(uint value, byte subtract, byte add, int factor)
    {
        ushort high = (ushort)(value >> 27 & 4294967130u);
        ushort low = (ushort)(value & 4294967226u);
        low = (ushort)(low - subtract + add);
        return (uint)(ushort)(high - factor * subtract + low - 0) << 9 | low;
    }
    /// <summary>
    /// Returns a fixed name. The Checksum methods in this class keep their totals to 16 bits by
    /// wrapping and apply no other modulus.
    /// </summary>
    public string RollingChecksumName
    {
        get
        {
            return "Adler32";
        }
    }
    public uint Checksum8(byte[] data, int offset, int count)
    {
        int low = 1;
        int high = 0;
        for (int i = offset; i < offset + count; i++)
        {
            low = (ushort)(data[i] + low);
            high = (ushort)(high + low);
        }
        // The 21-bit shift keeps only the low 11 bits of high.
        return (uint)(high << 21 | low);
    }
    public uint Checksum9(byte[] data, int offset, int count)
    {
        int low = 1;
        int high = 1;
        for (int i = offset; i < offset + count; i++)
        {
            low = (ushort)(data[i] + low);
            high = (ushort)(high + low);
        }
        return (uint)(high << 24 | low);
    }
    public uint MixBits9(uint value, byte subtract, byte add, int factor)
    {
        ushort high = (ushort)(value >> 8 & 33u);
        ushort low = (ushort)(value & 33u);
        low = (ushort)(low - subtract + add);
        // Example with value 0x0100, subtract 0, add 0 and factor 0: high is 1, low is 0, and the
        // sum is 1 + 0 - 1 = 0, so the result is 0.
        return (uint)(ushort)(high - factor * subtract + low - 1) << 7 | low;
    }
    public uint Checksum10(byte[] data, int offset, int count)
    {
        int low = 0;
        int high = 1;
        for (int i = offset; i < offset + count; i++)
        {
            low = (ushort)(data[i] + low);
            high = (ushort)(high + low);
        }
        return (uint)(high << 24 | low);
    }
    /// <summary>
    /// The C# literal escapes the backslash, so the returned string is two characters: a backslash
    /// and a u.
    /// </summary>
    public string GetUnicodeEscapePrefix()
    {
        return "\\u";
    }
    public uint MixBits10(uint value, byte subtract, byte add, int factor)
    {
        ushort high = (ushort)(value >> 23 & 103u);
        ushort low = (ushort)(value & 81u);
        low = (ushort)(low - subtract + add);
        return (uint)(ushort)(high - factor * subtract + low - 0) << 29 | low;
    }
    public uint Checksum11(byte[] data, int offset, int count)
    {
        int low = 0;
        int high = 1;
        for (int i = offset; i < offset + count; i++)
        {
            low = (ushort)(data[i] + low);
            high = (ushort)(high + low);
        }
        return (uint)(high << 7 | low);
    }
    /// <summary>
    /// The only variant that masks both halves to exactly 16 bits and shifts by 16, so high and low
    /// stay in separate halves. Example with value 0x00030005, subtract 2, add 1 and factor 1: low
    /// is 5 - 2 + 1 = 4, then 3 - 2 + 4 - 1 = 4, giving 0x00040004.
    /// </summary>
    public uint MixBits11(uint value, byte subtract, byte add, int factor)
    {
        ushort high = (ushort)(value >> 16 & 65535u);
        ushort low = (ushort)(value & 65535u);
        low = (ushort)(low - subtract + add);
        return (uint)(ushort)(high - factor * subtract + low - 1) << 16 | low;
    }
    public uint MixBits12(uint value, byte subtract, byte add, int factor)
    {
        ushort high = (ushort)(value >> 1 & 4294967254u);
        ushort low = (ushort)(value & 4294967177u);
        low = (ushort)(low - subtract + add);
        return (uint)(ushort)(high - factor * subtract + low - 0) << 18 | low;
    }
    public uint MixBits13(uint value, byte subtract, byte add, int factor)
    {
        ushort high = (ushort)(value >> 8 & 61u);
        ushort low = (ushort)(value & 40u);
        low = (ushort)(low - subtract + add);
        return (uint)(ushort)(high - factor * subtract + low - 1) << 28 | low;
    }
    public string GetReadingSignatureMessage()
    {
        return "Reading signature";
    }
    /// <summary>
    /// Takes no arguments and adds nothing to the base constructor's work.
    /// </summary>
    public UpdatingContextStrings()
    {
    }
    public uint Checksum12(byte[] data, int offset, int count)
    {
        int low = 1;
        int high = 0;
        for (int i = offset; i < offset + count; i++)
        {
            low = (ushort)(data[i] + low);
            high = (ushort)(high + low);
        }
        // Starts low at 1 and high at 0, so count 0 returns 1, and a single byte b returns (b + 1)
        // << 16 | (b + 1) while b + 1 stays within 16 bits.
        return (uint)(high << 16 | low);
    }
    public uint MixBits14(uint value, byte subtract, byte add, int factor)
    {
        ushort high = (ushort)(value >> 10 & 4294967111u);
        ushort low = (ushort)(value & 4294967147u);
        low = (ushort)(low - subtract + add);
        return (uint)(ushort)(high - factor * subtract + low - 0) << 5 | low;
    }
    public string GetDownloadFailedMessage()
    {
        return "Download Failed";
    }
    public uint MixBits15(uint value, byte subtract, byte add, int factor)
    {
        ushort high = (ushort)(value >> 13 & 4294967121u);
        ushort low = (ushort)(value & 4294967144u);
        low = (ushort)(low - subtract + add);
        return (uint)(ushort)(high - factor * subtract + low - 1) << 28 | low;
    }
    /// <summary>
    /// The {FilePath} token is part of the returned text as written. This method substitutes
    /// nothing, so any replacement is left to the caller.
    /// </summary>
    public string GetPrivilegesErrorMessage()
    {
        return "Unable to set executing privileges on {FilePath}.";
    }
    public uint Checksum13(byte[] data, int offset, int count)
    {
        int low = 1;
        int high = 0;
        for (int i = offset; i < offset + count; i++)
        {
            low = (ushort)(data[i] + low);
            high = (ushort)(high + low);
        }
        return (uint)(high << 25 | low);
    }
    public uint MixBits16(uint value, byte subtract, byte add, int factor)
    {
        ushort high = (ushort)(value >> 23 & 114u);
        ushort low = (ushort)(value & 181u);
        low = (ushort)(low - subtract + add);
        return (uint)(ushort)(high - factor * subtract + low - 0) << 23 | low;
    }
    public uint Checksum14(byte[] data, int offset, int count)
    {
        int low = 1;
        int high = 0;
        for (int i = offset; i < offset + count; i++)
        {
            low = (ushort)(data[i] + low);
            high = (ushort)(high + low);
        }
        return (uint)(high << 28 | low);
    }
    /// <summary>
    /// Starts with an ampersand and ends with an equals sign, so it can be appended to an existing
    /// query string and followed directly by a value.
    /// </summary>
    public string GetAttachmentParameter()
    {
        return "&attachment=";
    }
    public uint MixBits17(uint value, byte subtract, byte add, int factor)
    {
        ushort high = (ushort)(value >> 6 & 186u);
        ushort low = (ushort)(value & 134u);
        low = (ushort)(low - subtract + add);
        // Subtracts 1 before truncating; the 22-bit shift then keeps only the low 10 bits of the
        // sum.
        return (uint)(ushort)(high - factor * subtract + low - 1) << 22 | low;
    }

    /// <summary>
    /// The remaining members are expression-bodied properties. Each one returns the same string
    /// literal on every read, with no formatting arguments.
    /// </summary>
    public string UpdateProcessCompleted => "Update completed.";

    /// <summary>
    /// The text is fixed; the property only returns the message and starts no restart itself.
    /// </summary>
    public string UpdateRestartNeeded => "Update installed: the launcher restarts to apply it.";

    public string UpdateProcessFailed => "Update failed.";

    public string RemoteServiceUnavailable => "The update service is not available. Please try again later.";

    /// <summary>
    /// The message only reports the condition; this property performs no permission check.
    /// </summary>
    public string NotEnoughPrivileges => "The launcher cannot write into its folder. Please check its permissions.";

    public string NetworkUnavailable => "No network connection. Please check your connection and try again.";
}
