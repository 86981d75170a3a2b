/*
 * Checks the file logger by writing through one or two Logger instances into a temporary folder,
 * disposing them, and then reading the log file back as plain text to check each line's stamp,
 * prefix, message and order.
 */
using Xunit;

namespace Launcher.Tests
{
    public class LoggerTests
    {
        /// <summary>
        /// Reads the stamp as the text between the bracket at index 0 and the first closing
        /// bracket; the parsed value has no zone, so the range check against UtcNow is what shows
        /// it was written in UTC.
        /// </summary>
        private static DateTime Stamp(string line) => DateTime.Parse(line.Substring(1, line.IndexOf(']') - 1));

        [Fact]
        public void AppendsUtcStampedLinesInNewFolder()
        {
            using (var temp = new TempFolder())
            {
                var path = temp.Combine("logs", "sub", "launcher.log");
                using (var logger = new Logger(new FileSystem(), path, false))
                {
                    logger.Info("one");
                    logger.Debug("hidden");
                    logger.Warning("two");
                }
                // A second logger on the same path must append, because the expected lines still
                // hold "one" and "two" from the first instance.
                using (var logger = new Logger(new FileSystem(), path, false))
                {
                    logger.Info("three");
                }

                var lines = File.ReadAllLines(path);
                Assert.Equal(new[] { "one", "two", "three" }, lines.Select(l => l.Substring(l.IndexOf("] ") + 2)));
                Assert.All(lines, l => Assert.InRange(Stamp(l), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1)));
            }
        }

        [Fact]
        public void DebugModeAddsLevelAndCallerAndErrorAddsException()
        {
            using (var temp = new TempFolder())
            {
                var path = temp.Combine("debug.log");
                Exception error;
                try
                {
                    throw new InvalidOperationException("broken");
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                using (var logger = new Logger(new FileSystem(), path, true))
                {
                    logger.Debug("shown");
                    logger.Error(error, "failed");
                }

                var lines = File.ReadAllLines(path);
                // The number after @ is the line of the logging call in this file, so adding or
                // removing lines above the two calls changes both expected strings.
                Assert.EndsWith("] [DBG] [LoggerTests.cs::DebugModeAddsLevelAndCallerAndErrorAddsException@50] shown", lines[0]);
                Assert.EndsWith("] [ERR] [LoggerTests.cs::DebugModeAddsLevelAndCallerAndErrorAddsException@51] failed", lines[1]);
                Assert.Equal("broken", lines[2]);
                Assert.Contains("LoggerTests.DebugModeAddsLevelAndCallerAndErrorAddsException", lines[3]);
            }
        }
    }
}
