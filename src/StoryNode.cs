/*
 * Holds one story node's data as a serializable object: per-language texts, conditions and flags,
 * and up to five child nodes in siblings that Story searches by id. The constructor fills defaults
 * and sizes each per-language array by Language.Instance.GetLanguageCount(), so Language must be
 * usable before any node is built. The list fields stay null until their Init or Add method runs.
 * The static converters turn raw text into enum values and back, logging unknown input and
 * returning a fallback value.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class StoryNode
{
    /// <summary>
    /// Fixed length of siblings, siblingsFlags and each inner choiceText array; slots at or beyond
    /// siblingsCount stay null.
    /// </summary>
    private const int maxSiblingsCount = 5;
    public static int maxNodeCount = 8192;

    /// <summary>
    /// These lists are created lazily by the Init and Add methods below, so readers must allow for
    /// null.
    /// </summary>
    public List<int> sampleList;
    public List<string> rewindFlags;
    public List<string> flags;
    public List<string> ifCondition;
    public List<string> notIfCondition;

    public StoryNode parent;
    
    /// <summary>
    /// Count of filled slots in siblings; Story's lookup only checks indices below it.
    /// </summary>
    public int siblingsCount;
    public StoryNode[] siblings;
    public int[] siblingsFlags;

    public bool isJunctionWithDifferentEncryptionKeys;
    public bool notEncrypted;

    public static int allNodeCount;
    public int nodeIndex;
    public string id;
    public StoryNodeType type;
    public Boomlagoon.JSON.JSONObject[] stitch;
    public int trackId;
    public int moodTrackId;
    /// <summary>
    /// StoryStep passes this key to StoryTree.Instance.DecryptText for npcText and choiceText
    /// unless notEncrypted is true, in which case null is passed.
    /// </summary>
    public string key;
    public string siblingKey;
    /// <summary>
    /// Each of these arrays has one entry per language, read by the index from
    /// Language.Instance.GetLanguage().
    /// </summary>
    public string[] npcText;
    public string[] npcName;
    public NpcType npcType;

    public bool choiceAvailable;
    public int choiceCount;
    /// <summary>
    /// First index is the language, second the choice slot.
    /// </summary>
    public string[][] choiceText;

    public TimerType timerType;
    public GameStatusType gameStatusType;
    public string[] timerNotice;
    public string[] timerOption;
    public bool timerLengthUnknown;

    public BioType bioType;
    public int debriefingMessage;
    public int delayAmount;

    public SampleType sampleType;
    public int sampleId;
    
    public int baseRegion;
    public int[] alive = new int[3] {1, 1, 1};
    public bool secretEnabled;
    public int siblingSecretTrigger;
    public NpcType secretNpcType;
    public bool isFreeRewind;
    public int rewindIndex;
    public string[] rewindText;
    public string[] alarmText;

    public StoryNode()
    {
        parent = null;
        siblingsCount = 0;
        siblings = new StoryNode[maxSiblingsCount];
        siblingsFlags = new int[maxSiblingsCount];

        for (int siblingIndex = 0; siblingIndex < siblings.Length; siblingIndex++)
        {
            siblings[siblingIndex] = null;
            siblingsFlags[siblingIndex] = 0;
        }

        isJunctionWithDifferentEncryptionKeys = false;
        notEncrypted = false;
        nodeIndex = 0;
        type = StoryNodeType.Undefined;
        // Per-language arrays start with null entries, so a language whose text was never filled
        // reads as null.
        stitch = new Boomlagoon.JSON.JSONObject[Language.Instance.GetLanguageCount()];
        trackId = 0;
        moodTrackId = -1;
        key = string.Empty;
        siblingKey = string.Empty;
        npcText = new string[Language.Instance.GetLanguageCount()];
        npcName = new string[Language.Instance.GetLanguageCount()];
        choiceCount = 0;
        choiceText = new string[Language.Instance.GetLanguageCount()][];
        // Inner choice arrays are created for language indices 0 and 1, each with maxSiblingsCount
        // slots.
        for (int languageIndex = 0; languageIndex < 2; languageIndex++)
            choiceText[languageIndex] = new string[maxSiblingsCount];
        npcType = NpcType.System;
        choiceAvailable = false;
        timerType = TimerType.NA;
        gameStatusType = GameStatusType.NA;
        timerNotice = new string[Language.Instance.GetLanguageCount()];
        timerOption = new string[Language.Instance.GetLanguageCount()];
        bioType = BioType.NA;
        timerLengthUnknown = false;
        debriefingMessage = 0;
        delayAmount = 1;
        sampleType = SampleType.Image;
        sampleId = 0;
        baseRegion = 0;
        alive = new int[3] {1, 1, 1};
        secretEnabled = false;
        siblingSecretTrigger = -1;
        secretNpcType = NpcType.Bones;
        rewindIndex = 0;
        rewindText = new string[Language.Instance.GetLanguageCount()];
        isFreeRewind = false;
        alarmText = new string[Language.Instance.GetLanguageCount()];
    }

    /// <summary>
    /// Creates the list only if absent, so existing samples are kept; the size is only an initial
    /// capacity.
    /// </summary>
    public void InitSampleList(int _cachedSize = 1)
    {
        if (sampleList == null)
            sampleList = new List<int>(_cachedSize);
    }

    /// <summary>
    /// Null input is ignored; items are appended after existing ones, duplicates kept, and the
    /// input's count is the capacity only when the list is created.
    /// </summary>
    public void AddSamples(List<int> _sampleList)
    {
        if (_sampleList == null)
            return;

        InitSampleList(_sampleList.Count);

        for (int sampleIndex = 0; sampleIndex < _sampleList.Count; sampleIndex++)
            sampleList.Add(_sampleList[sampleIndex]);
    }

    /// <summary>
    /// Works like InitSampleList and AddSamples, for rewindFlags.
    /// </summary>
    public void InitRewindFlags(int _cachedSize = 1)
    {
        if (rewindFlags == null)
            rewindFlags = new List<string>(_cachedSize);
    }

    public void AddRewindFlags(List<string> _flags)
    {
        if (_flags == null)
            return;

        InitRewindFlags(_flags.Count);

        for (int flagIndex = 0; flagIndex < _flags.Count; flagIndex++)
            rewindFlags.Add(_flags[flagIndex]);
    }

    /// <summary>
    /// These three create a list of capacity 1 only when it is null, keeping any existing entries.
    /// </summary>
    public void InitFlags()
    {
        if (flags == null)
            flags = new List<string>(1);
    }

    public void InitIfCondition()
    {
        if (ifCondition == null)
            ifCondition = new List<string>(1);
    }

    public void InitNotIfCondition()
    {
        if (notIfCondition == null)
            notIfCondition = new List<string>(1);
    }

    /// <summary>
    /// Inverse of StringToTimerType for the six known values; any other value is logged and written
    /// as xs.
    /// </summary>
    public static string TimerTypeToString (TimerType _timerType)
    {
        switch (_timerType)
        {
            case TimerType.XS:
                return "xs";

            case TimerType.S:
                return "s";

            case TimerType.M:
                return "m";

            case TimerType.L:
                return "l";

            case TimerType.XL:
                return "xl";

            case TimerType.XXL:
                return "xxl";

            default:
                Utils.LogRed ("Unknown timer type.", true);
                return "xs";
        }
    }

    /// <summary>
    /// Needs an exact match after lowercasing, so "XL" gives TimerType.XL but "xlarge" is logged
    /// and becomes XXL, a fallback different from TimerTypeToString's xs.
    /// </summary>
    public static TimerType StringToTimerType(string _rawData)
    {
        string rawDataInLowercase = _rawData.ToLower();

        if (rawDataInLowercase.Equals("xs")) return TimerType.XS;
        if (rawDataInLowercase.Equals("s")) return TimerType.S;
        if (rawDataInLowercase.Equals("m")) return TimerType.M;
        if (rawDataInLowercase.Equals("l")) return TimerType.L;
        if (rawDataInLowercase.Equals("xl")) return TimerType.XL;
        if (rawDataInLowercase.Equals("xxl")) return TimerType.XXL;

        Utils.LogRed ("Unknown timer type.", true);
        return TimerType.XXL;
    }

    /// <summary>
    /// Substring tests in the order image, video, sound, so "video_image" yields Image; text with
    /// none of them is logged and yields Image.
    /// </summary>
    public static SampleType StringToSampleType(string _rawData)
    {
        string rawDataInLowercase = _rawData.ToLower();
        if (rawDataInLowercase.Contains("image")) return SampleType.Image;
        if (rawDataInLowercase.Contains("video")) return SampleType.Video;
        if (rawDataInLowercase.Contains("sound")) return SampleType.Sound;

        Utils.LogRed ("Unknown sample type.", true);
        return SampleType.Image;
    }

    /// <summary>
    /// Death is the only result; input without "death" is also logged.
    /// </summary>
    public static BioType StringToBioType(string _rawData)
    {
        string rawDataInLowercase = _rawData.ToLower();
        if (rawDataInLowercase.Contains("death")) return BioType.Death;

        Utils.LogRed ("Unknown bio type.", true);
        return BioType.Death;
    }

    public static string BioTypeToString(BioType _bioType)
    {
        switch (_bioType)
        {
            case BioType.Death:
                return "death";

            default:
                Utils.LogRed ("Unknown bio type.", true);
                return "death";
        }
    }

    /// <summary>
    /// Only the first nine lowercased characters are tested, so "the sample" is cut to "the sampl"
    /// and yields System rather than SystemLeft; keywords are tried in order, each with Cyrillic
    /// alternatives.
    /// </summary>
    public static NpcType StringToNpcType (string _rawData)
    {
        // Strip string
        string rawDataInLowercase = _rawData.ToLower();
        if (rawDataInLowercase.Length > 9)
            rawDataInLowercase = rawDataInLowercase.Substring(0, 9);
        if (rawDataInLowercase.Contains("bones") || rawDataInLowercase.Contains("хирург")) return NpcType.Bones;
        if (rawDataInLowercase.Contains("savvy") || rawDataInLowercase.Contains("башка")) return NpcType.Savvy;
        if (rawDataInLowercase.Contains("sarge") || rawDataInLowercase.Contains("cержант"))  return NpcType.Sarge;
        if (rawDataInLowercase.Contains("chase") || rawDataInLowercase.Contains("следак"))  return NpcType.Chase;
        if (rawDataInLowercase.Contains("unknown") || rawDataInLowercase.Contains("неизвест") || rawDataInLowercase.Contains("corrupte") || rawDataInLowercase.Contains("поврежде") || rawDataInLowercase.Contains("неразбор"))  return NpcType.Unknown;
        if (rawDataInLowercase.Contains("sample"))  return NpcType.SystemLeft;
        // Tested on the original input, so only an empty string reaches Unknown here; other
        // unmatched text becomes System without a log.
        if (_rawData.Length == 0) return NpcType.Unknown;

        return NpcType.System;
    }

    /// <summary>
    /// Substring tests in a fixed order: "freerewind" is tried before "rewind" so it can reach
    /// MetaFreeRewind, and any text containing "timer" becomes MetaTimer; unmatched text is logged
    /// and returns Undefined.
    /// </summary>
    public static StoryNodeType StringToStoryNodeType(string _rawData)
    {
        string rawDataInLowercase = _rawData.ToLower();

        if (rawDataInLowercase.Contains("timer")) return StoryNodeType.MetaTimer;
        if (rawDataInLowercase.Contains("showdescent")) return StoryNodeType.MetaShowDescent;
        if (rawDataInLowercase.Contains("corrupted") || rawDataInLowercase.Contains("повреждено") || rawDataInLowercase.Contains("неразборчиво")) return StoryNodeType.MetaCorrupted;
        if (rawDataInLowercase.Contains("showbase")) return StoryNodeType.MetaShowBase;
        if (rawDataInLowercase.Contains("sample")) return StoryNodeType.MetaSample;
        if (rawDataInLowercase.Contains("delay")) return StoryNodeType.MetaDelay;
        if (rawDataInLowercase.Contains("playtrack")) return StoryNodeType.MetaPlayTrack;
        if (rawDataInLowercase.Contains("moodtrack")) return StoryNodeType.MetaMoodTrack;
        if (rawDataInLowercase.Contains("gameover")) return StoryNodeType.MetaGameOver;
        if (rawDataInLowercase.Contains("gamewin")) return StoryNodeType.MetaGameWin;
        if (rawDataInLowercase.Contains("secretstart")) return StoryNodeType.MetaSecretStart;
        if (rawDataInLowercase.Contains("secretend")) return StoryNodeType.MetaSecretEnd;
        if (rawDataInLowercase.Contains("freerewind")) return StoryNodeType.MetaFreeRewind;
        if (rawDataInLowercase.Contains("rewind")) return StoryNodeType.MetaRewind;
        if (rawDataInLowercase.Contains("alarm")) return StoryNodeType.MetaAlarm;
        if (rawDataInLowercase.Contains("bio")) return StoryNodeType.MetaBio;

        Utils.LogRed ("Unknown story node type:" + _rawData, true);
        return StoryNodeType.Undefined;
    }
}
