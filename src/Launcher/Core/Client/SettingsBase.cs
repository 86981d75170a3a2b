namespace Launcher.Core.Client
{
    /// <summary>
    /// Base of the settings objects that are saved to and loaded from a settings node.
    /// </summary>
    public class SettingsBase
    {
    }
}
