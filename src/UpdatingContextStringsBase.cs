/// <summary>
/// Base of UpdatingContextStrings; it adds nothing yet.
/// </summary>
internal abstract class UpdatingContextStringsBase
{
}
