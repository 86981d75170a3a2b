using System;
using System.Runtime.CompilerServices;
using Launcher.Core;

/// <summary>
/// Log lines by level; the caller's file, line and member are filled in by the compiler.
/// </summary>
public interface ILogger
{
    void Debug(string message, [CallerFilePath] string filePath = "", [CallerLineNumber] long lineNumber = 0L, [CallerMemberName] string memberName = "");
    void Info(string message, [CallerFilePath] string filePath = "", [CallerLineNumber] long lineNumber = 0L, [CallerMemberName] string memberName = "");
    void Warning(string message, [CallerFilePath] string filePath = "", [CallerLineNumber] long lineNumber = 0L, [CallerMemberName] string memberName = "");
    void Error(Exception exception, string message, [CallerFilePath] string filePath = "", [CallerLineNumber] long lineNumber = 0L, [CallerMemberName] string memberName = "");
}

/// <summary>
/// Fills a model from JSON text.
/// </summary>
public interface ISerializer
{
    void DeserializeOn<T>(T instance, string json) where T : IJsonSerializable;
}

/// <summary>
/// Parses the text and hands the node to the model's <see cref="IJsonSerializable.FromJsonNode"/>.
/// </summary>
public class JsonSerializer : ISerializer
{
    public void DeserializeOn<T>(T instance, string json) where T : IJsonSerializable
    {
        instance.FromJsonNode(JSONNode.Parse(json));
    }
}

/// <summary>
/// What the downloader works with: the file system, the log and the serializer.
/// </summary>
public interface IContext
{
    IFileSystem FileSystem { get; }
    ILogger Logger { get; }
    ISerializer Serializer { get; }
}
