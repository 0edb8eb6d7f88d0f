/*
 * Holds one playthrough's progress: the current node id, a briefing flag, tutorial bits, an
 * optional timer, a discovered-node table, and JSON arrays of image samples, executed choices,
 * flags and rewind points, plus a short and a full list of story-node history. Saving is split
 * into separate To/From pairs (main state, choices, history, full history, discovered nodes), each
 * producing or reading its own JSONClass, so restoring everything needs every matching From call.
 * Set-like arrays stay duplicate-free because each add first does a linear search. Reset clears
 * progress but keeps tutBits and discoveredNodes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Text;
using App42_SimpleJSON;
using System.Linq;



public class Save
{
	/// <summary>
	/// Empty means no current node; ResetHistoryListFromFull checks its length before searching the
	/// full history.
	/// </summary>
	public string nodeId = string.Empty;
	/// <summary>
	/// Only the value 1 counts as completed; it is saved as a string and read back with AsInt.
	/// </summary>
	public int briefingCompleted;
	public List<StoryNodeHistory> commListHistory = new List<StoryNodeHistory> ();
	/// <summary>
	/// The full history keeps a nonCommNode value per entry, which ResetHistoryListFromFull uses to
	/// pick a cut point.
	/// </summary>
	public
	List<StoryNodeHistory> commListHistoryFull = new List<StoryNodeHistory> ();
	public TimerSystem currentTimer;
	/// <summary>
	/// Null until InitDiscoveredNodes runs; it has maxNodeCount + 1 slots, and the last slot is the
	/// skip-dialogues-tutorial marker rather than a node.
	/// </summary>
	public bool[] discoveredNodes;
	public JArray imageSampleList = new JArray ();
	public JArray choicesList = new JArray ();
	/// <summary>
	/// One '0' or '1' character per tutorial bit, eight by default; loading can replace it with a
	/// string of another length.
	/// </summary>
	private string tutBits = "00000000";
	private JArray flagList = new JArray ();
	private JArray rewindPointsList = new JArray ();


	/// <summary>
	/// The setter ignores the value, so assigning Active has no effect.
	/// </summary>
	public static Save Active {
		get {
			return SaveManager.Instance.GetActiveSave ();
		}
		set {
		}
	}

	public static SaveManager Persistent {
		get {
			return SaveManager.Instance;
		}
		set {
		}
	}

	public bool CanShowSkipDialoguesTutorial ()
	{
		if (discoveredNodes == null) {
			return false;
		}
		// Reads the extra last slot that MarkToShowSkipDialoguesTutorial sets, not a node index.
		return discoveredNodes [discoveredNodes.Length - 1];
	}

	public bool CanSkipDialogue (int _nodeIndex)
	{
		// An index outside the table gives false rather than throwing.
		if (discoveredNodes == null || _nodeIndex < 0 || _nodeIndex > discoveredNodes.Length - 1) {
			return false;
		}
		return discoveredNodes [_nodeIndex];
	}

	/// <summary>
	///     call that method from Briefing 06 code so player can visualize skip dialogues tutorial
	///     after watching Briefing 06
	/// </summary>
	public void MarkToShowSkipDialoguesTutorial ()
	{
		if (discoveredNodes == null) {
			return;
		}
		discoveredNodes [discoveredNodes.Length - 1] = true;
	}

	/// <summary>
	/// The StringBuilder indexer replaces one character; an index outside the string throws.
	/// Example: "00000000" with index 2 becomes "00100000".
	/// </summary>
	public void SetTutBit (int _index)
	{
		var bits = new StringBuilder (tutBits);
		bits [_index] = '1';
		tutBits = bits.ToString ();
	}

    public bool IsTutBitSet(int _index)
    {
        // Any character other than '0' counts as set.
        if (tutBits[_index].Equals('0'))
        {
            return false;
        }

        return true;
    }

    public bool BriefingCompleted()
    {

        return briefingCompleted == 1;
    }
    /// <summary>
    ///     for saving purpose (rounds, replay commands button)
    /// </summary>
    public JSONClass ToJSONObject ()
	{
		var _jsonObj = new JSONClass ();
		_jsonObj ["nodeId"] = nodeId;
		_jsonObj ["briefingCompleted"] = briefingCompleted.ToString ();
		_jsonObj ["imageSampleList"] = imageSampleList;
		_jsonObj ["flagList"] = flagList;
		_jsonObj ["rewindPointsList"] = rewindPointsList;
		_jsonObj["tutBits"] = tutBits;
		if (currentTimer != null) {
			var _timer = new JSONClass ();
			// The fire date is stored as its tick count in a string; FromJSONObject turns it back
			// into a DateTime.
			_timer ["value"] = currentTimer.GetFireDate ().Ticks.ToString ();
			_jsonObj ["timer"] = _timer;
		}

		return _jsonObj;
	}

	public JSONClass ToJSONObjectChoices ()
	{
		var _jsonObj = new JSONClass ();
		_jsonObj ["choicesList"] = choicesList;

		return _jsonObj;
	}


	/// <summary>
	///     for saving purpoe (history)
	/// </summary>
	public JSONClass ToJSONObjectHistory ()
	{
		var _jsonObj = new JSONClass ();

		var historyList = new JArray ();

		for (int i = 0; i < commListHistory.Count; i++) {
			// The entries for the current node are left out, here and in the full history:
			// loading resumes the story at that node, which adds them again.
			if (!commListHistory [i].nodeId.Equals (nodeId)) {
				// Keys id, ch and h must match those read in FromJSONObjectHistory.
				var _obj = new JSONClass ();
				_obj ["id"] = commListHistory [i].nodeId;
				_obj ["ch"] = commListHistory [i].choiceIndex.ToString ();
				_obj ["h"] = commListHistory [i].height.ToString ();

				historyList.Add (_obj);
			}

		}
		_jsonObj ["historyList"] = historyList;

		return _jsonObj;
	}

	/// <summary>
	///     for saving purpoe (full history)
	/// </summary>
	public JSONClass ToJSONObjectHistoryFull ()
	{
		var _jsonObj = new JSONClass ();
		var historyList = new JArray ();
		for (int i = 0; i < commListHistoryFull.Count; i++) {
			if (!commListHistoryFull [i].nodeId.Equals (nodeId)) {
				var _obj = new JSONClass ();
				_obj ["id"] = commListHistoryFull [i].nodeId;
				_obj ["ch"] = commListHistoryFull [i].choiceIndex.ToString ();
				_obj ["h"] = commListHistoryFull [i].height.ToString ();
				// The ncn key carries nonCommNode, which only the full history stores.
				_obj ["ncn"] = commListHistoryFull[i].nonCommNode.ToString();

				historyList.Add (_obj);
			}

		}
		_jsonObj ["historyListFull"] = historyList;

		return _jsonObj;
	}


	public void FromJSONObjectDiscoveredNodes (JSONClass _jsonObj)
	{
		// InitDiscoveredNodes allocates only when the table is null, so slots already true stay
		// true and this merges rather than replaces.
		InitDiscoveredNodes ();


		if (_jsonObj ["discoveredNodes"] != null) {
			var discoveredList = _jsonObj ["discoveredNodes"].AsArray;
			for (int i = 0; i < discoveredList.Count; i++) {
				// Each stored index must lie within the table, or the assignment throws.
				discoveredNodes [discoveredList [i].AsInt] = true;
			}

		}



	}

	public void InitDiscoveredNodes ()
	{
		if (discoveredNodes == null) {
			discoveredNodes = new bool[StoryNode.maxNodeCount + 1];
			for (int i = 0; i < discoveredNodes.Length; i++) {
				// New bool arrays already hold false; the loop only makes the starting state
				// explicit.
				discoveredNodes [i] = false;
			}
		}
	}

	/// <summary>
	///     for saving purpoe (discovered nodes)
	/// </summary>
	public JSONClass ToJSONObjectHistoryDiscoveredNodes ()
	{
		var _jsonObj = new JSONClass ();
		var discoveredList = new JArray ();
		if (discoveredNodes != null) {
			for (int i = 0; i < discoveredNodes.Length; i++) {
				if (discoveredNodes [i]) {
					// Stored as index strings; slots 3 and 7 set gives ["3","7"], and the tutorial
					// slot is saved the same way.
					discoveredList.Add (i.ToString());
				}

			}
		}

		_jsonObj ["discoveredNodes"] = discoveredList;

		return _jsonObj;
	}


	public JArray GetChoicesList ()
	{
		return choicesList;
	}

	public bool ChoiceExecuted (string _choiceLinkPath)
	{
		// Linear scan with exact string comparison.
		for (int i = 0; i < choicesList.Count; i++) {
			string path = choicesList [i];
			if (path.Equals (_choiceLinkPath)) {
				return true;
			}
		}
		return false;
	}

	public void RememberExecutedChoice (string _choiceLinkPath)
	{
		// Keeps choicesList free of duplicates.
		if (ChoiceExecuted (_choiceLinkPath)) {
			return;
		}
		choicesList.Add (_choiceLinkPath);
	}



	/// <summary>
	///     for restoring a save game from replay commands button
	/// </summary>
	public void FromJSONObject (JSONClass _jsonObj)
	{
		// Missing keys reset nodeId, briefingCompleted and the timer, but tutBits and the three
		// arrays keep their current values.
		if (_jsonObj ["nodeId"] != null) {
			nodeId = _jsonObj ["nodeId"];
		} else {
			nodeId = string.Empty;
		}


		if (_jsonObj ["briefingCompleted"] != null) {
			briefingCompleted = _jsonObj ["briefingCompleted"].AsInt;
		} else {
			briefingCompleted = 0;
		}

		if(_jsonObj["tutBits"] != null){
			tutBits = _jsonObj ["tutBits"];
		}

		if (_jsonObj ["timer"] != null) {
			var _timerJson = _jsonObj ["timer"].AsObject;
			// The tick string is read as a double and cast to long to rebuild the fire date.
			RestoreTimer (new DateTime((long)_timerJson ["value"].AsDouble));
		} else {
			RemoveTimer ();
		}

		if (_jsonObj ["imageSampleList"] != null) {
			imageSampleList = _jsonObj ["imageSampleList"].AsArray;
		}

		if (_jsonObj ["flagList"] != null) {
			flagList = _jsonObj ["flagList"].AsArray;
		}

		if (_jsonObj ["rewindPointsList"] != null) {
			rewindPointsList = _jsonObj ["rewindPointsList"].AsArray;
		}
	}

	/// <summary>
	///     for restoring a save game from replay commands button
	/// </summary>
	public void FromJSONObjectHistory (JSONClass _jsonObj)
	{
		if (_jsonObj ["historyList"] != null) {
			var historyList = _jsonObj ["historyList"].AsArray;
			// The list is replaced only when the key exists; capacity allows the history window
			// plus one entry.
			commListHistory = new List<StoryNodeHistory> (BalanceHardcoded.historySize + 1);
			for (int i = 0; i < historyList.Count; i++) {
				var _objJson = historyList [i].AsObject;
				var _obj = new StoryNodeHistory ();
				_obj.nodeId = _objJson ["id"];
				_obj.choiceIndex = _objJson ["ch"].AsInt;
				_obj.height = _objJson ["h"].AsInt;
				commListHistory.Add (_obj);
			}

		}
	}

	/// <summary>
	///     for restoring a save game from replay commands button
	/// </summary>
	public void FromJSONObjectHistoryFull (JSONClass _jsonObj)
	{
       
		if (_jsonObj ["historyListFull"] != null) {
			var historyList = _jsonObj ["historyListFull"].AsArray;
			// Unlike the short history, this list keeps no capacity hint.
			commListHistoryFull = new List<StoryNodeHistory> ();
			for (int i = 0; i < historyList.Count; i++) {
				var _objJson = historyList [i].AsObject;
				var _obj = new StoryNodeHistory ();
				_obj.nodeId = _objJson ["id"];
				_obj.choiceIndex = _objJson ["ch"].AsInt;
				_obj.height = _objJson ["h"].AsInt;
				_obj.nonCommNode = _objJson["ncn"].AsInt;
				commListHistoryFull.Add (_obj);
			}

		}
	}

	public void FromJSONObjectChoices (JSONClass _jsonObj)
	{
		if (_jsonObj ["choicesList"] != null) {
			choicesList = _jsonObj ["choicesList"].AsArray;
		}
	}

	public bool RewindPointDiscovered (string _rewindPoint)
	{
		// Exact string match, the same pattern as ChoiceExecuted.
		for (int i = 0; i < rewindPointsList.Count; i++) {
			string path = rewindPointsList [i];
			if (path.Equals (_rewindPoint)) {
				return true;
			}
		}
		return false;
	}

	public void AddRewindPoint (string _rewindPoint)
	{
		if (RewindPointDiscovered (_rewindPoint)) {
			return;
		}
		rewindPointsList.Add (_rewindPoint);
	}

	#region IF_FLAGS

	/// <summary>
	/// All given flags must be present. Example: flagList ["a","b"] with ["a","c"] stops at "c" and
	/// returns false; null or empty input returns true.
	/// </summary>
	public bool IfCondition (List<string> _flags)
	{
		if (_flags == null || _flags.Count == 0) {
			return true;
		}

		bool ok = false;
		for (int i = 0; i < _flags.Count; i++) {
			ok = false;
			for (int j = 0; j < flagList.Count; j++) {
				string obtainedFlag = flagList [j];
				string flagToMatch = _flags [i];
				if (obtainedFlag.Equals (flagToMatch)) {
					ok = true;
					break;
				}
			}
			if (!ok) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// True only when none of the given flags is present. Example: flagList ["a"] with ["b","a"]
	/// returns false at "a".
	/// </summary>
	public bool NotIfCondition (List<string> _flags)
	{
		if (_flags == null || _flags.Count == 0) {
			return true;
		}

		bool ok = false;
		for (int i = 0; i < _flags.Count; i++) {
			ok = false;
			for (int j = 0; j < flagList.Count; j++) {
				string obtainedFlag = flagList [j];
				string flagToMatch = _flags [i];
				if (obtainedFlag.Equals (flagToMatch)) {
					ok = true;
					break;
				}
			}
			if (ok) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Each flag is checked against flagList as it grows, so a flag repeated within _flags is added
	/// once.
	/// </summary>
	public void AddFlags (List<string> _flags)
	{
		if (_flags == null || _flags.Count == 0) {
			return;
		}
		bool ok = true;
		for (int i = 0; i < _flags.Count; i++) {
			ok = true;
			for (int j = 0; j < flagList.Count; j++) {
				string obtainedFlag = flagList [j];
				string flagToMatch = _flags [i];
				if (obtainedFlag.Equals (flagToMatch)) {
					ok = false;
					break;
				}
			}

			if (ok) {
				flagList.Add (_flags [i]);
			}

		}
	}

	public void CleanFlagList (List<string> _allowedFlagList)
	{
		// Keeps flags that are in the allowed list, in their old order; a null or empty allowed
		// list leaves no flags at all.
		JArray newFlagList = new JArray ();
		if (_allowedFlagList != null && _allowedFlagList.Count > 0) {
			
			for (int i = 0; i < flagList.Count; i++) {
                
				for (int j = 0; j < _allowedFlagList.Count; j++) {
					string obtainedFlag = flagList [i];
					string flagToMatch = _allowedFlagList [j];

					if (obtainedFlag.Equals (flagToMatch)) {
						newFlagList.Add (flagList [i]);
                        break;
					}
				}
			}
		}

		flagList = newFlagList;
	}

	public void CleanSampleList (List<int> _allowedSampleList)
	{
		// Same filtering for samples, compared as integers; a null or empty allowed list clears
		// all samples.
		JArray newSampleList = new JArray ();
		if (_allowedSampleList != null && _allowedSampleList.Count > 0) {
			
			for (int i = 0; i < imageSampleList.Count; i++) {

				for (int j = 0; j < _allowedSampleList.Count; j++) {
					int obtainedSample = imageSampleList [i].AsInt;
					int sampleToMatch = _allowedSampleList [j];

					if (obtainedSample == sampleToMatch) {
						newSampleList.Add (imageSampleList [i]);
						break;
					}
				}
			}
		}

		imageSampleList = newSampleList;
	}

	#endregion

	public void AddReceivedSample (int sampleId)
	{
		for (int i = 0; i < imageSampleList.Count; i++) {
			if (sampleId == imageSampleList [i].AsInt) {
				return;
			}
		}
		// Stored as a string but compared through AsInt, so "5" and a later 5 count as the same
		// sample.
		imageSampleList.Add (sampleId.ToString ());
	}

	public int GetReceivedSampleCount ()
	{
		return imageSampleList.Count;
	}

	public List<int> GetReceivedSamplesList ()
	{
		var sampleIds = new List<int> ();
		for (int i = 0; i < imageSampleList.Count; i++) {
			sampleIds.Add (imageSampleList [i].AsInt);
		}
		return sampleIds;
	}

	/// <summary>
	///     call this after a dead case, so we can start a new topic from the beginning
	/// </summary>
	public void Reset ()
	{
		nodeId = string.Empty;
		briefingCompleted = 0;
		currentTimer = null;
		imageSampleList = new JArray ();
		flagList = new JArray ();
		rewindPointsList = new JArray ();
		ResetHistoryList ();
		ResetHistoryListFull ();
		ResetChoicesList ();
	}

	public void ResetChoicesList ()
	{
		choicesList = new JArray ();
	}

	public void ResetHistoryList ()
	{
		// Clear empties the same list object, so any other holder of this reference sees it
		// emptied too.
		commListHistory.Clear ();

	}

	/// <summary>
	/// Rebuilds the short history from the full one around the first full-history entry whose
	/// nodeId matches the current node. If that entry is missing or first, the short history stays
	/// empty and the full history is unchanged.
	/// </summary>
	public void ResetHistoryListFromFull ()
	{
		ResetHistoryList ();
		if (nodeId.Length > 0 && commListHistoryFull.Count > 0) {
			int nodeIndex = -1;
			for (int i = 0; i < commListHistoryFull.Count; i++) {
				if (commListHistoryFull [i].nodeId.Equals (nodeId)) {
					nodeIndex = i;
					break;
				}
			}
			if (nodeIndex > 0) {
				// Walk back from the entry before the current node to the nearest one whose
				// nonCommNode is 0; the cut point falls just after it, so that entry is kept.
				for (int i = nodeIndex - 1; i >= 0; i--) {
					if (commListHistoryFull [i].nonCommNode == 0) {
						nodeIndex = i + 1;
						break;
					}
				}
				if (nodeIndex > 0) {
					// Example: the node at index 5 and entry 3 the nearest with nonCommNode 0 give
					// cut 4; the short history gets entries max(0, 4 - historySize) through 3, and
					// the full history is truncated to entries 0 through 3. With no such entry,
					// the cut is the node's own index.
					int firstElemIndex = nodeIndex - BalanceHardcoded.historySize;
					if (firstElemIndex < 0) {
						firstElemIndex = 0;
					}
					for (int i = firstElemIndex; i < nodeIndex; i++) {
						commListHistory.Add (commListHistoryFull [i]);
					}
					var newNodeHistory = new List<StoryNodeHistory> (nodeIndex);
					for (int i = 0; i < nodeIndex; i++) {
						newNodeHistory.Add (commListHistoryFull [i]);
					}
					// The old list object is emptied before the truncated copy replaces it.
					commListHistoryFull.Clear ();
					commListHistoryFull = newNodeHistory;
				}
            }
		}
	}

	public void ResetHistoryListFull ()
	{
		commListHistoryFull.Clear ();

	}


	#region TIMER

	public void RemoveTimer ()
	{
		currentTimer = null;
	}

	public void ZerofyTimer ()
	{
		// Creates a timer that fires now, so TimerSpawned becomes true while the countdown is
		// already over.
		currentTimer = TimerSystem.NewTimer (DateTime.Now, 0);
	}

	private void RestoreTimer (System.DateTime _fireDate)
	{
		currentTimer = TimerSystem.NewTimer (_fireDate, 0);
	}

	public void SpawnTimer (int _fireTime)
	{
		// An existing timer is kept; a new one starts only when none is running.
		if (currentTimer == null) {
			currentTimer = TimerSystem.NewTimer ((float)_fireTime, 0);
		}

	}

	public bool TimerSpawned ()
	{
		return (currentTimer != null);
	}

	public bool TimerFired ()
	{
		// No timer counts as fired, so callers waiting on it are not blocked.
		if (currentTimer == null) {
			return true;
		}
		return currentTimer.Fired ();
	}

	public float GetTimerRemainingTime ()
	{
		if (currentTimer == null) {
			// Returns zero when no timer exists.
			return 0;
		}
		return currentTimer.GetCurrentValue ();
	}

	#endregion
}
