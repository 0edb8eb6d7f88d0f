/*
 * Pairs a node with a step type and its own timer, and reads that node's per-language texts for
 * display. Lookups index the node's arrays by Language.Instance.GetLanguage(), and encrypted texts
 * go through StoryTree.Instance.DecryptText with the node's key unless notEncrypted is set. NPC
 * text can be censored and its bracketed markers grayed with rich-text color tags, depending on a
 * parameter and a SaveManager setting.
 */
using UnityEngine;

public class StoryStep
{
    /// <summary>
    /// Russian words replaced when censoring is on; each appears in lowercase, capitalized and
    /// uppercase forms because string.Replace matches case exactly.
    /// </summary>
    private readonly string[] censoredWordsRu = {"поебень", "хрень", "обоссать", "дерьмо", "наебнись", "переебало", "херне", "нахер", "охренительно", "хрена", "нахрен", "блядь", "херня", "сука", 
                                                 "сраные", "сраный", "ублюдки", "ублюдок", "срань господня", "охренеть", "ебенях", "нахер", "хуям", "усеру", "херню", "хрени", "проебусь", "блядский", "ублюдок", "ублюдка",
                                                 "Поебень", "Хрень", "Обоссать", "Дерьмо", "Наебнись", "Переебало", "Херне", "Нахер", "Охренительно", "Хрена", "Нахрен", "Блядь", "Херня", "Сука", 
                                                 "Сраные", "Сраный", "Ублюдки", "Ублюдок", "Срань господня", "Охренеть", "Ебенях", "Нахер", "Хуям", "Усеру", "Херню", "Хрени", "Проебусь", "Блядский", "Ублюдок", "Ублюдка",
                                                 "ПОЕБЕНЬ", "ХРЕНЬ", "ОБОССАТЬ", "ДЕРЬМО", "НАЕБНИСЬ", "ПЕРЕЕБАЛО", "ХЕРНЕ", "НАХЕР", "ОХРЕНИТЕЛЬНО", "ХРЕНА", "НАХРЕН", "БЛЯДЬ", "ХЕРНЯ", "СУКА", 
                                                 "СРАНЫЕ", "СРАНЫЙ", "УБЛЮДКИ", "УБЛЮДОК", "СРАНЬ ГОСПОДНЯ", "ОХРЕНЕТЬ", "ЕБЕНЯХ", "НАХЕР", "ХУЯМ", "УСЕРУ", "ХЕРНЮ", "ХРЕНИ", "ПРОЕБУСЬ", "БЛЯДСКИЙ", "УБЛЮДОК", "УБЛЮДКА",
    };
    
    /// <summary>
    /// English counterparts in the same three casings; longer forms come before their shorter
    /// stems, so a longer word is replaced whole instead of leaving its ending behind.
    /// </summary>
    private readonly string[] censoredWordsEn = {"fucking", "fucker", "fucked", "fuck", "shit", "bastards", "bastard",
                                                 "Fucking", "Fucker", "Fucked", "Fuck", "Shit", "Bastards", "Bastard",
                                                 "FUCKING", "FUCKER", "FUCKED", "FUCK", "SHIT", "BASTARDS", "BASTARD",
    };
    
    public StoryNode    node;
    public StoryStepType type;
    public Timer        timer;

    /// <summary>
    /// A new step starts as ScoreChangeCheck with no node. Callers set the node; StepForward keeps
    /// the type, so a step on a new node first runs the chain in TransmissionViewManager.Update.
    /// </summary>
    public StoryStep()
    {
        // Each step takes its own timer from Timer.NewTimer, and CleanMem hands it back; Story
        // does this for every step when it clears history.
        timer = Timer.NewTimer();
        timer.SetAlias("story");
        node = null;
        type = StoryStepType.ScoreChangeCheck;
    }

    public void CleanMem()
    {
        Timer.ReleaseTimer(timer);
    }

    public string GetTimerNoticeTextLocalized()
    {
        return node.timerNotice[Language.Instance.GetLanguage()];
    }

    /// <summary>
    /// Always reads language 0 whatever the current language, and returns true only for texts under
    /// 30 characters holding a keyword; e.g. "Connecting..." (13 characters) is true, a
    /// 40-character line containing "fail" is false.
    /// </summary>
    public bool NpcTextLocalizedHasCorruptionIssues()
    {
        string npcText = StoryTree.Instance.DecryptText(node.npcText[0], node.notEncrypted == false ? node.key : null, false);

        npcText = npcText.ToLower();

        if (npcText.Contains("connecting") || npcText.Contains("corrupted") || npcText.Contains("fail") || npcText.Contains("sending"))
        {
            if (npcText.Length < 30)
                return true;
        }

        return false;
    }

    public string GetNpcTextLocalized(bool _grayOutCorrupted = false)
    {
        string npcText = StoryTree.Instance.DecryptText(node.npcText[Language.Instance.GetLanguage()], node.notEncrypted == false ? node.key : null, false);
        
        // Censoring runs only when the stored setting equals 1 and only for English or Russian;
        // other languages get the decrypted text unchanged.
        if (SaveManager.Instance.censoring == 1)
        {
            switch (Language.Instance.GetLanguageType())
            {
                case LanguageType.English:
                    for (int censorIndex = 0; censorIndex < censoredWordsEn.Length; censorIndex++)
                    {
                        // Every occurrence is replaced with the marker; the Contains check skips
                        // Replace when the word is absent.
                        if (npcText.Contains(censoredWordsEn[censorIndex]))
                            npcText = npcText.Replace(censoredWordsEn[censorIndex], "[censored]");
                    }
                    break;
                    
                case LanguageType.Russian:
                    for (int censorIndex = 0; censorIndex < censoredWordsRu.Length; censorIndex++)
                    {
                        if (npcText.Contains(censoredWordsRu[censorIndex]))
                            npcText = npcText.Replace(censoredWordsRu[censorIndex], "[нецензурно]");
                    }
                    break;
            }
        }
        
        // Runs after censoring, so markers it inserted are grayed too; the closing tag switches
        // the color to #000000 instead of ending the span.
        if (_grayOutCorrupted)
        {
            switch (Language.Instance.GetLanguageType())
            {
                case LanguageType.English:
                    npcText = npcText.Replace("[censored]", "<color=#535353>[censored]<color=#000000>");
                    npcText = npcText.Replace("[corrupted]", "<color=#535353>[corrupted]<color=#000000>");
                    npcText = npcText.Replace("[indistinct]", "<color=#535353>[indistinct]<color=#000000>");
                    npcText = npcText.Replace("[redacted]", "<color=#535353>[redacted]<color=#000000>");
                    break;

                case LanguageType.Russian:
                    npcText = npcText.Replace("[нецензурно]", "<color=#535353>[нецензурно]<color=#000000>");
                    npcText = npcText.Replace("[неразборчиво]", "<color=#535353>[неразборчиво]<color=#000000>");
                    npcText = npcText.Replace("[повреждено]", "<color=#535353>[повреждено]<color=#000000>");
                    npcText = npcText.Replace("[отредактировано]", "<color=#535353>[отредактировано]<color=#000000>");
                    break;
            }
        }

        return npcText;
    }

    /// <summary>
    /// Unknown, System and every other type without its own case share string table entry 179.
    /// </summary>
    public string GetNpcNameBasedOnNpcType(NpcType _type)
    {
        switch (_type)
        {
            case NpcType.Savvy:
                return Strings.Instance.GetString(175);

            case NpcType.Chase:
                return Strings.Instance.GetString(176);

            case NpcType.Bones:
                return Strings.Instance.GetString(177);

            case NpcType.Sarge:
                return Strings.Instance.GetString(178);

            case NpcType.Unknown:
                return Strings.Instance.GetString(179);
            default:
                return Strings.Instance.GetString(179);
        }
    }

    /// <summary>
    /// The node's own name for the current language is used except for Unknown, which takes the
    /// "npcnameunknown" string.
    /// </summary>
    public string GetNpcNameLocalized(NpcType _type)
    {
        string npcName = node.npcName[Language.Instance.GetLanguage()];

        if (_type == NpcType.Unknown)
        {
            return Strings.Instance.GetString("npcnameunknown");
        }
        else
        {
            return npcName;
        }
    }

    public string GetAlarmTextLocalized()
    {
        return node.alarmText[Language.Instance.GetLanguage()].ToUpper();
    }

    public string GetRewindTextLocalized()
    {
        return node.rewindText[Language.Instance.GetLanguage()];
    }

    public string GetTimerOptionTextLocalized()
    {
        return node.timerOption[Language.Instance.GetLanguage()];
    }

    /// <summary>
    /// _index must be below maxSiblingsCount, the length of each inner choiceText array.
    /// </summary>
    public string GetChoiceTextLocalized(int _index)
    {
        return StoryTree.Instance.DecryptText(node.choiceText[Language.Instance.GetLanguage()][_index], node.notEncrypted == false ? node.key : null, false);
    }

}
