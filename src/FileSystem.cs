/*
 * Represents paths as FilePath values and carries out file operations on the local disk behind
 * IFileSystem, the interface through which the downloader creates folders, checks files and opens
 * streams. Every FileSystem method reads only FullPath, so BasePath is only carried along for
 * callers that read it.
 */
using System.IO;

/// <summary>
/// A path together with the folder it lies in.
/// </summary>
public class FilePath
{
    public FilePath(string basePath, string path)
    {
        BasePath = basePath;
        FullPath = path;
    }

    public string BasePath { get; }

    public string FullPath { get; }

    public static FilePath Create(string path)
    {
        // Path.GetDirectoryName gives the folder, so Create("a/b/c.txt") has BasePath "a/b"; for a
        // root path the folder is null.
        return new FilePath(Path.GetDirectoryName(path), path);
    }

    public static explicit operator FilePath(string path)
    {
        return Create(path);
    }
}

/// <summary>
/// The file operations the logger and the downloader use.
/// </summary>
public interface IFileSystem
{
    FilePath CombinePath(string path1, string path2);
    string GetFileName(FilePath path);
    FilePath GetDirectoryPath(FilePath path);
    void CreateDirectory(FilePath path);
    bool FileExists(FilePath path);
    void DeleteFile(FilePath path);
    Stream CreateFile(FilePath path);
    Stream GetFileStream(FilePath path, FileMode mode, FileAccess access, FileShare share);
}

/// <summary>
/// <see cref="IFileSystem"/> on the local disk.
/// </summary>
public class FileSystem : IFileSystem
{
    public FilePath CombinePath(string path1, string path2)
    {
        // Unlike Create, BasePath is path1 itself, so CombinePath("a", "b/c.txt") gives BasePath
        // "a" while FullPath joins both parts.
        return new FilePath(path1, Path.Combine(path1, path2));
    }

    public string GetFileName(FilePath path)
    {
        return Path.GetFileName(path.FullPath);
    }

    public FilePath GetDirectoryPath(FilePath path)
    {
        // GetFullPath first resolves a relative path against the process's current folder, so the
        // folder returned is absolute.
        return FilePath.Create(Path.GetDirectoryName(Path.GetFullPath(path.FullPath)));
    }

    public void CreateDirectory(FilePath path)
    {
        Directory.CreateDirectory(path.FullPath);
    }

    public bool FileExists(FilePath path)
    {
        return File.Exists(path.FullPath);
    }

    public void DeleteFile(FilePath path)
    {
        File.Delete(path.FullPath);
    }

    public Stream CreateFile(FilePath path)
    {
        return File.Create(path.FullPath);
    }

    public Stream GetFileStream(FilePath path, FileMode mode, FileAccess access, FileShare share)
    {
        return new FileStream(path.FullPath, mode, access, share);
    }
}
