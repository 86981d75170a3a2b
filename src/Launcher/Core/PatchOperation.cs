namespace Launcher.Core
{
    /// <summary>
    /// What a patch does to one file. The definitions store it as its integer value.
    /// </summary>
    public enum PatchOperation
    {
        Add,
        Update,
        Delete
    }
}
