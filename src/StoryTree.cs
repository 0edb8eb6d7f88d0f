/*
 * Builds the story graph once, on first access to Instance, from one JSON story file per language
 * and a shared key list. GenerateStoryTree reads each language's stitches table and initial stitch
 * id and creates the head node; ProcessNode then walks the stitches depth-first, making one
 * StoryNode per stitch. Each node's text fields are filled in parallel for all languages, while
 * index 0 decides types, ids, numbers and links. A link to a stitch that is already in the tree is
 * stored as a junction reference and no new node is made. A second pass then marks as not
 * encrypted the nodes below junctions whose keys differ.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using Boomlagoon.JSON;

public class StoryTree 
{
    private static StoryTree instance;
    /// <summary>
    /// Root of the tree; FindNode starts here when it is given null.
    /// </summary>
    private StoryNode headNode;
    /// <summary>
    /// Every rewind node met while building, in depth-first creation order, whether or not its
    /// isFreeRewind is set.
    /// </summary>
    private List<StoryNode> rewindNodes = new List<StoryNode>();
    /// <summary>
    /// The keys array from the key file: a list of objects that map key names to key values,
    /// searched in order by DecryptText.
    /// </summary>
    private JSONArray persistentKeys = new JSONArray();

    public StoryTree()
    {

    }

    /// <summary>
    /// The first access constructs the instance and builds the whole tree from files; later
    /// accesses return the same object.
    /// </summary>
    public static StoryTree Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new StoryTree();
                instance.Init();
            }

            return instance;
        }
    }

    public void Foo()
    {

    }

    public static void EncryptStoryJson()
    {
        
    }

    private void Init()
    {
        GenerateStoryTree(false, false);
    }

    private void GenerateStoryTree(bool debugMode, bool debugIsFree)
    {
        // Resets the counter so that node indices start at 0 for this build; ProcessNode hands
        // indices out from it in visit order.
        StoryNode.allNodeCount = 0;

        // "Paid/keys.json"
        JSONObject keysJson = JSONObject.Parse(IOWrapper.ReadFileStreaming("Paid/keys.json"));
        persistentKeys = keysJson["keys"].Array;

        // One slot per language, indexed by the LanguageType value; the loops run up to
        // ENUM_COUNT, so the language count must equal it.
        JSONObject[] story = new JSONObject[Language.Instance.GetLanguageCount()];
        JSONObject[] storyPure = new JSONObject[Language.Instance.GetLanguageCount()];
        JSONObject[] STITCHES = new JSONObject[Language.Instance.GetLanguageCount()];
        string[] INITIAL = new string[Language.Instance.GetLanguageCount()];

        for (LanguageType i = LanguageType.English; i < LanguageType.ENUM_COUNT; i++)
        {
            story[(int)i] = new JSONObject();

            if (debugMode)
            {
                story[(int)i] =
                    JSONObject.Parse(IOWrapper.ReadFileStreaming("Paid/story" + Language.Instance.LanguageTypeToString(i) + ".json"));
            }
            else
            {
                story[(int)i] =
                    JSONObject.Parse(IOWrapper.ReadFileStreaming("Paid/story" + Language.Instance.LanguageTypeToString(i) + ".json"));
            }

            // Files come in two layouts, with stitches and initial either inside a data object or
            // at the top level; both are reduced to the same stitches table and initial id.
            if (story[(int)i].ContainsKey("data"))
            {
                STITCHES[(int)i] = story[(int)i].GetObject("data").GetObject("stitches");
                INITIAL[(int)i] = story[(int)i].GetObject("data").GetString("initial");
                storyPure[(int)i] = new JSONObject();
                storyPure[(int)i].Add("stitches", STITCHES[(int)i]);
                storyPure[(int)i].Add("initial", INITIAL[(int)i]);
            }
            else
            {
                STITCHES[(int)i] = story[(int)i].GetObject("stitches");
                INITIAL[(int)i] = story[(int)i].GetString("initial");
                // Without the wrapper, the parsed file already has the stitches/initial shape, so
                // it is used as it is.
                storyPure[(int)i] = story[(int)i];
            }
        }        

        headNode = new StoryNode();
        // The head id comes from index 0 only, but each language looks up its own initial stitch,
        // so all files are expected to start at the same stitch.
        headNode.id = INITIAL[0];
        for (LanguageType i = LanguageType.English; i < LanguageType.ENUM_COUNT; i++)
        {
            headNode.stitch[(int)i] = STITCHES[(int)i].GetObject(INITIAL[(int)i]);
        }

        // Email logs stay off while the tree is built.
        Utils.DisableEmailLogs();
        // The order matters: the junction pass reads the isJunctionWithDifferentEncryptionKeys
        // flags that ProcessNode sets, so it can only run once the whole tree exists.
        ProcessNode(headNode, STITCHES, null, null, null, debugMode);
        JunctionChainWithDifferenceEncryptionKeysPass(headNode, false);
        Utils.EnableEmailLogs();
    }


    /// <summary>
    /// Allocates _sizeBytes / 1024 arrays of 1024 bytes each, then drops the only reference so they
    /// become garbage together; for example, 10,000 bytes gives 9 arrays, and less than 1024 bytes
    /// allocates none.
    /// </summary>
    private void PreAllocateHeap(int _sizeBytes)
    {
        // let's allocate a bunch of 1k bytearrays that I'll free at the end of this function (when I set the arrays pointer to null)
        object[] objs = new object[_sizeBytes / 1024];  //1k

        for (int i = 0; i < _sizeBytes / 1024; i++)
        {
            objs[i] = new byte[1024];
        }

        // let's free all these 1k bytearrays all at once
        objs = null;
    }

    /// <summary>
    /// Walks owned links only and marks as notEncrypted every node from a mismatched-key junction
    /// downward. The mark passes from parent to child, but a node whose timer type is not NA hands
    /// its children false, so a timer ends the chain. Example: in the chain junction J, then A,
    /// then timer node T, then B, the nodes J, A and T are marked; B is not, unless it is itself
    /// such a junction.
    /// </summary>
    private void JunctionChainWithDifferenceEncryptionKeysPass(StoryNode _parent, bool _partOfJunctionChainWithDifferentEncryptionKeys)
    {
        if (_parent.isJunctionWithDifferentEncryptionKeys)
        {
            _partOfJunctionChainWithDifferentEncryptionKeys = true;
        }

        if (_partOfJunctionChainWithDifferentEncryptionKeys)
            _parent.notEncrypted = true;

        for (int i = 0; i < _parent.siblingsCount; i++)
        {
            // Flag 0 means the child was created under this parent, while flag 1 is a link to a
            // node owned elsewhere; skipping flag 1 means each node is visited once, through its
            // owner, and loops in the story end.
            if (_parent.siblingsFlags[i] == 0)
            {
                if (_parent.timerType != TimerType.NA)
                {
                    JunctionChainWithDifferenceEncryptionKeysPass(_parent.siblings[i], false);
                }
                else
                {
                    JunctionChainWithDifferenceEncryptionKeysPass(_parent.siblings[i], _partOfJunctionChainWithDifferentEncryptionKeys);
                }
            }
        }
    }

    /// <summary>
    /// Fills one node from its stitch and recurses into each linked stitch that is not yet in the
    /// tree. The first content entry holds the node's line or a bracketed meta command; later
    /// entries are flags, conditions, diverts or options. The rewind flags and sample ids gathered
    /// on the path from the root come in as lists and are copied, so whatever one branch adds is
    /// not seen by its sibling branches.
    /// </summary>
    private void ProcessNode(StoryNode _parent, JSONObject[] _stitches, List<string> _rewindFlags, List<int> _sampleList, List<string> _timerList, bool _debugMode)
    {
        // The copy is needed because this node adds to the list before passing it to its children;
        // sharing the caller's list would leak this branch's flags into the following siblings.
        List<string> rewindFlags = null;
        if (_rewindFlags != null)
        {
            rewindFlags = new List<string>(_rewindFlags.Count);
            for(int i = 0; i < _rewindFlags.Count; i++)
            {
                rewindFlags.Add(_rewindFlags[i]);
            }
        }

        List<int> sampleList = null;
        if (_sampleList != null)
        {
            sampleList = new List<int>(_sampleList.Count);
            for (int i = 0; i < _sampleList.Count; i++)
            {
                sampleList.Add(_sampleList[i]);
            }
        }

        // Indices follow depth-first creation order, starting at 0 for the head.
        _parent.nodeIndex = StoryNode.allNodeCount++;

        JSONArray[] content = new JSONArray[Language.Instance.GetLanguageCount()];

        for (LanguageType i = LanguageType.English; i < LanguageType.ENUM_COUNT; i++)
        {
            content[(int)i] = _parent.stitch[(int)i].GetArray("content");
        }

        // Only the index 0 language decides whether this is a meta node and which speaker or type
        // it has; the other languages supply text only.
        string rawContent = content[0][0].Str;

        // a META node
        bool isMetaNode = rawContent[0].Equals('[');

        if (!isMetaNode)
        {
            _parent.type = StoryNodeType.Chat;
            // The speaker type is read from the whole first line; System lines keep the full line
            // as text and get an empty name, while others are split at the first colon.
            _parent.npcType = StoryNode.StringToNpcType(rawContent);

            for (LanguageType i = LanguageType.English; i < LanguageType.ENUM_COUNT; i++)
            {
                rawContent = content[(int)i][0].Str;

                if(_parent.npcType != NpcType.System)
                { 
                    string[] nameAndText = ExtractNpcNameAndText(rawContent);
                    // ExtractNpcNameAndText returns the text first and the name second.
                    _parent.npcText[(int)i] = nameAndText[0];
                    _parent.npcName[(int)i] = nameAndText[1];
                }
                else
                {
                    _parent.npcText[(int)i] = rawContent;
                    _parent.npcName[(int)i] = string.Empty;
                }
            }
        }
        else
        {
            // Each language's meta line is split separately; numbers and type names are read from
            // index 0 only, and the other languages' arrays give their text fields.
            string[][] meta = new string[Language.Instance.GetLanguageCount()][];

            for (LanguageType i = LanguageType.English; i < LanguageType.ENUM_COUNT; i++)
            {
                meta[(int)i] = ExtractMeta(content[(int)i][0].Str);
            }

            _parent.type = StoryNode.StringToStoryNodeType(meta[0][0]);

            switch (_parent.type)
            {
                case StoryNodeType.MetaAlarm:

                    for (LanguageType i = LanguageType.English; i < LanguageType.ENUM_COUNT; i++)
                    {
                        _parent.alarmText[(int)i] = meta[(int)i][1];
                    }

                    break;

                // Stored as an ordinary MetaRewind with isFreeRewind set, so later code sees a
                // single rewind type.
                case StoryNodeType.MetaFreeRewind:

                    _parent.type = StoryNodeType.MetaRewind;
                    _parent.isFreeRewind = true;
                    rewindNodes.Add(_parent);

                    for (LanguageType i = LanguageType.English; i < LanguageType.ENUM_COUNT; i++)
                    {
                        _parent.rewindText[(int)i] = meta[(int)i][1];
                    }
                    // Field 2 is the rewind index; as with every TryParse here, a field that is
                    // not a number leaves 0.
                    int.TryParse(meta[0][2], out _parent.rewindIndex);
                    // Hands over the flags and sample ids collected on the path from the root;
                    // either list is null if none were met.
                    _parent.AddRewindFlags(rewindFlags);
                    _parent.AddSamples(sampleList);
                    
                    break;

                case StoryNodeType.MetaRewind:

                    _parent.isFreeRewind = false;
                    rewindNodes.Add(_parent);

                    for (LanguageType i = LanguageType.English; i < LanguageType.ENUM_COUNT; i++)
                    {
                        _parent.rewindText[(int)i] = meta[(int)i][1];
                    }
                    int.TryParse(meta[0][2], out _parent.rewindIndex);
                    _parent.AddRewindFlags(rewindFlags);
                    _parent.AddSamples(sampleList);

                    break;

                // Shown as a chat line from an Unknown speaker whose text is the whole raw first
                // entry, brackets included.
                case StoryNodeType.MetaCorrupted:

                    _parent.type = StoryNodeType.Chat;
                    _parent.npcType = NpcType.Unknown;

                    for (LanguageType i = LanguageType.English; i < LanguageType.ENUM_COUNT; i++)
                    {
                        _parent.npcText[(int)i] = content[(int)i][0].Str;
                        _parent.npcName[(int)i] = string.Empty;
                    }

                    break;

                // Fields 1 to 4 are the base region followed by three alive values.
                case StoryNodeType.MetaShowBase:

                    int.TryParse(meta[0][1], out _parent.baseRegion);
                    int.TryParse(meta[0][2], out _parent.alive[0]);
                    int.TryParse(meta[0][3], out _parent.alive[1]);
                    int.TryParse(meta[0][4], out _parent.alive[2]);

                    break;

                // The sample id is added to this path's list, so rewind nodes below this one
                // receive it through AddSamples.
                case StoryNodeType.MetaSample:

                    _parent.sampleType = StoryNode.StringToSampleType(meta[0][1]);
                    int.TryParse(meta[0][2], out _parent.sampleId);

                    if (sampleList == null)
                    {
                        sampleList = new List<int>();
                    }
                    sampleList.Add(_parent.sampleId);
                    
                    break;

                case StoryNodeType.MetaDelay:

                    int.TryParse(meta[0][1], out _parent.delayAmount);
                    break;

                case StoryNodeType.MetaShowDescent:

                    break;

                case StoryNodeType.MetaPlayTrack:

                    int.TryParse(meta[0][1], out _parent.trackId);
                                        
                    break;

                case StoryNodeType.MetaMoodTrack:

                    int.TryParse(meta[0][1], out _parent.moodTrackId);

                    break;

                // Both end states become chat lines: field 1 holds the speaker line and the
                // optional field 2 holds a debriefing message number.
                case StoryNodeType.MetaGameWin:
                case StoryNodeType.MetaGameOver:

                    if (_parent.type == StoryNodeType.MetaGameOver)
                    { 
                        _parent.gameStatusType = GameStatusType.GameOver;
                    }
                    else
                    {
                        _parent.gameStatusType = GameStatusType.GameWin;
                    }

                    // With only two fields, for example a type and a line, Length is 2 and
                    // debriefingMessage keeps its previous value.
                    if (meta[0].Length > 2)
                    {
                        int.TryParse(meta[0][2], out _parent.debriefingMessage);
                    }                    

                    _parent.type = StoryNodeType.Chat;
                    _parent.npcType = StoryNode.StringToNpcType(meta[0][1]);
                    for (LanguageType i = LanguageType.English; i < LanguageType.ENUM_COUNT; i++)
                    {
                        if (_parent.npcType != NpcType.System && _parent.npcType != NpcType.SystemLeft)
                        {
                            string[] nameAndText = ExtractNpcNameAndText(meta[(int)i][1]);
                            _parent.npcText[(int)i] = nameAndText[0];
                            _parent.npcName[(int)i] = nameAndText[1];
                        }
                        else
                        {
                            // SystemLeft is changed to System during the index 0 pass, so the
                            // later languages take this branch as well and get no name either.
                            if (_parent.npcType == NpcType.SystemLeft)
                                _parent.npcType = NpcType.System;

                            _parent.npcText[(int)i] = meta[(int)i][1];
                            _parent.npcName[(int)i] = string.Empty;
                        }
                    }

                    break;

                // Field 2 is cast to NpcType as a plain number, and no text is read for this node.
                case StoryNodeType.MetaBio:
                    _parent.type = StoryNodeType.Chat;

                    int npcTypeNum;
                    int.TryParse(meta[0][2], out npcTypeNum);
                    _parent.npcType = (NpcType)npcTypeNum;

                    _parent.bioType = BioType.Death;
                    break;

                // Timer fields: 1 is the speaker line, 2 the option text, 3 the notice and 4 the
                // timer type; any sixth field marks the length as unknown.
                case StoryNodeType.MetaTimer:

                    _parent.type = StoryNodeType.Chat;

                    _parent.npcType = StoryNode.StringToNpcType(meta[0][1]);
                    for (LanguageType i = LanguageType.English; i < LanguageType.ENUM_COUNT; i++)
                    {
                        if (_parent.npcType != NpcType.System && _parent.npcType != NpcType.SystemLeft)
                        {
                            string[] nameAndText = ExtractNpcNameAndText(meta[(int)i][1]);
                            _parent.npcText[(int)i] = nameAndText[0];
                            _parent.npcName[(int)i] = nameAndText[1];
                        }
                        else
                        {
                            if (_parent.npcType == NpcType.SystemLeft)
                                _parent.npcType = NpcType.System;

                            _parent.npcText[(int)i] = meta[(int)i][1];
                            _parent.npcName[(int)i] = string.Empty;
                        }
                    }

                    // The timer node's own id becomes the key that its new children take, and they
                    // pass it on as key to the nodes below them until another node sets
                    // siblingKey.
                    _parent.siblingKey = _parent.id;
                    for (LanguageType i = LanguageType.English; i < LanguageType.ENUM_COUNT; i++)
                    {
                        _parent.timerOption[(int)i] = meta[(int)i][2];
                    }

                    for (LanguageType i = LanguageType.English; i < LanguageType.ENUM_COUNT; i++)
                    {
                        _parent.timerNotice[(int)i] = meta[(int)i][3];
                    }

                    _parent.timerType = StoryNode.StringToTimerType(meta[0][4]);

                    // Length 6 means one extra field after the timer type, for example
                    // type;line;option;notice;kind;x.
                    if(meta[0].Length == 6)
                    {
                        _parent.timerLengthUnknown = true;
                    }

                    break;

                // siblingSecretTrigger 1 turns secretEnabled on for the children and 0 turns it
                // off; any other value makes the children copy this node's setting.
                case StoryNodeType.MetaSecretStart:

                    _parent.siblingSecretTrigger = 1;

                    int metaSecretNpcType = 0;
                    int.TryParse(meta[0][1], out metaSecretNpcType);
                    _parent.secretNpcType = (NpcType)metaSecretNpcType;

                    break;

                case StoryNodeType.MetaSecretEnd:

                    _parent.siblingSecretTrigger = 0;

                    break;

                default:
                    break;
            }
        }        

        // A node with no entries after the first has no flags, conditions or links, and its path
        // ends here.
        if (content[0].Length <= 1)
        {
            return;
        }

        JSONObject[] sibling = new JSONObject[Language.Instance.GetLanguageCount()];

        // Two passes over the same entries: pass 0 reads this node's flags and conditions, and
        // pass 1 builds its links. This puts the flags in rewindFlags before any child is
        // processed, whatever their order in the stitch.
        for (int i = 0; i < 2; i++)
        {
            for (int j = 1; j < content[0].Length; j++)
            {
                for (LanguageType k = LanguageType.English; k < LanguageType.ENUM_COUNT; k++)
                {
                    sibling[(int)k] = content[(int)k][j].Obj;
                }

                if (i == 0)
                {
                    // A flag is stored on the node and also added to the path list that the
                    // children receive.
                    if (sibling[0].ContainsKey("flagName"))
                    {
                        string flag = sibling[0].GetString("flagName");
                        _parent.InitFlags();
                        _parent.flags.Add(flag);

                        if (rewindFlags == null)
                        {
                            rewindFlags = new List<string>();
                        }
                        rewindFlags.Add(flag);
                    }
                    else if (sibling[0].ContainsKey("ifCondition"))
                    {
                        _parent.InitIfCondition();
                        _parent.ifCondition.Add(sibling[0].GetString("ifCondition"));
                    }
                    else if (sibling[0].ContainsKey("notIfCondition"))
                    {
                        _parent.InitNotIfCondition();
                        _parent.notIfCondition.Add(sibling[0].GetString("notIfCondition"));
                    }
                }

                else
                {
                    StoryNode node = new StoryNode();
                    node.parent = _parent;
                    // New children take the parent's trackId when they are created, so a
                    // play-track value flows down the path.
                    node.trackId = _parent.trackId;

                    // The key comes from the parent's siblingKey when that is set, otherwise from
                    // the parent's key.
                    if (_parent.siblingKey.Length != 0)
                    {
                        node.key = _parent.siblingKey;
                    } 
                    else if (_parent.key.Length != 0)
                    {
                        node.key = _parent.key;
                    }

                    if (_parent.siblingSecretTrigger == 0)
                    {
                        node.secretEnabled = false;
                    }
                    else if (_parent.siblingSecretTrigger == 1)
                    {
                        node.secretEnabled = true;
                    }
                    else
                    {
                        node.secretEnabled = _parent.secretEnabled;
                    }

                    // A divert is a link without a condition; its target stitch is looked up by
                    // name in each language's stitches table.
                    if (sibling[0].ContainsKey("divert"))
                    {
                        node.id = sibling[0].GetString("divert");

                        for (LanguageType k = LanguageType.English; k < LanguageType.ENUM_COUNT; k++)
                        {
                            node.stitch[(int)k] = _stitches[(int)k].GetObject(sibling[(int)k].GetString("divert"));
                        }

                        // A null id is turned into "null", and an id of "null" is a dead end that
                        // adds no child.
                        if (node.id == null)
                            node.id = "null";

                        // dead end
                        if (!node.id.Equals("null"))
                        {
                            // The search covers only the nodes created so far, walking owned links
                            // from the head; a miss means the target is new.
                            StoryNode existingNode = FindNode(headNode, node.id);

                            if (existingNode == null)
                            {
                                // siblings and siblingsFlags are filled in parallel at index
                                // siblingsCount, which is then moved to the next free slot.
                                _parent.siblingsFlags[_parent.siblingsCount] = 0;
                                _parent.siblings[_parent.siblingsCount] = node;
                                _parent.siblingsCount++;

                                // The recursion is depth-first: this child's whole subtree is
                                // built before the parent's next entry is read, so a later link to
                                // any node in that subtree becomes a junction.
                                ProcessNode(node, _stitches, rewindFlags, sampleList, null, _debugMode);
                            }
                            else // Junction
                            {
                                // A target whose key is set and differs from this parent's own key
                                // is flagged for the junction pass; a target with an empty key is
                                // never flagged.
                                if (existingNode.key.Length != 0 && !_parent.key.Equals(existingNode.key))
                                {
                                    existingNode.isJunctionWithDifferentEncryptionKeys = true;
                                }

                                // Flag 1 records that this parent only refers to the node, and
                                // FindNode and the junction pass do not descend through such
                                // links.
                                _parent.siblingsFlags[_parent.siblingsCount] = 1;
                                _parent.siblings[_parent.siblingsCount] = existingNode;
                                _parent.siblingsCount++;
                            }
                        }
                    }
                    else if (sibling[0].ContainsKey("option"))
                    {
                        // An option adds a player choice: its text for each language goes into
                        // choiceText at slot choiceCount, and its linkPath is followed like a
                        // divert.
                        if (_parent.type != StoryNodeType.Chat)
                        {
                        }

                        // Conditions
                        if (sibling[0].ContainsKey("ifConditions"))
                        {
                            string ifConditions = sibling[0].GetString("ifConditions");
                            
                            if (ifConditions != null && !ifConditions.Equals("null"))
                            {
                            }
                        }

                        // Conditions
                        if (sibling[0].ContainsKey("notIfConditions"))
                        {
                            string notIfConditions = sibling[0].GetString("notIfConditions");

                            if (notIfConditions != null && !notIfConditions.Equals("null"))
                            {
                            }
                        }

                        node.id = sibling[0].GetString("linkPath");
                        _parent.choiceAvailable = true;
                        for (LanguageType k = LanguageType.English; k < LanguageType.ENUM_COUNT; k++)
                        {
                            // The choice text is stored and choiceCount is raised even when
                            // linkPath is missing, so dead-end choices are counted as well.
                            _parent.choiceText[(int)k][_parent.choiceCount] = sibling[(int)k].GetString("option");
                            if (node.id == null)
                                node.id = "null";

                            if (!node.id.Equals("null"))
                            {
                                node.stitch[(int)k] = _stitches[(int)k].GetObject(sibling[(int)k].GetString("linkPath"));
                            }
                        }
                        _parent.choiceCount++;
                       
                        // Junction
                        if (!node.id.Equals("null"))
                        {
                            StoryNode existingNode = FindNode(headNode, node.id);

                            if (existingNode == null)
                            {
                                _parent.siblingsFlags[_parent.siblingsCount] = 0;
                                _parent.siblings[_parent.siblingsCount] = node;
                                _parent.siblingsCount++;

                                ProcessNode(node, _stitches, rewindFlags, sampleList, null, _debugMode);
                            }
                            else
                            {
                                if (existingNode.key.Length != 0 && !_parent.key.Equals(existingNode.key))
                                {
                                    existingNode.isJunctionWithDifferentEncryptionKeys = true;
                                }

                                _parent.siblingsFlags[_parent.siblingsCount] = 1;
                                _parent.siblings[_parent.siblingsCount] = existingNode;
                                _parent.siblingsCount++;
                            }
                        }
                        // Dead end
                        else
                        {
                        }
                    }
                    else if (sibling[0].ContainsKey("flagName"))
                    {
                        // DO NOTHING
                    }
                    else if (sibling[0].ContainsKey("ifCondition"))
                    {
                        // DO NOTHING
                    }
                    else if (sibling[0].ContainsKey("notIfCondition"))
                    {
                        // DO NOTHING
                    }
                }
            }
        }
    }

    public StoryNode GetHeadNode()
    {
        return headNode;
    }

    /// <summary>
    /// Depth-first search by id over owned links only, returning the first match in creation order,
    /// or null when there is none; a null start means the head node. During building it runs once
    /// for every link, so its cost grows with the size of the tree.
    /// </summary>
    public StoryNode FindNode(StoryNode _parent, string _id)
    {
        if (_parent == null)
        {
            _parent = headNode;
        }

        if (_parent.id.Equals(_id))
        {
            return _parent;
        }

        for (int i = 0; i < _parent.siblingsCount; i++)
        {
            if (_parent.siblingsFlags[i] == 0)
            {
                StoryNode node = FindNode(_parent.siblings[i], _id);
                if (node != null)
                {
                    return node;
                }
            }
        }

        //No node found
        return null;
    }

    /// <summary>
    /// Splits a "Name: text" line at its first colon and returns the text in slot 0 and the name in
    /// slot 1. Example: for "Bob: Hi: there", the characters before the colon build "Bob"; at the
    /// first character after the colon, the remainder " Hi: there" loses one leading space and
    /// becomes slot 0, and the loop stops. Later colons stay in the text.
    /// </summary>
    private string[] ExtractNpcNameAndText(string _rawData)
    {
        string[] result = new string[]
        {
            "name", "text"
        };

        StringBuilder builder = new StringBuilder();
        int resultIndex = 0;

        for (int i = 0; i < _rawData.Length; i++)
        {
            // append to builder until first instance of ':'
            if (!_rawData[i].Equals(':'))
            {
                // Only a space at position 0 is dropped, so the name loses at most one leading
                // space.
                if (i == 0)
                {
                    if (_rawData[i].Equals(' '))
                    {
                        continue;
                    }
                }

                // Scans back from i for a colon, which tells whether i is already past the first
                // colon.
                bool hasPrevColon = false;
                for (int j = i; j >= 0; j--)
                {
                    if (_rawData[j].Equals(':'))
                    {
                        hasPrevColon = true;
                        break;
                    }
                }

                if (hasPrevColon)
                {
                    string rawString = _rawData.Substring(i);

                    // A remainder of a single character is kept as it is, even a lone space.
                    if (rawString.Length > 1)
                    {
                        if (rawString[0].Equals(' '))
                        {

                            result[resultIndex++] = rawString.Substring(1);
                        }
                        else
                        {
                            result[resultIndex++] = rawString;
                        }
                    }
                    else
                    {
                        result[resultIndex++] = rawString;
                    }

                    break;
                }

                builder.Append(_rawData[i]);

                continue;
            }
        }

        result[resultIndex++] = builder.ToString();

        return result;
    }

    /// <summary>
    /// Splits a bracketed meta line into fields at ';'. '[' and ']' are dropped wherever they
    /// appear, and spaces are removed everywhere except in text fields: field 1 for game over, game
    /// win, alarm and both rewind types, and fields 1 to 3 for timers. Example for a timer line
    /// "[T; Bob: Hi; Wait; Late; x y]": "T", " Bob: Hi", " Wait", " Late", "xy". The space right
    /// after each ';' is kept in those text fields.
    /// </summary>
    private string[] ExtractMeta(string _rawData)
    {
        if (_rawData.Length == 0)
        {
            Utils.LogRed("ExtractMeta - _rawData.Length is 0. Expect crashes.", true);
            return null;
        }

        int numStrings = 0;
        for (int i = 0; i < _rawData.Length; i++)
        {
            if(_rawData[i] == ';')
            {
                numStrings++;
            }
        }

        // One more field than there are semicolons; for example, two ';' give three fields.
        string[] result = new string[numStrings + 1];

        StringBuilder builder = new StringBuilder();
        bool keepSpaces = false;
        int resultIndex = 0;

        for (int i = 0; i < _rawData.Length; i++)
        {
            if (_rawData[i].Equals('['))
            {
                continue;
            }

            if (_rawData[i].Equals(']'))
            {
                continue;
            }

            if (_rawData[i].Equals(';'))
            {
                result[resultIndex++] = builder.ToString();
                keepSpaces = false;
                builder = new StringBuilder();

                // The type is known only once field 0 is complete, so field 0 itself always loses
                // its spaces.
                if (StoryNode.StringToStoryNodeType(result[0]) == StoryNodeType.MetaGameOver ||
                    StoryNode.StringToStoryNodeType(result[0]) == StoryNodeType.MetaFreeRewind ||
                    StoryNode.StringToStoryNodeType(result[0]) == StoryNodeType.MetaRewind ||
                    StoryNode.StringToStoryNodeType(result[0]) == StoryNodeType.MetaAlarm ||
                    StoryNode.StringToStoryNodeType(result[0]) == StoryNodeType.MetaGameWin)
                {
                    if(resultIndex == 1)
                    {
                        keepSpaces = true;
                    }                  
                }
                else if (StoryNode.StringToStoryNodeType(result[0]) == StoryNodeType.MetaTimer)
                {
                    // Fields 1 to 3, the text, the option and the notice, keep their spaces; the
                    // timer type after them does not.
                    if (resultIndex >= 1 && resultIndex <= 3)
                    {
                        keepSpaces = true;
                    }
                }

                continue;
            }

            if (_rawData[i].Equals(' '))
            {
                if (!keepSpaces)
                {
                    continue;
                }
            }

            builder.Append(_rawData[i]);
        }

        // copy over last one
        if (builder.Length > 0)
        {
            result[resultIndex] = builder.ToString();
        }

        return result;
    }

    /// <summary>
    /// Returns the text unchanged when the key name or the text is null or empty, or when no loaded
    /// key object has that name. Otherwise it decrypts with the value from the first object in the
    /// keys array that contains the name.
    /// </summary>
    public string DecryptText(string _text, string _encryptionKeyName, bool _debugMode)
    {
        if (_encryptionKeyName == null || _encryptionKeyName.Length == 0 || 
            _text == null || _text.Length == 0)
        {
            return _text;
        }

        string keyValue = null;
        for(int i = 0; i < persistentKeys.Length; i++)
        {
            JSONObject obj = persistentKeys[i].Obj;

            if (obj.ContainsKey(_encryptionKeyName))
            {
                keyValue = obj.GetString(_encryptionKeyName);
                break;
            }
        }

        if(keyValue != null)
        {
            return Utils.Decrypt(_text, keyValue);
        }

        return _text;
    }

    /// <summary>
    /// Returns the tree's own list, so changes made by a caller affect it directly.
    /// </summary>
    public List<StoryNode> GetRewindNodes()
    {
        return rewindNodes;
    }

    private bool StringEquals(string _str1, string _str2)
    {
        return _str1.Equals(_str2);
    }
}
