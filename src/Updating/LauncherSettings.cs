using System.IO;

namespace Launcher.Core
{
    /// <summary>
    /// The settings of one updater run, from the scene's LauncherData and the override file. Each
    /// path the updaters use comes from one method here.
    /// </summary>
    public class LauncherSettings
    {
        public string RemoteUrl { get; set; }

        public string LauncherName { get; set; }

        public string UpdaterName { get; set; }

        public bool SafeMode { get; set; }

        public bool AutoStart { get; set; }

        public string RootPath { get; set; }

        public bool DebugMode { get; set; }

        public bool PatcherUpdaterSafeMode { get; set; }

        /// <summary>
        /// The folder the launcher runs from: the root, where its executable and files are.
        /// </summary>
        public string GetLauncherPath()
        {
            return RootPath;
        }

        public string GetLogsDirectoryPath()
        {
            return Path.Combine(RootPath, "Logs");
        }

        public string GetLogFilePath()
        {
            return Path.Combine(GetLogsDirectoryPath(), "launcher.log");
        }

        public string GetSettingsOverridePath()
        {
            return Path.Combine(RootPath, "settings_override.json");
        }

        /// <summary>
        /// The remote folder of the launcher's files, with the updater definition beside them.
        /// </summary>
        public string GetRemoteUpdaterUrl()
        {
            return RemoteUrl.TrimEnd('/') + "/updater/";
        }

        public string GetRemoteUpdaterDefinitionUrl()
        {
            return GetRemoteUpdaterUrl() + "updater.json";
        }

        public string GetRemoteUpdaterFileUrl(string relativePath)
        {
            return GetRemoteUpdaterUrl() + relativePath.Replace('\\', '/');
        }

        /// <summary>
        /// The safe-mode definition, beside the updater definition; its archive lies beside it too.
        /// </summary>
        public string GetRemoteUpdaterSafeModeIndexUrl()
        {
            return GetRemoteUpdaterUrl() + "safemode.json";
        }

        public string GetRemoteUpdaterSafeModeArchiveUrl(string archiveName)
        {
            return GetRemoteUpdaterUrl() + archiveName;
        }

        /// <summary>
        /// Where the safe-mode archive is downloaded before it is unpacked into the root.
        /// </summary>
        public string GetUpdaterSafeModeTempPath()
        {
            return Path.Combine(RootPath, "UpdaterSafeMode");
        }

        /// <summary>
        /// The remote builds index; each build's definition lies in a folder named by its version,
        /// with the build's files beside it.
        /// </summary>
        public string GetRemoteBuildsIndexUrl()
        {
            return RemoteUrl.TrimEnd('/') + "/builds/index.json";
        }

        public string GetRemoteBuildDefinitionUrl(IVersion version)
        {
            return RemoteUrl.TrimEnd('/') + "/builds/" + version + "/definition.json";
        }

        /// <summary>
        /// The folder of the game's files, checked against the current build's definition.
        /// </summary>
        public string GetGamePath()
        {
            return Path.Combine(RootPath, "Game");
        }

        /// <summary>
        /// The file that holds the version of the installed game build, as text ("1.0").
        /// </summary>
        public string GetVersionFilePath()
        {
            return Path.Combine(RootPath, "version.txt");
        }
    }
}
