/*
 * Exposes StoryTree.EncryptStoryJson as an instance method on a component.
 */
using UnityEngine;

public class DevTools : MonoBehaviour
{
	//
	// Public interface.
	//

	public void EncryptStoryJson()
	{
		StoryTree.EncryptStoryJson();
	}
}
