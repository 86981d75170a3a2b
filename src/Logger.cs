/*
 * Appends timestamped lines to a log file whose directory is created and stream opened in the
 * constructor, with one writer shared by every call. Each level method passes its text through
 * FormatMessage: in debug mode the line carries the level and the caller's file name, member and
 * line number, otherwise only the UTC time and the text.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

public class Logger : ILogger, IDisposable
{
    private bool _isDebug = false;

    private StreamWriter _writer = null;
    private IFileSystem _fileSystem = null;

    public Logger(IFileSystem fileSystem, string logfilePath, bool isDebug)
    {
        _isDebug = isDebug;
        _fileSystem = fileSystem;

        var logFile = new FilePath(_fileSystem.GetDirectoryPath(FilePath.Create(logfilePath)).FullPath, logfilePath);
        // The directory is created before the file stream is requested.
        _fileSystem.CreateDirectory(FilePath.Create(logFile.BasePath));

        // Append keeps earlier entries, and ReadWrite sharing lets other handles open the same
        // file while this logger holds it.
        _writer = new StreamWriter(_fileSystem.GetFileStream(logFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
        // Each WriteLine reaches the stream at once instead of waiting in the writer's buffer.
        _writer.AutoFlush = true;
    }

    private string FormatMessage(string message, string level, string filePath, long lineNumber, string memberName)
    {
        if (_isDebug)
        {
            var fileName = Path.GetFileName(filePath);
            message = string.Format("[{0}] [{1}] [{2}::{3}@{4}] {5}",
                DateTime.UtcNow,
                level,
                fileName,
                memberName,
                lineNumber,
                message
            );
        }
        else
        {
            message = string.Format("[{0}] {1}",
                DateTime.UtcNow,
                message
            );
        }

        return message;
    }

    /// <summary>
    /// The caller attributes fill in the file, line and member of the call site; they show in the
    /// output only in debug mode.
    /// </summary>
    public void Debug(string message, [CallerFilePath] string filePath = "", [CallerLineNumber] long lineNumber = 0L, [CallerMemberName] string memberName = "")
    {
        if (!_isDebug)
        {
            return;
        }

        _writer.WriteLine(FormatMessage(message, "DBG", filePath, lineNumber, memberName));
    }

    public void Info(string message, [CallerFilePath] string filePath = "", [CallerLineNumber] long lineNumber = 0L, [CallerMemberName] string memberName = "")
    {
        _writer.WriteLine(FormatMessage(message, "INF", filePath, lineNumber, memberName));
    }

    public void Warning(string message, [CallerFilePath] string filePath = "", [CallerLineNumber] long lineNumber = 0L, [CallerMemberName] string memberName = "")
    {
        _writer.WriteLine(FormatMessage(message, "WRN", filePath, lineNumber, memberName));
    }

    public void Error(Exception exception, string message, [CallerFilePath] string filePath = "", [CallerLineNumber] long lineNumber = 0L, [CallerMemberName] string memberName = "")
    {
        _writer.WriteLine(FormatMessage(message, "ERR", filePath, lineNumber, memberName));

        // With a null exception only the formatted line is written; otherwise its message and
        // stack trace follow as unprefixed lines.
        if (exception != null)
        {
            _writer.WriteLine(exception.Message);
            _writer.WriteLine(exception.StackTrace);
        }
    }

    public void Dispose()
    {
        _writer?.Flush();
        _writer?.Dispose();
    }
}
