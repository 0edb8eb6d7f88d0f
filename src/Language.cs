using UnityEngine;

/// <summary>
/// The language the player picked, kept in PlayerPrefs. Its int value indexes every
/// per-language array; English until the player changes it in the settings.
/// </summary>
public class Language
{
    private const string PREFS_KEY = "language";

    private static Language instance;
    private LanguageType languageType = LanguageType.English;

    public static Language Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Language();
                instance.Init();
            }

            return instance;
        }
    }

    private void Init()
    {
        // A stored value out of range, from an older build for example, is ignored.
        if (PlayerPrefs.HasKey(PREFS_KEY))
        {
            int stored = PlayerPrefs.GetInt(PREFS_KEY);
            if (stored >= 0 && stored < GetLanguageCount())
            {
                languageType = (LanguageType)stored;
            }
        }
    }

    public int GetLanguage()
    {
        return (int)languageType;
    }

    public int GetLanguageCount()
    {
        return (int)LanguageType.ENUM_COUNT;
    }

    public LanguageType GetLanguageType()
    {
        return languageType;
    }

    /// <summary>
    /// The language's name, for example "English". It is the column key in strings.json, the
    /// suffix of the story files ("Paid/storyEnglish.json") and the tag of localized file names.
    /// </summary>
    public string LanguageTypeToString(LanguageType _languageType)
    {
        return _languageType.ToString();
    }

    /// <summary>
    /// A file name is localized when it holds a language tag, "_" and a language name, for example
    /// "title_English@HD".
    /// </summary>
    public bool Localizable(string _fileName)
    {
        return (GetTag(_fileName) != null);
    }

    /// <summary>
    /// Swaps the name's language tag for the current language's: "title_English" becomes
    /// "title_Russian" in Russian. A name with no tag is returned unchanged.
    /// </summary>
    public string LocalizeFileName(string _fileName)
    {
        string tag = GetTag(_fileName);
        if (tag == null)
        {
            return _fileName;
        }

        return _fileName.Replace(tag, "_" + LanguageTypeToString(languageType));
    }

    /// <summary>
    /// Moves to the next language, wrapping round, and stores it.
    /// </summary>
    public void NextLanguage()
    {
        languageType = (LanguageType)((GetLanguage() + 1) % GetLanguageCount());

        PlayerPrefs.SetInt(PREFS_KEY, GetLanguage());
        PlayerPrefs.Save();
    }

    private string GetTag(string _fileName)
    {
        if (_fileName == null)
        {
            return null;
        }

        for (LanguageType i = LanguageType.English; i < LanguageType.ENUM_COUNT; i++)
        {
            string tag = "_" + LanguageTypeToString(i);
            if (_fileName.Contains(tag))
            {
                return tag;
            }
        }

        return null;
    }
}
