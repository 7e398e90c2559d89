/*
 * Holds file-dialog filter strings for RAW files. Each string pairs descriptions and patterns
 * separated by '|' and ends with an all-files option.
 */
namespace WelmeTia.Utilities;

public static class GlobalConstants
{
    #region file extensions
    public const string RawFileExtension = "*.RAW";
    public const string RawFileFilter2600 = $"2600 RAW files ({RawFileExtension})|{RawFileExtension}|All files (*.*)|*.*";
    public const string RawFileFilter2700 = $"2700 RAW files ({RawFileExtension})|{RawFileExtension}|All files (*.*)|*.*";
    public const string RawFileFilter26002700 = $"2600/2700 RAW files ({RawFileExtension})|{RawFileExtension}|All files (*.*)|*.*";
    #endregion
}
