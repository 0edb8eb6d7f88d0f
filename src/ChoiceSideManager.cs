/*
 * Once Initialize has found the LayoutElement, Update sets ignoreLayout every frame; before that,
 * Update does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class ChoiceSideManager : MonoBehaviour
{
	//
	// Designer
	//
	private LayoutElement layout;
	
	public void Initialize()
	{		
		layout = gameObject.GetComponent<LayoutElement>();
	}
	

	//
	// Implementation
	//
	public void Update()
	{
		if(layout)
		{
			layout.ignoreLayout = true;
		}
	}
	
}
