/// <summary>
/// Languages of the text. The int value indexes every per-language array; ENUM_COUNT is the count.
/// </summary>
public enum LanguageType
{
    English = 0,
    Russian = 1,
    ENUM_COUNT
}
