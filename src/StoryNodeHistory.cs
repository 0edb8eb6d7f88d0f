/// <summary>
/// Plain data holder pairing a node id with three integer values.
/// </summary>
public class StoryNodeHistory
{
    public string nodeId = "";
    public int nonCommNode;
    public int choiceIndex;
    public int height;
}
