namespace Launcher.Core
{
    /// <summary>
    /// Base of the package definitions the launcher downloads (<see cref="PatchDefinition"/>).
    /// </summary>
    public class LauncherPackage
    {
    }
}
