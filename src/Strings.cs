/*
 * Loads strings.json on first access and keeps, for each language, a list of strings in file
 * order, with a list of their ids at the same positions. Lookups by index or by id read the
 * current language's list and return "string_not_found" when the index is out of range or the id
 * is unknown.
 */
using System.Collections.Generic;
using App42_SimpleJSON;
using UnityEngine;

public class Strings
{
	private static Strings instance;
	private List<string> [] strings;
	private List<string> stringsIds;

	public Strings()
	{

	}

	public static Strings Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new Strings();
				instance.Init();
			}

			return instance;
		}
	}

	private void Init()
	{
        // Sized by the language count but filled up to ENUM_COUNT, so the two must agree.
        strings = new List<string>[Language.Instance.GetLanguageCount()];
        stringsIds = new List<string>();

        JObject datas = JObject.Parse(IOWrapper.ReadFileStreaming("strings.json"));

        for (int i = 0; i < (int)LanguageType.ENUM_COUNT; i++)
        {
            strings[i] = new List<string>();
        }

        string stringsTag = "strings";
		for (int i = 0; i < datas[stringsTag].Count; i++)
        {
            for (LanguageType j = LanguageType.English; j < LanguageType.ENUM_COUNT; j++)
            {
                // Each entry holds one field per language name plus an id; every entry adds to
                // every language's list, which keeps indices aligned across languages.
                strings[(int)j].Add((string)datas[stringsTag][i][Language.Instance.LanguageTypeToString(j)]);
            }

            stringsIds.Add((string)datas[stringsTag][i]["id"]);	
		}
	}

	public string GetString(int index)
    {
		if(index >= 0 && index < strings[Language.Instance.GetLanguage()].Count)
        {
            return strings[Language.Instance.GetLanguage()][index];
		}

		return "string_not_found";
	}

	public string GetString(string id)
    {
		// IndexOf finds the first matching id, or gives -1 for an unknown id, which the range
		// check below turns into string_not_found.
		int index = stringsIds.IndexOf(id);
		
		if(index >= 0 && index < strings[Language.Instance.GetLanguage ()].Count)
        {
            return strings[Language.Instance.GetLanguage()][index];
		}

		return "string_not_found";
	}
}
