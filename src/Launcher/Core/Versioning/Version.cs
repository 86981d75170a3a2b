using System;
using System.Linq;

namespace Launcher.Core.Versioning
{
    /// <summary>
    /// A version made of dot-separated numbers, such as "1.2.3". It is written back by ToString in
    /// the same form, and two versions are equal when their parts are equal.
    /// </summary>
    [Serializable]
    public class Version : IVersion
    {
        private readonly int[] _parts;

        /// <summary>
        /// Parses the text; throws FormatException when a part is not a non-negative number.
        /// </summary>
        public Version(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            _parts = value.Trim().Split('.').Select(ParsePart).ToArray();
        }

        private static int ParsePart(string part)
        {
            int number;
            if (!int.TryParse(part, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out number))
            {
                throw new FormatException("Invalid version part: \"" + part + "\"");
            }

            return number;
        }

        public override string ToString()
        {
            return string.Join(".", _parts);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Version;
            return other != null && _parts.SequenceEqual(other._parts);
        }

        public override int GetHashCode()
        {
            return _parts.Aggregate(17, (hash, part) => hash * 31 + part);
        }
    }
}
