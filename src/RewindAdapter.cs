/*
 * Holds static rewind state: the candidate nodes, the chosen index and two option flags. Rewind
 * applies the node at nodeIndex to the active save, stores the options and then broadcasts
 * OnRewindConfirm.
 */
using System.Collections.Generic;

public class RewindAdapter
{
    public static int			nodeIndex;
	public static bool			resetProfileRewind;
	public static bool 			instantRewind;
	public static List<StoryNode> rewindNodes = new List <StoryNode> ();


	public static void Rewind ( bool _resetProfile, bool _instantRewind )
	{
		// nodeIndex must lie within rewindNodes, or the list indexer throws
		// ArgumentOutOfRangeException.
		StoryNode	node = rewindNodes [ nodeIndex ];

		Save.Active.nodeId = node.id;
		Save.Active.CleanFlagList ( node.rewindFlags );
        Save.Active.CleanSampleList ( node.sampleList );

		// Stored before the broadcast so listeners reading these statics see the new options.
		resetProfileRewind = _resetProfile;
		instantRewind = _instantRewind;

        EventManager.Instance.BroadcastEvent(EventName.OnRewindConfirm.ToString());
	}


	public static string GetNodeEncryptionKey()
	{
		return	( rewindNodes [ nodeIndex ].key );
	}
}
