// The story tree built from the shipped data in StreamingAssets: meta and speaker parsing,
// junctions, and the flag conditions that Story.StepForward applies.
using System.Linq;
using Xunit;

public class StoryTreeTests
{
    /// <summary>
    /// Looks up a node by id across the tree, passing null as the first argument. It is only used
    /// after a Play has loaded the shipped data.
    /// </summary>
    private static StoryNode Node(string id)
    {
        return StoryTree.Instance.FindNode(null, id);
    }

    [Fact]
    public void SpeakersAndMetaCommandsGiveEachNodeItsKindAndFields()
    {
        // The Play is created only so that the story tree is loaded from data. No commands are
        // run.
        using (new Play())
        {
            Assert.Equal("start", StoryTree.Instance.GetHeadNode().id);
            // Thirty nodes in total are parsed from the shipped data.
            Assert.Equal(30, StoryNode.allNodeCount);

            StoryNode start = Node("start");
            Assert.Equal(StoryNodeType.Chat, start.type);
            Assert.Equal(NpcType.Sarge, start.npcType);
            // Per-language arrays hold English at index 0 and Russian at index 1.
            Assert.Equal(new[] { "Sarge", "Сержант" }, start.npcName);
            Assert.Equal(new[] { "Base, this is Sarge. We have landed.", "База, это Сержант. Мы сели." }, start.npcText);
            Assert.Equal(NpcType.Savvy, Node("savvy1").npcType);
            Assert.Equal(NpcType.Bones, Node("bones1").npcType);
            Assert.Equal(NpcType.Chase, Node("chase1").npcType);
            Assert.Equal(NpcType.Unknown, Node("unknown1").npcType);
            Assert.Equal(NpcType.SystemLeft, Node("samplenote").npcType);
            // A system line carries its text but an empty speaker name.
            Assert.Equal(new[] { "Signal strength 40%", "" }, new[] { Node("system1").npcText[0], Node("system1").npcName[0] });
            Assert.Equal(NpcType.System, Node("system1").npcType);
            StoryNode noise = Node("noise1");
            // A noise line becomes an Unknown-speaker chat whose text is replaced by the corrupted
            // marker in each language.
            Assert.Equal((StoryNodeType.Chat, NpcType.Unknown), (noise.type, noise.npcType));
            Assert.Equal(new[] { "[corrupted]", "[повреждено]" }, noise.npcText);

            // Written "...; xs]": only the text, option and notice keep their spaces.
            StoryNode timer = Node("timer1");
            // The timer is parsed as size XS, and its length is marked as known.
            Assert.Equal((StoryNodeType.Chat, NpcType.Savvy, TimerType.XS, false), (timer.type, timer.npcType, timer.timerType, timer.timerLengthUnknown));
            Assert.Equal("Fixing the antenna. Give me time.", timer.npcText[0]);
            Assert.Equal(new[] { "Take your time.", "Не спеши." }, timer.timerOption);
            Assert.Equal(new[] { "Savvy is fixing the antenna", "Башка чинит антенну" }, timer.timerNotice);
            // Nodes after a timer take its id as their key; with no such key listed, text stays plain.
            StoryNode secret = Node("secretbones");
            Assert.Equal("timer1", secret.key);
            // With no key listed for "timer1", DecryptText returns the text unchanged.
            Assert.Equal(secret.npcText[0], StoryTree.Instance.DecryptText(secret.npcText[0], secret.key, false));

            Assert.Equal(new[] { "Oxygen leak", "Утечка кислорода" }, Node("alarm1").alarmText);
            Assert.Equal((StoryNodeType.MetaDelay, 3), (Node("delay1").type, Node("delay1").delayAmount));
            Assert.Equal((StoryNodeType.MetaPlayTrack, 1), (Node("track1").type, Node("track1").trackId));
            Assert.Equal((StoryNodeType.MetaMoodTrack, 2, 1), (Node("mood1").type, Node("mood1").moodTrackId, Node("mood1").trackId));
            Assert.Equal((StoryNodeType.MetaSecretStart, NpcType.Bones), (Node("secret1").type, Node("secret1").secretNpcType));
            // The secret start node itself reads false, the node following it reads true, and
            // sample1 reads false again.
            Assert.Equal((false, true, false), (Node("secret1").secretEnabled, secret.secretEnabled, Node("sample1").secretEnabled));
            Assert.Equal((StoryNodeType.MetaSample, SampleType.Image, 1), (Node("sample1").type, Node("sample1").sampleType, Node("sample1").sampleId));
            Assert.Equal((StoryNodeType.Chat, BioType.Death, NpcType.Savvy), (Node("bio1").type, Node("bio1").bioType, Node("bio1").npcType));
            Assert.Equal(StoryNodeType.MetaShowDescent, Node("descent1").type);
            Assert.Equal((StoryNodeType.MetaShowBase, 0), (Node("base1").type, Node("base1").baseRegion));
            Assert.Equal(new[] { 1, 1, 0 }, Node("base1").alive);

            StoryNode free = Node("rewindstart");
            StoryNode paid = Node("rewind1");
            // The rewind list holds the free rewind before the paid one.
            Assert.Equal(new[] { free, paid }, StoryTree.Instance.GetRewindNodes());
            Assert.Equal((StoryNodeType.MetaRewind, true, 0, "Landing"), (free.type, free.isFreeRewind, free.rewindIndex, free.rewindText[0]));
            Assert.Equal((StoryNodeType.MetaRewind, false, 1, "Спуск"), (paid.type, paid.isFreeRewind, paid.rewindIndex, paid.rewindText[1]));
            // The paid rewind lists sample 1.
            Assert.Equal(new[] { 1 }, paid.sampleList);

            StoryNode win = Node("win");
            // Tuples compare all four fields at once, so a single mismatch fails the assertion.
            Assert.Equal((StoryNodeType.Chat, GameStatusType.GameWin, NpcType.Sarge, 1), (win.type, win.gameStatusType, win.npcType, win.debriefingMessage));
            Assert.Equal(new[] { "We are out. Heading home.", "Мы выбрались. Идём домой." }, win.npcText);
            StoryNode over = Node("over");
            Assert.Equal((StoryNodeType.Chat, GameStatusType.GameOver, NpcType.System, 2), (over.type, over.gameStatusType, over.npcType, over.debriefingMessage));
            Assert.Equal(new[] { "Signal lost.", "Сигнал потерян." }, over.npcText);
        }
    }

    [Fact]
    public void ChoicesLeadToTheirStitchesAndBranchesJoinAtOneNode()
    {
        using (new Play())
        {
            StoryNode choice = Node("choice1");
            Assert.True(choice.choiceAvailable);
            Assert.Equal(2, choice.choiceCount);
            // Take(2) is used because the choice arrays may be longer than choiceCount.
            Assert.Equal(new[] { "Follow the tracks.", "Stay at the lander." }, choice.choiceText[0].Take(2));
            Assert.Equal(new[] { "Идите по следам.", "Оставайтесь у модуля." }, choice.choiceText[1].Take(2));
            Assert.Equal(new[] { "tracks", "lander" }, choice.siblings.Take(2).Select(s => s.id));

            StoryNode tracks = Node("tracks");
            StoryNode lander = Node("lander");
            // Assert.Same requires both branches to hold the very same node object as their next
            // step, which is how they join at cavecheck.
            Assert.Same(tracks.siblings[0], lander.siblings[0]);
            Assert.Equal("cavecheck", lander.siblings[0].id);
            Assert.Equal((0, 1), (tracks.siblingsFlags[0], lander.siblingsFlags[0]));
            Assert.Equal(new[] { "cave" }, tracks.flags);
            Assert.Equal(new[] { "cave" }, Node("cavecheck").ifCondition);
            Assert.Equal(new[] { "cave" }, Node("nocave").notIfCondition);

            StoryNode last = Node("choice2");
            // siblingsCount bounds the siblings array, as for choices.
            Assert.Equal(new[] { "win", "over" }, last.siblings.Take(last.siblingsCount).Select(s => s.id));
            // The ending nodes have no next node.
            Assert.Equal((0, 0), (Node("win").siblingsCount, Node("over").siblingsCount));
        }
    }

    [Fact]
    public void StepForwardSkipsANodeWhoseFlagConditionFails()
    {
        using (new Play())
        {
            Story story = new Story();
            // Flags are cleared first so that flags left over from an earlier run cannot change
            // which node is skipped. They are cleared again at the end.
            Save.Active.CleanFlagList(null);
            // StepForward with a null node and an empty id returns the head node.
            Assert.Equal("start", story.StepForward(null, "").node.id);

            // Branch B sets no flag: the cave line is skipped, the no-cave line shown.
            story.StepForward(Node("choice1"), "lander");
            // With no "cave" flag set, the cavecheck step is skipped and nocave is returned
            // instead.
            Assert.Equal("nocave", story.StepForward(Node("lander"), "cavecheck").node.id);

            // Branch A sets the flag: the cave line is shown, the no-cave line skipped.
            story.StepForward(Node("choice1"), "tracks");
            // Taking the tracks branch sets the "cave" flag that cavecheck's condition needs.
            Assert.True(Save.Active.IfCondition(Node("cavecheck").ifCondition));
            Assert.Equal("cavecheck", story.StepForward(Node("tracks"), "cavecheck").node.id);
            // Now nocave's not-if condition fails, so StepForward moves past it to timer1.
            Assert.Equal("timer1", story.StepForward(Node("cavecheck"), "nocave").node.id);
            Save.Active.CleanFlagList(null);
        }
    }
}
