/// <summary>
/// Ids of rows in strings.json, for Strings.GetString(string). Each value is the same text as its
/// name.
/// </summary>
public static class StringName
{
    public const string f_satlinkLoadingStatusV1 = "f_satlinkLoadingStatusV1";
    public const string f_satlinkLoadingStatusV2 = "f_satlinkLoadingStatusV2";
}
