/*
 * Lazily created singleton that holds global settings and four Save slots, persisted as up to five
 * JSON files in persistent storage. Load reads the main file first and, only if it exists, the
 * side files, handing each per-slot entry to the slot with the same index. Save writes the files
 * back; a fast save writes only the main one. Invalidate and Validate stage replacement data and
 * apply it later.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class SaveManager
{
	bool	priceCut = false;
	/// <summary>
	/// Static and kept as an integer on disk: 59.7 is written as "59" and read back with AsInt.
	/// </summary>
	public static float		averageFps = 60;
	public int	censoring;

	private SaveManager()
	{
		// This is only the default for a fresh install; Load overwrites it from the file.
		if (FeatureSet.CensoringOptionDefaultIsOff())
		{
			censoring = (int) CensoringType.CENSOR_OFF;
		}
		else
		{
			censoring = (int) CensoringType.CENSOR_ON;
		}


		// A new id is generated on every construction and replaced by the stored one when a file
		// is loaded.
		ownerId = Utils.GenerateBase64GUID();
		// Slots are always filled with fresh Save objects, so the loaders can write into them by
		// index without null checks.
		saves = new Save[maxSavesCount];
		for (int i = 0; i < saves.Length; i++)
		{
			saves[i] = new Save();
		}
	}

	public static SaveManager Instance
	{
		get
		{
			// Load runs once, on first access. The constructor is private, so this property is the
			// only way to get an instance.
			if (instance == null)
			{
				instance = new SaveManager();
				instance.Load();
			}
			return (instance);
		}
	}

	public void EnablePriceCut()
	{
		priceCut = true;
	}

	public bool IsPriceCut()
	{
		return priceCut;
	}

	// SFX volume
	public float GetSfxVol()
	{
		return sfxVol;
	}

	// Music volume
	public float GetMusicVol()
	{
		return musicVol;
	}

	// SFX volume
	public void SetSfxVol(float _value)
	{
		sfxVol = _value;
	}

	// Music volume
	public void SetMusicVol(float _value)
	{
		musicVol = _value;
	}

	public void SetWaitingSaveIndex(int _value)
	{
		waitingSaveIndex = _value;
	}

	public int GetWaitingSaveIndex()
	{
		return waitingSaveIndex;
	}

	public void SelectWaitingSave()
	{
		// There is no range check, so the index must be 0 to 3 or GetActiveSave will throw.
		activeSaveIndex = waitingSaveIndex;
	}

	public bool RegisteredInCloud()
	{
		// Empty means not registered. FromJSONObject sets it to empty when the key is absent.
		return userId.Length != 0;
	}

	public Save GetActiveSave()
	{
		return (saves[activeSaveIndex]);
	}

	public int GetActiveSaveIndex()
	{
		return (activeSaveIndex);
	}

	public void SelectSave(int newIndex)
	{
		activeSaveIndex = newIndex;
		return;
	}

	public void MarkAsSignedIn()
	{
		// The sign-in flag lives in PlayerPrefs, outside the JSON files. IsSignedIn checks only
		// that the key exists, so the value 1 is never read.
		PlayerPrefs.SetInt(SIGNED_IN, 1);
		PlayerPrefs.Save();
	}

	public bool IsSignedIn()
	{
		return PlayerPrefs.HasKey(SIGNED_IN);
	}

	public static void DebugEnableCloneFromFirstSave(int _profileToClone)
	{
	}

	public void DebugReloadProfiles()
	{
	}

	void FromJSONObject(App42_SimpleJSON.JSONClass _jsonObj)
	{
		activeSaveIndex = _jsonObj["active"].AsInt;

		textSpeedIndex = _jsonObj["textSpeed"].AsInt;
		censoring = _jsonObj["censoring"].AsInt;
		// Read as an integer, matching how GetSaveDataAsJSONObject writes it.
		averageFps = _jsonObj["averageFps"].AsInt;
		musicVol = _jsonObj["musicVol"].AsFloat;
		sfxVol = _jsonObj["sfxVol"].AsFloat;

		ownerId = _jsonObj["ownerId"];
		// An absent userId leaves the string empty, so RegisteredInCloud stays false.
		if (_jsonObj["userId"] != null)
		{
			userId = _jsonObj["userId"];
		}
		else
		{
			userId = string.Empty;
		}

		App42_SimpleJSON.JArray _saves = _jsonObj["saves"].AsArray;
		// Entries are applied by position. Fewer than four leaves the other slots unchanged, and
		// more than four throws IndexOutOfRangeException.
		for (int saveIndex = 0; saveIndex < _saves.Count; saveIndex++)
		{
			saves[saveIndex].FromJSONObject((App42_SimpleJSON.JSONClass) _saves[saveIndex]);
		}
	}

	/// <summary>
	/// This and the next three loaders follow the same by-index pattern, each for one side file.
	/// </summary>
	void FromJSONObjectHistory(App42_SimpleJSON.JSONClass _jsonObj)
	{
		App42_SimpleJSON.JArray _saves = _jsonObj["saves"].AsArray;
		for (int saveIndex = 0; saveIndex < _saves.Count; saveIndex++)
		{
			saves[saveIndex].FromJSONObjectHistory((App42_SimpleJSON.JSONClass) _saves[saveIndex]);
		}
	}

	void FromJSONObjectHistoryFull(App42_SimpleJSON.JSONClass _jsonObj)
	{
		App42_SimpleJSON.JArray _saves = _jsonObj["saves"].AsArray;
		for (int saveIndex = 0; saveIndex < _saves.Count; saveIndex++)
		{
			saves[saveIndex].FromJSONObjectHistoryFull((App42_SimpleJSON.JSONClass) _saves[saveIndex]);
		}
	}

	void FromJSONObjectDiscoveredNodes(App42_SimpleJSON.JSONClass _jsonObj)
	{
		App42_SimpleJSON.JArray _saves = _jsonObj["saves"].AsArray;
		for (int saveIndex = 0; saveIndex < _saves.Count; saveIndex++)
		{
			saves[saveIndex].FromJSONObjectDiscoveredNodes((App42_SimpleJSON.JSONClass) _saves[saveIndex]);
		}
	}

	void FromJSONObjectChoices(App42_SimpleJSON.JSONClass _jsonObj)
	{
		App42_SimpleJSON.JArray _saves = _jsonObj["saves"].AsArray;
		for (int saveIndex = 0; saveIndex < _saves.Count; saveIndex++)
		{
			saves[saveIndex].FromJSONObjectChoices((App42_SimpleJSON.JSONClass) _saves[saveIndex]);
		}
	}

	public void Invalidate(App42_SimpleJSON.JSONClass _newSaveData)
	{
		// The data is only stored here; IsValid reports false until Validate applies it.
		newSaveData = _newSaveData;
	}

	public bool IsValid()
	{
		return (newSaveData == null);
	}

	public void Validate()
	{
		if (null != newSaveData)
		{
			// The data is applied before saving so the files match the new state, and only then
			// cleared.
			FromJSONObject(newSaveData);
			Save();
			newSaveData = null;
		}
	}

	public void Load()
	{
		// If the main file is missing, nothing is read, the side files included, and the
		// constructor defaults stay.
		if (IOWrapper.FileExistsPersistent(savesFileName))
		{
			string json = IOWrapper.ReadFilePersistent(savesFileName);
			FromJSONObject((App42_SimpleJSON.JSONClass) App42_SimpleJSON.JSON.Parse(json));

			if (IOWrapper.FileExistsPersistent(historyFileName))
			{
				json = IOWrapper.ReadFilePersistent(historyFileName);
				FromJSONObjectHistory((App42_SimpleJSON.JSONClass) App42_SimpleJSON.JSON.Parse(json));
			}

			// These two files are read only under the same FeatureSet checks that Save uses to
			// decide whether to write them.
			if (FeatureSet.FullHistoryAvailable() && IOWrapper.FileExistsPersistent(historyFullFileName))
			{
				json = IOWrapper.ReadFilePersistent(historyFullFileName);
				FromJSONObjectHistoryFull((App42_SimpleJSON.JSONClass) App42_SimpleJSON.JSON.Parse(json));
			}

			if (FeatureSet.CanSkipDialogue() && IOWrapper.FileExistsPersistent(discoveredNodesFileName))
			{
				json = IOWrapper.ReadFilePersistent(discoveredNodesFileName);
				FromJSONObjectDiscoveredNodes((App42_SimpleJSON.JSONClass) App42_SimpleJSON.JSON.Parse(json));
			}

			if (IOWrapper.FileExistsPersistent(choicesFileName))
			{
				json = IOWrapper.ReadFilePersistent(choicesFileName);
				FromJSONObjectChoices((App42_SimpleJSON.JSONClass) App42_SimpleJSON.JSON.Parse(json));
			}
		}
	}

	public App42_SimpleJSON.JSONClass GetSaveDataAsJSONObjectHistory()
	{
		App42_SimpleJSON.JSONClass savesGlobalJSON = new App42_SimpleJSON.JSONClass();

		// Saves
		savesGlobalJSON["saves"] = new App42_SimpleJSON.JArray();
		for (int i = 0; i < saves.Length; i++)
		{
			// In SimpleJSON an index of -1 appends, so array order matches slot order, which the
			// by-index loaders rely on.
			savesGlobalJSON["saves"][-1] = saves[i].ToJSONObjectHistory();
		}

		return savesGlobalJSON;
	}

	public App42_SimpleJSON.JSONClass GetSaveDataAsJSONObjectHistoryFull()
	{
		App42_SimpleJSON.JSONClass savesGlobalJSON = new App42_SimpleJSON.JSONClass();

		// Saves
		savesGlobalJSON["saves"] = new App42_SimpleJSON.JArray();
		for (int i = 0; i < saves.Length; i++)
		{
			savesGlobalJSON["saves"][-1] = saves[i].ToJSONObjectHistoryFull();
		}

		return savesGlobalJSON;
	}

	public App42_SimpleJSON.JSONClass GetSaveDataAsJSONObjectDiscoveredNodes()
	{
		App42_SimpleJSON.JSONClass savesGlobalJSON = new App42_SimpleJSON.JSONClass();

		// Saves
		savesGlobalJSON["saves"] = new App42_SimpleJSON.JArray();
		for (int i = 0; i < saves.Length; i++)
		{
			savesGlobalJSON["saves"][-1] = saves[i].ToJSONObjectHistoryDiscoveredNodes();
		}

		return savesGlobalJSON;
	}

	public App42_SimpleJSON.JSONClass GetSaveDataAsJSONObjectChoices()
	{
		App42_SimpleJSON.JSONClass savesGlobalJSON = new App42_SimpleJSON.JSONClass();

		// Saves
		savesGlobalJSON["saves"] = new App42_SimpleJSON.JArray();
		for (int i = 0; i < saves.Length; i++)
		{
			savesGlobalJSON["saves"][-1] = saves[i].ToJSONObjectChoices();
		}

		return savesGlobalJSON;
	}

	public App42_SimpleJSON.JSONClass GetSaveDataAsJSONObject()
	{
		App42_SimpleJSON.JSONClass globalSaves = new App42_SimpleJSON.JSONClass();

		// Numbers are stored as strings; FromJSONObject reads them back with AsInt or AsFloat.
		globalSaves["textSpeed"] = textSpeedIndex.ToString();
		globalSaves["censoring"] = censoring.ToString();
		globalSaves["averageFps"] = ((int)averageFps).ToString();
		globalSaves["active"] = activeSaveIndex.ToString();
		globalSaves["ownerId"] = ownerId;
		globalSaves["userId"] = userId;
		// Written in the invariant culture, so the value reads the same after the device locale changes.
		globalSaves["musicVol"] = musicVol.ToString(System.Globalization.CultureInfo.InvariantCulture);
		globalSaves["sfxVol"] = sfxVol.ToString(System.Globalization.CultureInfo.InvariantCulture);
        

		globalSaves["saves"] = new App42_SimpleJSON.JArray();
		for (int i = 0; i < saves.Length; i++)
		{
			globalSaves["saves"][-1] = saves[i].ToJSONObject();
		}

        return globalSaves;
	}

	public void Save(bool _fastSave = false)
	{
		// The notification timing data is saved along with every save, including fast saves.
		if (FeatureSet.NotificationsAvailable())
		{
			NotificationsOptimalTime.Instance.Save();
		}

		IOWrapper.WriteFilePersistent(GetSaveDataAsJSONObject().ToString(), savesFileName);

		// A fast save stops after the main file, so history, choices, discovered nodes and full
		// history stay as last written.
		if (!_fastSave)
		{
			IOWrapper.WriteFilePersistent(GetSaveDataAsJSONObjectHistory().ToString(), historyFileName);
			IOWrapper.WriteFilePersistent(GetSaveDataAsJSONObjectChoices().ToString(), choicesFileName);

			if (FeatureSet.CanSkipDialogue())
			{
				IOWrapper.WriteFilePersistent(GetSaveDataAsJSONObjectDiscoveredNodes().ToString(), discoveredNodesFileName);
			}

			if (FeatureSet.FullHistoryAvailable())
			{
				IOWrapper.WriteFilePersistent(GetSaveDataAsJSONObjectHistoryFull().ToString(), historyFullFileName);
			}
		}
	}

	float musicVol = 0.9f;
	private float sfxVol = 0.7f;

	int waitingSaveIndex;
	int activeSaveIndex;

	App42_SimpleJSON.JSONClass newSaveData;

	static SaveManager instance;
	/// <summary>
	/// This sets the fixed slot count. The JSON arrays written by Save always have exactly this
	/// length.
	/// </summary>
	const int maxSavesCount = 4;
	const string SIGNED_IN = "signedIn";
	const string savesFileName = "zarya1_saves.json";
	const string historyFileName = "zarya1_history.json";
	const string historyFullFileName = "zarya1_historyfull.json";
	const string discoveredNodesFileName = "zarya1_discoverednodes.json";
	const string choicesFileName = "zarya1_choices.json";
	Save[] saves;

	/// <summary>
	/// Static, so it is shared across instances, but it is still written and read through the main
	/// save file.
	/// </summary>
	public static int textSpeedIndex;

	public string ownerId = string.Empty;
	public string userId = string.Empty;


}
